/*
 * Holds the filter values and output format for a reports page, and loads its combo-box lists once
 * at construction. The Search, Print and Export commands do not build anything themselves. Each
 * one calls an Action (RefreshReport, PrintReport or ExportReport) that must be assigned from
 * outside before the command runs. IsExcel and IsPDF keep each other opposite, and the default
 * date range covers the current day.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Reporting.WinForms;
using System.Windows.Input;
using TorlaVelDAL.Entities;
using static TorlaVel.Helper;
using System.Collections.ObjectModel;
using System.Windows;

namespace TorlaVel.Reports
{
    class ReportsViewModel : ObservableObject, IPageViewModel
    {
        public string Name
        {
            get { return "Reports"; }
        }

        public void refreshCardStatus()
        {

        }

        /// <summary>
        /// Holds whole Visitor records; cb_Company takes its distinct company names from them.
        /// </summary>
        public ObservableCollection<Visitor> cb_Reports_Company { get; set; }
        public ObservableCollection<string> cb_Company { get; set; }
        public ObservableCollection<VisitReason> cb_Reports_VisitReason { get; set; }
        public ObservableCollection<CardCode> cb_Reports_CardCode { get; set; }

        public ReportsViewModel()
        {
            // Set before any command is read, because each command takes this value when it is
            // first created.
            _canExecute = true;
            // IsExcel = false matches the default, so that setter returns early. IsPDF = true then
            // sets IsExcel to !true, which is false and unchanged, leaving PDF selected.
            IsExcel = false;
            IsPDF = true;
            // Day range: for a given day, check-in starts at 00:00:00 and check-out is the next
            // midnight minus one tick, 23:59:59.9999999.
            SelectedCheckIndateTime = DateTime.Now.Date;
            SelectedCheckOutdateTime = DateTime.Now.Date.AddDays(1).AddTicks(-1);
            IsCustomFieldChecked = false;
            // Setting IsCustomFieldChecked to false matches the default and skips its setter.
            // Because a Visibility field defaults to Visible, it is hidden here explicitly.
            IsVisibleCustomFields = Visibility.Hidden;
            // Text filters start as empty strings rather than null.
            SelectedCompany = string.Empty;
            VisitorFirstName = string.Empty;
            VisitorLastName = string.Empty;
            CardNumber = string.Empty;
            HostFullName = string.Empty;

            cb_Reports_Company = new ObservableCollection<Visitor>();
            Helper.getVisitorList().ForEach(cb_Reports_Company.Add);

            cb_Company = new ObservableCollection<string>();
            // The leading "" entry lets the user choose no company and matches the initial
            // SelectedCompany.
            cb_Company.Add("");
            (cb_Reports_Company.Select(t => t.Company).Distinct().ToList()).ForEach(cb_Company.Add);

            cb_Reports_VisitReason = new ObservableCollection<VisitReason>();
            Helper.getVisitReasonList().ForEach(cb_Reports_VisitReason.Add);

            cb_Reports_CardCode = new ObservableCollection<CardCode>();
            Helper.getCardCodeList().ForEach(cb_Reports_CardCode.Add);
        }

        #region Search Command
        private ICommand _searchCommand;
        private bool _canExecute;

        public ICommand SearchCommand
        {
            // Built on first read and cached; the print and export commands below work the same
            // way.
            get { return _searchCommand ?? (_searchCommand = new CommandHandler(() => Search(), _canExecute)); }
        }

        public void Search()
        {
            // Calls the Action assigned from outside; if it has not been assigned, the call throws
            // NullReferenceException.
            this.RefreshReport();
        }
        #endregion

        #region Print Command
        private ICommand printCommand;

        public ICommand PrintCommand
        {
            get { return printCommand ?? (printCommand = new CommandHandler(() => Print(), _canExecute)); }
        }

        public void Print()
        {
            this.PrintReport();
        }
        #endregion

        #region Export Command
        private ICommand exportCommand;
        private bool isExcel;
        private bool isPDF;
        private CardCode selectedCardCode;
        private ReportList selectedRow;
        private DateTime selectedCheckIndateTime;
        private DateTime selectedCheckOutdateTime;
        private bool isCustomFieldChecked;
        private Visibility isVisibleCustomFields;
        private VisitReason selectedVisitReason;
        private string selectedCompany;
        private string visitorFirstName;
        private string visitorLastName;
        private string cardNumber;
        private string hostFullName;

        public ICommand ExportCommand
        {
            get { return exportCommand ?? (exportCommand = new CommandHandler(() => Export(), _canExecute)); }
        }

        public bool IsExcel
        {
            get { return isExcel; }
            set
            {
                if (Equals(isExcel, value)) return;
                isExcel = value;
                OnPropertyChanged("IsExcel");
                // The Equals guard ends the mutual updates. For example, IsExcel = true sets IsPDF
                // to false, which tries to set IsExcel to true again and returns at the guard.
                IsPDF = !isExcel;
            }
        }

        public bool IsPDF
        {
            get { return isPDF; }
            set
            {
                if (Equals(isPDF, value)) return;
                isPDF = value;
                OnPropertyChanged("IsPDF");
                IsExcel = !isPDF;
            }
        }

        public void Export()
        {
            this.ExportReport();
        }

        public CardCode SelectedCardCode
        {
            get { return selectedCardCode; }
            set
            {
                if (Equals(selectedCardCode, value)) return;
                selectedCardCode = value;
                OnPropertyChanged("SelectedCardCode");
            }
        }

        public ReportList SelectedRow
        {
            get { return selectedRow; }
            set
            {
                if (Equals(selectedRow, value)) return;
                selectedRow = value;
                OnPropertyChanged("SelectedRow");
            }
        }

        public DateTime SelectedCheckIndateTime
        {
            get { return selectedCheckIndateTime; }
            set
            {
                if (Equals(selectedCheckIndateTime, value)) return;
                selectedCheckIndateTime = value;
                OnPropertyChanged("SelectedCheckIndateTime");
            }
        }

        public DateTime SelectedCheckOutdateTime
        {
            get { return selectedCheckOutdateTime; }
            set
            {
                if (Equals(selectedCheckOutdateTime, value)) return;
                selectedCheckOutdateTime = value;
                OnPropertyChanged("SelectedCheckOutdateTime");
            }
        }

        public bool IsCustomFieldChecked
        {
            get { return isCustomFieldChecked; }
            set
            {
                if (Equals(isCustomFieldChecked, value)) return;
                isCustomFieldChecked = value;
                OnPropertyChanged("IsCustomFieldChecked");

                // The custom field panel is shown only while this is checked; unchecking hides it
                // but keeps its layout space.
                if(isCustomFieldChecked)
                {
                    IsVisibleCustomFields = Visibility.Visible;
                }
                else
                {
                    IsVisibleCustomFields = Visibility.Hidden;
                }
            }
        }
        #endregion

        /// <summary>
        /// Public setters let the view supply the report code that Search, Print and Export call.
        /// </summary>
        public Action RefreshReport { get; set; }
        public Action PrintReport { get; set; }
        public Action ExportReport { get; set; }

        public Visibility IsVisibleCustomFields
        {
            get { return isVisibleCustomFields; }
            set
            {
                if (Equals(isVisibleCustomFields, value)) return;
                isVisibleCustomFields = value;
                OnPropertyChanged("IsVisibleCustomFields");
            }
        }

        public VisitReason SelectedVisitReason
        {
            get { return selectedVisitReason; }
            set
            {
                if (Equals(selectedVisitReason, value)) return;
                selectedVisitReason = value;
                OnPropertyChanged("SelectedVisitReason");
            }
        }

        public string SelectedCompany
        {
            get { return selectedCompany; }
            set
            {
                if (Equals(selectedCompany, value)) return;
                selectedCompany = value;
                OnPropertyChanged("SelectedCompany");
            }
        }

        public string VisitorFirstName
        {
            get { return visitorFirstName; }
            set
            {
                if (Equals(visitorFirstName, value)) return;
                visitorFirstName = value;
                OnPropertyChanged("VisitorFirstName");
            }
        }

        public string VisitorLastName
        {
            get { return visitorLastName; }
            set
            {
                if (Equals(visitorLastName, value)) return;
                visitorLastName = value;
                OnPropertyChanged("VisitorLastName");
            }
        }

        public string CardNumber
        {
            get { return cardNumber; }
            set
            {
                if (Equals(cardNumber, value)) return;
                cardNumber = value;
                OnPropertyChanged("CardNumber");
            }
        }

        public string HostFullName
        {
            get { return hostFullName; }
            set
            {
                if (Equals(hostFullName, value)) return;
                hostFullName = value;
                OnPropertyChanged("HostFullName");
            }
        }
    }
}
