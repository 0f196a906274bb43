/*
 * Nested types of Helper: bindable row models for pre-registrations and card lists, a check on
 * which card-status changes each screen may make, and enums for privileges, license tiers and
 * department type ids. The bindable getters return a new empty entity while their backing field is
 * null, so a binding never reads through null. Setting a card's code recomputes its status through
 * Helper.getCardStatus, so the two stay paired. The transition check compares lower-cased strings
 * from Language.getString, so whether a status matches depends on the loaded language strings.
 */
using System;
using System.Linq;
using System.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using TorlaVelDAL.Entities;
using System.Collections.ObjectModel;
using System.Windows;
using System.Security.Cryptography;

namespace TorlaVel
{
    public static partial class Helper
    {
        public partial class PreRegistrationLoad : BindableBase
        {
            public PreRegistration preRegistration
            {
                // While nothing is set, each read returns a different new PreRegistration. Edits
                // made to that returned object are therefore not kept.
                get { return _preRegistration ?? new PreRegistration(); }
                set
                {
                    // Assigning an equal value returns early, so bindings are not notified of a
                    // change that did not happen.
                    if (Equals(_preRegistration, value)) return;
                    _preRegistration = value;
                    OnPropertyChanged("preRegistration");
                }
            }

            public ObservableCollection<Host> cb_Host { get; set; }

            public Host SelectedHost
            {
                // Same fallback as preRegistration: an unset host reads as a new empty Host each
                // time.
                get { return selectedHost ?? new Host(); }
                set
                {
                    if (Equals(selectedHost, value)) return;
                    selectedHost = value;
                    OnPropertyChanged("SelectedHost");
                }
            }
        }

        public class CardDetail : BindableBase
        {
            private CardCode _cardCode;
            private CardStatus _cardStatus;
            private bool isChecked = false;
            public CardCode cardCode
            {
                get { return _cardCode ?? new CardCode(); }
                set
                {
                    if (Equals(_cardCode, value)) return;
                    _cardCode = value;
                    // The status is recomputed through the cardStatus setter, which raises its own
                    // "cardStatus" notification before "cardCode" is raised.
                    cardStatus = Helper.getCardStatus(_cardCode);
                    OnPropertyChanged("cardCode");
                }
            }

            public CardStatus cardStatus
            {
                // An empty CardStatus stands in for a missing one, so Status below can read
                // through it without a null check.
                get { return _cardStatus ?? new CardStatus(); }
                set
                {
                    if (Equals(_cardStatus, value)) return;
                    _cardStatus = value;
                    OnPropertyChanged("cardStatus");
                }
            }

            public Boolean IsChecked
            {
                get
                {
                    return isChecked;
                }
                set
                {

                    if (Equals(isChecked, value)) return;
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                }

            }

            private String cardCodeValue;
            /// <summary>
            /// The getter reads through cardCode, so a row with no code, or a code with no value,
            /// gives null; the value written by the setter is never returned.
            /// </summary>
            public String CardCodeValue
            {
                get
                {
                    return cardCode.CardCodeValue;
                }
                set
                {
                    if (Equals(cardCodeValue, value)) return;
                    cardCodeValue = value;
                    OnPropertyChanged("CardCodeValue");
                }
            }



            private String status;
            public String Status
            {
                get
                {
                    // Status is read through the current cardStatus, so it follows whatever status
                    // cardCode last produced.
                    return cardStatus.Status;
                }
                set
                {
                    if (Equals(status, value)) return;
                    status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public static class CardStateValidator
        {
            /// <summary>
            /// Returns true only for a status change the named page allows. page is matched
            /// ignoring case, while page and toStateStr must be non-null because ToLower is called
            /// on them. Any page not listed returns false.
            /// </summary>
            public static Boolean isValidTransition(String page, String fromStateStr, String toStateStr)
            {


                Boolean result = false;

                // A missing from-state counts as "unavailable". Example: fromStateStr "" on page
                // "CardStatus" with toStateStr set to the available text becomes
                // unavailable→available, which matches pair #6 and returns true.
                String from = String.IsNullOrEmpty(fromStateStr) ? Language.getString("cardStatusUnavailable").ToLower() : fromStateStr.ToLower();
                String to = toStateStr.ToLower();

                switch (page.ToLower())
                {
                    case "cardstatus":

                        // Only these six pairs are allowed. A change to the same state, such as
                        // available→available, matches none and returns false.
                        if
                        (
                            (from == Language.getString("cardStatusAvailable").ToLower() && to == Language.getString("cardStatusUnavailable").ToLower())//#1
                            || (from == Language.getString("cardStatusCardDropBox").ToLower() && to == Language.getString("cardStatusAvailable").ToLower())//#2
                            || (from == Language.getString("cardStatusCardDropBox").ToLower() && to == Language.getString("cardStatusUnavailable").ToLower())//#3
                            || (from == Language.getString("cardStatusInUse").ToLower() && to == Language.getString("cardStatusUnavailable").ToLower())//#4
                            || (from == Language.getString("cardStatusInUse").ToLower() && to == Language.getString("cardStatusAvailable").ToLower())//#5
                            || (from == Language.getString("cardStatusUnavailable").ToLower() && to == Language.getString("cardStatusAvailable").ToLower())//#6
                        )
                        {
                            result = true;
                        }

                        break;

                    case "closevisit":

                        // Closing a visit may only take a card from in use back to available.
                        if (from == Language.getString("cardStatusInUse").ToLower())
                        {
                            if (to == Language.getString("cardStatusAvailable").ToLower())
                            {
                                result = true;
                            }
                        }

                        break;

                    case "abm_card":
                    case "importusers":

                        // A new card, with no status yet, may only be made available.
                        if (String.IsNullOrEmpty(fromStateStr) && to == Language.getString("cardStatusAvailable").ToLower())
                        {
                            result = true;
                        }

                        break;


                    case "newvisit":

                        // A new visit may only take an available card to in use.
                        if (from == Language.getString("cardStatusAvailable").ToLower())
                        {
                            if (to == Language.getString("cardStatusInUse").ToLower())
                            {
                                result = true;
                            }
                        }

                        break;

                    default:
                        result = false;
                        break;
                }

                return result;
            }
        }


        /// <summary>
        /// Passed to Helper.userWithAccess to test a user's rights. The members carry the implicit
        /// values 0 to 13 in declaration order, so inserting or reordering members shifts every
        /// later value.
        /// </summary>
        public enum Privilege
        {
            Host,
            Entrance,
            VisitReason,
            Document,
            Art,
            CustomFields,
            Report,
            ZkUser,
            Database,
            UserRole,
            Role,
            User,
            Configuration,
            ThirdPartySync
        }

        /// <summary>
        /// Tiers carry explicit values rising from 0 to 3.
        /// </summary>
        public enum TorlaVelLicenseType
        {
            Free = 0,
            Lite = 1,
            Standard = 2,
            Pro = 3
        }

        /// <summary>
        /// Explicit ids, so these values do not depend on member order.
        /// </summary>
        public enum deparmentTypeId
        {
            BuildingName = 1,
            Visitors = 100
        }
    }
}
