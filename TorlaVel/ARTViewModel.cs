/*
 * Backs a dialog that picks an ART record and then either one of its existing insurance coverages
 * or a new coverage built from a certificate number and a date range. Choosing an ART reloads the
 * coverage combobox with that ART's coverages. Choosing a coverage copies its dates into the
 * pickers, locks them and flags whether the coverage has expired. Each date is held twice, as a
 * DateTime and as a day/month/year string, and the two setters keep each other in step. Accept
 * checks the input, leaves its result in NewInsuranceCoverage and then calls CancelAction, which
 * must be set before either command runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using Microsoft.Practices.Prism.Mvvm;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ARTViewModel : BindableBase
    {
        /// <summary>
        /// ART choices, filled once in the constructor.
        /// </summary>
        public ObservableCollection<ART> cb_ART_ArtCombobox { get; private set; }
        /// <summary>
        /// Starts with every coverage and is refilled with only the selected ART's coverages each
        /// time SelectedART changes.
        /// </summary>
        public ObservableCollection<InsuranceCoverage> cb_ART_InsuranceCombobox { get; private set; }

        private ART selectedART;
        private String extDescription;
        public ART art = new ART();
        private InsuranceCoverage selectedInsuranceCoverage;
        public InsuranceCoverage insuranceCoverage = new InsuranceCoverage();
        /// <summary>
        /// Output of Accept: the chosen existing coverage, a newly built one, or null after failed
        /// validation.
        /// </summary>
        private InsuranceCoverage newInsuranceCoverage;

        private RelayCommand cancelCommand;
        private RelayCommand acceptCommand;

        private String certificateNumber;
        private DateTime selectedDateTo;
        private string dateToString;
        private string dateFromString;
        private DateTime selectedDateFrom;
        private Visibility isExpired = Visibility.Hidden;
        /// <summary>
        /// False while an existing coverage is selected so its dates cannot be edited, and true
        /// again once the selection is cleared.
        /// </summary>
        private bool isEnabledDate = true;

        public ARTViewModel()
        {
            cb_ART_ArtCombobox = new ObservableCollection<ART>();
            Helper.getARTList().ForEach(cb_ART_ArtCombobox.Add);

            cb_ART_InsuranceCombobox = new ObservableCollection<InsuranceCoverage>();
            Helper.getInsuranceCoverageList().ForEach(cb_ART_InsuranceCombobox.Add);
            if (SelectedART == null)
                SelectedInsuranceCoverage = null;
            // Assigning DateTime.Now goes through the string round trip: the setter formats it as
            // dd/MM/yyyy, the string setter parses that back at midnight and reassigns. After
            // construction both dates therefore hold today with a zero time part.
            SelectedDateFrom = DateTime.Now;
            SelectedDateTo = DateTime.Now;
        }

        public ART SelectedART
        {
            get
            {
                return selectedART;
            }

            set
            {
                // Reference comparison: picking the same ART instance again skips the reload,
                // while a different instance with equal data reloads.
                if (!ReferenceEquals(selectedART, value))
                {
                    selectedART = value;

                    ART currentART = Helper.getCurrentART(selectedART);
                    ExtDescription = selectedART.ArtDescription;
                    OnPropertyChanged("SelectedART");
                    // SelectedInsuranceCoverage is not reset here, so it can still refer to a
                    // coverage that is no longer in the reloaded combobox.
                    updateInsuranceCoverageList();
                }
            }
        }

        public string ExtDescription
        {
            get
            {
                return extDescription;
            }

            set
            {
                if (!String.Equals(extDescription, value))
                {
                    extDescription = value;
                    OnPropertyChanged("ExtDescription");
                }
            }
        }

        public InsuranceCoverage SelectedInsuranceCoverage
        {
            get
            {
                return selectedInsuranceCoverage;
            }

            set
            {
                if (!ReferenceEquals(selectedInsuranceCoverage, value))
                {
                    selectedInsuranceCoverage = value;
                    OnPropertyChanged("SelectedInsuranceCoverage");
                    // The date setters below run first and compute IsExpired their own way; the
                    // final assignment in this block then overrides that value.
                    if (SelectedInsuranceCoverage != null)
                    {
                        SelectedDateFrom = SelectedInsuranceCoverage.FromDate;
                        SelectedDateTo = SelectedInsuranceCoverage.ToDate;
                        IsEnabledDate = false;
                        DateTime toDate = selectedInsuranceCoverage.ToDate;
                        toDate = toDate.Date;
                        // .Date drops the time, so a coverage ending today counts as current and
                        // one that ended yesterday shows the expired marker.
                        IsExpired = toDate.CompareTo(DateTime.Now.Date)<0 ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    {
                        // Clearing the selection unlocks the dates but leaves their values as they
                        // were.
                        IsEnabledDate = true;
                        IsExpired = Visibility.Hidden;
                    }
                }
            }
        }

        public Visibility IsExpired
        {
            get
            {
                return isExpired;
            }
            set
            {
                if (object.Equals(isExpired, value))
                    return;
                
                isExpired = value;
                OnPropertyChanged("IsExpired");
            }
        }

        public bool IsEnabledDate
        {
            get
            {
                return isEnabledDate;
            }
            set
            {
                if (object.Equals(isEnabledDate, value))
                    return;
                
                isEnabledDate = value;
                OnPropertyChanged("IsEnabledDate");
            }
        }

        public InsuranceCoverage NewInsuranceCoverage
        {
            get
            {
                return newInsuranceCoverage;
            }

            set
            {
                if (!ReferenceEquals(newInsuranceCoverage, value))
                {
                    newInsuranceCoverage = value;
                    OnPropertyChanged("NewInsuranceCoverage");
                }
            }
        }

        /// <summary>
        /// The same collection instance is cleared and refilled, so the bound combobox keeps its
        /// binding and receives a change notification for each Add.
        /// </summary>
        private void updateInsuranceCoverageList()
        {
            cb_ART_InsuranceCombobox.Clear();
            Helper.getInsuranceCoverageList(selectedART).ForEach(cb_ART_InsuranceCombobox.Add);
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }

        public Action CancelAction { get; set; }

        /// <summary>
        /// Closes without building a result; NewInsuranceCoverage keeps whatever value it already
        /// had.
        /// </summary>
        public void CloseCancel(object obj)
        {
            this.CancelAction();
        }

        public System.Windows.Input.ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null)
                    acceptCommand = new RelayCommand(Accept);
                return acceptCommand;
            }
        }

        /// <summary>
        /// A selected existing coverage is returned as it is; otherwise a new coverage is built
        /// from the typed certificate number and the two date strings.
        /// </summary>
        public void Accept(object obj)
        {
            if (SelectedART != null)
            {
                if (SelectedInsuranceCoverage == null)
                {
                    Int32 result;
                    DateTime rdateto, rdatefrom;
                    // The date strings are parsed here rather than the DateTime fields, because
                    // the strings hold what was typed. d/M/yyyy accepts one- or two-digit day and
                    // month with a four-digit year.
                    if (DateTime.TryParseExact(dateToString, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out rdateto))
                    {
                        if (DateTime.TryParseExact(dateFromString, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out rdatefrom))
                        {
                            SelectedDateFrom = rdatefrom;
                            SelectedDateTo = rdateto;
                            // The certificate number must parse as Int32, so text with letters or
                            // a value beyond the Int32 range fails. The start may equal the end,
                            // which allows a single-day coverage.
                            if ((Int32.TryParse(CertificateNumber, out result))&&(SelectedDateFrom <= SelectedDateTo)&&(SelectedDateTo!=DateTime.MinValue))
                            {
                                NewInsuranceCoverage = new InsuranceCoverage();
                                NewInsuranceCoverage.ArtId = SelectedART.ARTId;
                                NewInsuranceCoverage.CertificateNumber = result;
                                NewInsuranceCoverage.FromDate = SelectedDateFrom;
                                NewInsuranceCoverage.ToDate = SelectedDateTo;
                            }
                            else
                            {
                                MessageBox.Show(Language.getString("dataInvalidART"));
                                // Both are cleared so that a failed check leaves null as the
                                // result.
                                SelectedInsuranceCoverage = null;
                                NewInsuranceCoverage = null;
                            }
                        }
                        else
                        {
                            // A date that does not parse shows a message but leaves
                            // NewInsuranceCoverage unchanged.
                            MessageBox.Show(Language.getString("dateInvalidART"));
                        }
                    }
                    else
                    {
                        MessageBox.Show(Language.getString("dateInvalidART"));
                    }
                }
                else
                {
                    // Returned by reference, with no check of its fields.
                    NewInsuranceCoverage = SelectedInsuranceCoverage;
                }
            }
            else
            {
                MessageBox.Show(Language.getString("dataEmptyArt"));
            }
            // Reached on every path, so the dialog closes even after a validation message.
            this.CancelAction();
        }

        public string CertificateNumber
        {
            get
            {
                return certificateNumber;
            }

            set
            {
                if (object.Equals(certificateNumber, value))
                    return;

                certificateNumber = value;
                OnPropertyChanged("CertificateNumber");
            }
        }

        public DateTime SelectedDateTo
        {
            get
            {
                return selectedDateTo;
            }

            set
            {
                if (object.Equals(selectedDateTo, value))
                    return;

                selectedDateTo = value;
                OnPropertyChanged("SelectedDateTo");
                // Keeps DateToString in step. Its setter parses back the same day, and the
                // equality checks stop the mutual calls after at most one further round.
                DateToString = selectedDateTo.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                // Compares the end date of the selected coverage, or of a fresh InsuranceCoverage
                // when none is selected, with today, and shows the marker when that date is later
                // than today. The value just assigned is not used.
                DateTime toDate = (selectedInsuranceCoverage ?? new InsuranceCoverage()).ToDate;
                toDate = toDate.Date;
                IsExpired = toDate.CompareTo(DateTime.Now.Date)>0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string DateToString
        {
            get
            {
                return dateToString;
            }
            set
            {
                if (object.Equals(dateToString, value))
                    return;

                dateToString = value;
                OnPropertyChanged("DateToString");
                DateTime rdate;
                // Text that does not match d/M/yyyy leaves SelectedDateTo unchanged, so a
                // half-typed date keeps the last valid value.
                if (DateTime.TryParseExact(dateToString, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out rdate))
                    SelectedDateTo = rdate;
            }
        }
        
        public string DateFromString
        {
            get
            {
                return dateFromString;
            }
            set
            {
                if (object.Equals(dateFromString, value))
                    return;

                dateFromString = value;
                OnPropertyChanged("DateFromString");
                DateTime rdate;
                // A partial or malformed entry leaves SelectedDateFrom at its last parsed value.
                if (DateTime.TryParseExact(dateFromString, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out rdate))
                    SelectedDateFrom = rdate;
            }
        }

        public DateTime SelectedDateFrom
        {
            get
            {
                return selectedDateFrom;
            }

            set
            {
                if (object.Equals(selectedDateFrom, value))
                    return;

                selectedDateFrom = value;
                OnPropertyChanged("SelectedDateFrom");
                // Mirrors the end-date pair: the string setter parses this text back and stops
                // once the value is unchanged.
                DateFromString = selectedDateFrom.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
        }

    }
}
