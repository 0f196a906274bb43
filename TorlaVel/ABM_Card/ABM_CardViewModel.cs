/*
 * Backs a card maintenance page. It loads card codes and card statuses into bindable lists, and
 * loads third-party users too when a system parameter enables that panel. It then lets the user
 * add a new card or edit the selected one. Picking a card drives most of the state: it looks up a
 * user by badge number, fills the Ext* text fields, picks a status and switches which of Accept
 * and Update is enabled. InsertCard and UpdateCard both accept ExtUserId only when it is empty or
 * an integer, then save through Helper and report the result in a message box.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL.Entities;
using System.Collections.ObjectModel;
using static TorlaVel.Helper;
using TorlaVel.View;

namespace TorlaVel.ABM_Card
{
    class ABM_CardViewModel : ObservableObject, IPageViewModel
    {
        public string Name
        {
            get { return "ABM Card"; }
        }

        public void refreshCardStatus()
        {

        }

        /// <summary>
        /// Filled once in the constructor. After that it only grows, when InsertCard saves a card;
        /// nothing here reloads it.
        /// </summary>
        public ObservableCollection<CardCode> cb_ABMCards_CardContent { get; private set; }
        public ObservableCollection<CardStatus> cb_ABMCards_CardStatusContent { get; private set; }

        /// <summary>
        /// Stays empty unless the third-party panel was visible at construction. In that case the
        /// badge lookup in SelectedCardCode never matches, and the card's own stored id and names
        /// are shown.
        /// </summary>
        public ObservableCollection<UserInfo> cb_UserInfo { get; private set; }

        private Visibility isVisibleThirdParty;
        private ICommand _acceptCommand;
        private ICommand _updateCommand;
        /// <summary>
        /// Read only when a command is first created, so it must be true before the view first
        /// reads AcceptCommand or UpdateCommand.
        /// </summary>
        private bool _canExecute;
        /// <summary>
        /// Backs SelectedCardCodeId, which stores null as 0, so the getter never returns null.
        /// </summary>
        private int selectedCardCodeId;
        private CardCode selectedCardCode;
        private string cardCodeValue;
        private CardStatus selectedCardStatus;
        private UserInfo selectedUserInfo;

        /// <summary>
        /// Start state before any typing or selection: Accept off, Update on.
        /// </summary>
        private bool isEnabledAccept = false;
        private bool isEnabledUpdate = true;

        /// <summary>
        /// Starts as an empty UserInfo rather than null.
        /// </summary>
        private UserInfo newUserInfo = new UserInfo();
        /// <summary>
        /// These three start as empty strings rather than null, so the empty checks and the
        /// comparisons in CheckCardCodeChanges see "" on a fresh page.
        /// </summary>
        private string extUserId = string.Empty;
        private string extFirstName = string.Empty;
        private string extLastName = string.Empty;

        public ABM_CardViewModel()
        {
            // Initialize CardCodes comboBox
            cb_ABMCards_CardContent = new ObservableCollection<CardCode>();
            Helper.getCardCodeList().ForEach(cb_ABMCards_CardContent.Add);

            // Initialize CardStatus's comboBox
            cb_ABMCards_CardStatusContent = new ObservableCollection<CardStatus>();
            Helper.getCardStatusList().ForEach(cb_ABMCards_CardStatusContent.Add);

            // Display third party panel
            SetThirdPartySWVisibility();

            // Initialize comboBox contenen for third part
            cb_UserInfo = new ObservableCollection<UserInfo>();
            // Must run after SetThirdPartySWVisibility. The default value of a Visibility field is
            // Visible, so without that call the users would always be loaded.
            if (IsVisibleThirdParty == Visibility.Visible)
                Helper.getUserInfoList().ForEach(cb_UserInfo.Add);

            _canExecute = true;
        }

        // Third Party
        private void SetThirdPartySWVisibility()
        {
            SystemParameter thirdPartySW = Helper.GetThirdPartySW(); // Get display third party panel
            // A missing parameter is treated the same as one that is switched off. Hidden keeps
            // the panel's layout space, unlike Collapsed.
            if (thirdPartySW != null && thirdPartySW.IsDisplayed)
                IsVisibleThirdParty = Visibility.Visible;
            else
                IsVisibleThirdParty = Visibility.Hidden;
        }

        public Visibility IsVisibleThirdParty
        {
            get { return isVisibleThirdParty; }
            set
            {
                if (Equals(isVisibleThirdParty, value)) return;
                isVisibleThirdParty = value;
                OnPropertyChanged("IsVisibleThirdParty");
            }
        }

        #region Accept Command
        public ICommand AcceptCommand
        {
            // Built on first read and cached, so _canExecute is taken at that moment and later
            // changes to it are not seen.
            get { return _acceptCommand ?? (_acceptCommand = new CommandHandler(() => InsertCard(), _canExecute)); }
        }

        public ICommand UpdateCommand
        {
            get { return _updateCommand ?? (_updateCommand = new CommandHandler(() => UpdateCard(), _canExecute)); }
        }
        #endregion

        #region Cancell Command
        public ICommand CancelCommand
        {
            get
            {
                // A new command object is built on every read. It goes back to the first
                // registered page.
                return new DelegateCommand(new Action(() =>
                {
                    // Assumes PageViewModels holds at least one page.
                    ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[0];
                }));
            }
        }
        #endregion

        public bool IsEnabledAccept
        {
            get { return isEnabledAccept; }
            set
            {
                if (Equals(isEnabledAccept, value)) return;
                isEnabledAccept = value;
                OnPropertyChanged("IsEnabledAccept");
            }
        }

        public bool IsEnabledUpdate
        {
            get { return isEnabledUpdate; }
            set
            {
                if (Equals(isEnabledUpdate, value)) return;
                isEnabledUpdate = value;
                OnPropertyChanged("IsEnabledUpdate");
            }
        }

        public void InsertCard()
        {
            int userId = 0;
            bool isInsert = false;

            // Same check as in UpdateCard. For example, "" and "123" pass, while "12a" and
            // "99999999999" (too large for int) fail and show formatErrorCard.
            if (string.IsNullOrEmpty(ExtUserId) || int.TryParse(ExtUserId, out userId))
            {
                // With a card selected, the method returns without saving or showing any message.
                if (SelectedCardCode == null)
                {
                     // insert
                    CardCode aux = new CardCode();
                    aux.CardCodeValue = CardCodeValue;
                    aux.extUserId = ExtUserId;
                    aux.FirstName = ExtFirstName;
                    aux.LastName = ExtLastName;
                    // The status is looked up by the text Language.getString returns for
                    // cardStatusAvailable.
                    aux.CardStatusId = Helper.getCardStatus(Language.getString("cardStatusAvailable")).CardStatusId;

                    // Because aux is passed by ref, the object added to the list below is whatever
                    // aux refers to after the save.
                    isInsert = Helper.InsertCardCode(ref aux);
                    if (!isInsert)
                         MessageBox.Show(Language.getString("insertRecordError"));
                    else
                    {
                        // The card is added before the fields are cleared. Clearing CardCodeValue
                        // to "" with no card selected goes through the setter's last branch, which
                        // turns Accept off again.
                        cb_ABMCards_CardContent.Add(aux);
                        // Clear panel values
                        CardCodeValue = string.Empty;
                        ExtFirstName = string.Empty;
                        ExtLastName = string.Empty;
                        ExtUserId = string.Empty;
                        SelectedCardStatus = null;
                        MessageBox.Show(Language.getString("addSuccesful"));
                    }
                }
            }
            else
                MessageBox.Show(Language.getString("formatErrorCard"));
        }

        /// <summary>
        /// Applies the edited card value, external user id and first and last name to the selected
        /// card.
        /// </summary>
        public void UpdateCard()
        {
            int userId = 0;

            if (string.IsNullOrEmpty(ExtUserId) || int.TryParse(ExtUserId, out userId))
            {
                if (SelectedCardCode != null)
                {
                    // Skips the save and shows noChanges when all four fields match the stored
                    // card.
                    if (CheckCardCodeChanges())
                    {
                        // The selected object is edited in place before saving. The list item
                        // shows the new values even when UpdateCardCode returns false.
                        SelectedCardCode.CardCodeValue = CardCodeValue;
                        SelectedCardCode.extUserId = ExtUserId;
                        SelectedCardCode.FirstName = ExtFirstName;
                        SelectedCardCode.LastName = ExtLastName;

                        if (!Helper.UpdateCardCode(SelectedCardCode))
                            MessageBox.Show(Language.getString("modifiedError"));
                        else
                            MessageBox.Show(Language.getString("modifiedSuccesful"));
                    }
                    else
                        MessageBox.Show(Language.getString("noChanges"));

                }
                else
                    MessageBox.Show(Language.getString("cardRelatedErrorCard"));
            }
            else
                MessageBox.Show(Language.getString("formatErrorCard"));
        }

        public bool CheckCardCodeChanges()
        {
            // Requires SelectedCardCode to be non-null, which UpdateCard checks first. Comparisons
            // are exact and case-sensitive. For example, a card with FirstName "Ana" and
            // ExtFirstName "ana" counts as changed.
            if (SelectedCardCode.CardCodeValue.ToString() != CardCodeValue ||
                SelectedCardCode.extUserId != ExtUserId ||
                SelectedCardCode.FirstName != ExtFirstName ||
                SelectedCardCode.LastName != ExtLastName)
                    return true;
                else
                    return false;
        }

        public int? SelectedCardCodeId
        {
            get { return selectedCardCodeId; }
            set { selectedCardCodeId = value ?? 0; }
        }

        public CardCode SelectedCardCode
        {
            get { return selectedCardCode; }
            set
            {
                if (Equals(selectedCardCode, value)) return;
                selectedCardCode = value;
                OnPropertyChanged("SelectedCardCode");
                // Runs after the new value is stored and announced, so the lookups below use the
                // new card.
                if (SelectedCardCode != null)
                {
                    // Matching is by badge number against the stored external id; a card whose
                    // user is not in the list shows its own stored id and names.
                    SelectedUserInfo = cb_UserInfo.FirstOrDefault(t => t.BadgeNumber == SelectedCardCode.extUserId);
                    // By this point the SelectedUserInfo setter has already cleared the Ext fields
                    // if a user was selected before. This line then refills them from the card.
                    // When a user does match, the fields come from that UserInfo instead of the
                    // card.
                    if (SelectedUserInfo == null) { ExtUserId = SelectedCardCode.extUserId; ExtFirstName = SelectedCardCode.FirstName; ExtLastName = SelectedCardCode.LastName; }
                    // A status id that is not in the loaded list falls back to the status named by
                    // cardStatusUnavailable.
                    SelectedCardStatus = cb_ABMCards_CardStatusContent.FirstOrDefault(t => t.CardStatusId == selectedCardCode.CardStatusId) 
                        ?? Helper.getCardStatus(Language.getString("cardStatusUnavailable"));
                    IsEnabledUpdate = true;
                    IsEnabledAccept = !IsEnabledUpdate;
                }
                else
                {
                    // Clearing the user empties the three Ext fields through its setter, but
                    // CardCodeValue is left as it was.
                    SelectedUserInfo = null;
                    SelectedCardStatus = Helper.getCardStatus(Language.getString("cardStatusUnavailable"));
                    IsEnabledUpdate = false;
                    IsEnabledAccept = !IsEnabledUpdate;
                }
            }
        }
        
        public string CardCodeValue
        {
            get { return cardCodeValue; }
            set
            {
                if (Equals(cardCodeValue, value)) return;
                cardCodeValue = value;
                OnPropertyChanged("CardCodeValue");
                // By default when a new card value is entered the IsEnabledAccept button is enabled
                // in contrast when a selected Card is there IsEnabledAccept is disabled
                if (!string.IsNullOrEmpty(cardCodeValue) && SelectedCardCode == null)
                {
                    // Typing a value with no card selected means a new card is being entered.
                    IsEnabledAccept = true; // The Accept button Appear
                    // This writes the field directly, so no IsEnabledUpdate change notification is
                    // raised from this line. The same holds for the two similar lines below.
                    isEnabledUpdate = true; // Always the Update button is enabled
                    // A new card is shown as available by default, matching the status InsertCard
                    // assigns.
                    SelectedCardStatus = Helper.getCardStatus(Language.getString("cardStatusAvailable"));
                }
                else if (SelectedCardCode != null)
                {
                    IsEnabledAccept = false; // The Accept button Disappear
                    isEnabledUpdate = true; // Update button is enabled
                }
                else
                {
                    // Reached when the value is cleared and no card is selected.
                    IsEnabledAccept = false; //accept button is disabled
                    isEnabledUpdate = false; //update buttos is disabled
                }            
            }
        }

        public CardStatus SelectedCardStatus
        {
            get { return selectedCardStatus; }
            set
            {
                if (Equals(selectedCardStatus, value)) return;
                selectedCardStatus = value;
                OnPropertyChanged("SelectedCardStatus");
            }
        }

        public UserInfo SelectedUserInfo
        {
            get { return selectedUserInfo; }
            set
            {
                if (Equals(selectedUserInfo, value)) return;
                selectedUserInfo = value;
                OnPropertyChanged("SelectedUserInfo");
                // Maps Name to ExtFirstName, LastName to ExtLastName and BadgeNumber to ExtUserId.
                // These are the fields InsertCard and UpdateCard save.
                if (selectedUserInfo != null)
                {
                    ExtFirstName = selectedUserInfo.Name;
                    ExtLastName = selectedUserInfo.LastName;
                    ExtUserId = selectedUserInfo.BadgeNumber;
                }
                else
                {
                    ExtFirstName = string.Empty;
                    ExtLastName = string.Empty;
                    ExtUserId = string.Empty;
                }
            }
        }

        public UserInfo NewUserInfo
        {
            get { return newUserInfo; }
            set
            {
                if (Equals(newUserInfo, value)) return;
                newUserInfo = value;
                OnPropertyChanged("NewUserInfo");

                // Selects the listed user with the same UserId, the first one if there are
                // several. With no match, SelectedUserInfo is left unchanged.
                if (cb_UserInfo.Any(t=>t.UserId == newUserInfo.UserId))
                {
                    SelectedUserInfo = cb_UserInfo.FirstOrDefault(t => t.UserId == newUserInfo.UserId);
                }
            }
        }

        public string ExtUserId
        {
            get { return extUserId; }
            set
            {
                if (Equals(extUserId, value)) return;
                extUserId = value;
                OnPropertyChanged("ExtUserId");
            }
        }

        public string ExtFirstName
        {
            get { return extFirstName; }
            set
            {
                if (Equals(extFirstName, value)) return;
                extFirstName = value;
                OnPropertyChanged("ExtFirstName");
            }
        }

        public string ExtLastName
        {
            get { return extLastName; }
            set
            {
                if (Equals(extLastName, value)) return;
                extLastName = value;
                OnPropertyChanged("ExtLastName");
            }
        }
    }
}
