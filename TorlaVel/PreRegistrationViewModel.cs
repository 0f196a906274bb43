/*
 * Edits a grid of pre-registrations loaded from Helper, next to host and status lists for the
 * grid's drop-downs. Add and Update both validate the whole grid first and show the collected
 * messages if there are any. Otherwise each row is saved, with updates for stored rows and inserts
 * for new ones, and one message reports whether all rows were saved. Add then closes the window
 * through CancelAction, which the owner must set.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using TorlaVelDAL.Entities;
using System.Globalization;

namespace TorlaVel
{
    class PreRegistrationViewModel : BindableBase
    {
        private PreRegistration selectedPreRegistration;
        private ICommand addCommand;
        private ICommand updateCommand;
        private RelayCommand cancelCommand;
        private bool _canExecute = true;

        public ObservableCollection<PreRegistration> dg_PreRegistration
        {
            get;
            private set;
        }
        public ObservableCollection<Helper.HostComboBox> cb_HostFullName
        {
            get;
            private set;
        }
        public ObservableCollection<string> cb_Status
        {
            get;
            private set;
        }
        public PreRegistrationViewModel()
        {
            dg_PreRegistration = new ObservableCollection<PreRegistration>();
            Helper.getPreRegistrationList().ForEach(dg_PreRegistration.Add);

            cb_HostFullName = new ObservableCollection<Helper.HostComboBox>();
            // Each host is wrapped with its first and last name joined by one space, so first name
            // A and last name B show as "A B".
            Helper.getHostList().Select(t => new Helper.HostComboBox() { host = t, FullName = string.Format("{0} {1}", t.FirstName, t.LastName), HostId = t.HostId }).ToList().ForEach(cb_HostFullName.Add);

            cb_Status = new ObservableCollection<string>();
            Helper.getPreRegistrationStatus().ForEach(cb_Status.Add);
        }

        /// <summary>
        /// Returns "NA" for a DateTime earlier than 1 January of year 2, such as DateTime.MinValue.
        /// It returns any other value unchanged, including null and values that are not dates.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is DateTime && (DateTime)value < new DateTime(2, 1, 1))
            {
                return "NA";
            }
            return value;
        }

        public PreRegistration SelectedPreRegistration
        {
            get
            {
                return selectedPreRegistration;
            }
            set
            {
                if (Equals(selectedPreRegistration, value)) return;
                selectedPreRegistration = value;
                OnPropertyChanged("SelectedPreRegistration");
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return addCommand ?? (addCommand = new CommandHandler(() => AddRecord(), _canExecute));
            }
        }

        public void AddRecord()
        {
            // Validation covers every row in the grid, not only the selected one, so a single bad
            // row blocks the save of all rows.
            string validateMessage = validateRecords();
            if (!string.IsNullOrEmpty(validateMessage)) MessageBox.Show(validateMessage);
            else
            {
                // Add closes the window once every row is saved; a failed row keeps it open, and
                // Update keeps it open either way.
                if (insertOrUpdateRecords())
                    CancelAction();
            }
        }
        public ICommand UpdateCommand
        {
            get
            {
                return updateCommand ?? (updateCommand = new CommandHandler(() => UpdateRecord(), _canExecute));
            }
        }
        public void UpdateRecord()
        {
            string validateMessage = validateRecords();
            if (!string.IsNullOrEmpty(validateMessage)) MessageBox.Show(validateMessage);
            else
            {
                // The result is ignored, so the window stays open whether or not every row was
                // saved; insertOrUpdateRecords shows its own message.
                insertOrUpdateRecords();
            }
        }

        private string validateRecords()
        {
            // Messages are joined with no separator, in the order host, visitor name, date. A row
            // with HostId 0 fails the host check.
            string sbAlert = string.Empty;
            if (dg_PreRegistration.Any(t => t.HostId == 0)) sbAlert = Language.getString("emptyHostPreRegistration");
            if (dg_PreRegistration.Any(t => string.IsNullOrEmpty(t.VisitorName))) sbAlert += Language.getString("emptyVisitorNamePreRegistration");
            // A new row scheduled earlier than now blocks the whole save; rows already stored may
            // lie in the past.
            if (dg_PreRegistration.Any(t => t.PreRegistrationId == 0 && t.ScheduledAppointment.CompareTo(DateTime.Now) < 0)) sbAlert += Language.getString("wrongDatePreRegistration");

            return sbAlert;
        }
        private bool insertOrUpdateRecords()
        {
            PreRegistration pr = new PreRegistration();
            int count = 0;
            foreach (PreRegistration preRegistration in dg_PreRegistration)
            {
                // Positive ids are updates and zero means new; negative ids are neither saved nor
                // counted, so the save reports them as failed.
                if (preRegistration.PreRegistrationId > 0)
                {
                    if (Helper.UpdatePreRegistration(preRegistration))
                    {
                        count++;
                    }
                }
                else if (preRegistration.PreRegistrationId == 0)
                {
                    pr = new PreRegistration();
                    pr = preRegistration;
                    // pr refers to the grid's own row object when it is passed by ref.
                    if (Helper.InsertPreRegistration(ref pr))
                    {
                        count++;
                    }
                }
            }
            // Success is shown only when every row saved; otherwise the failure is.
            if (count == dg_PreRegistration.Count) MessageBox.Show(Language.getString("modifiedSuccesful"));
            else MessageBox.Show(Language.getString("multiModifiedError"));
            // True only when every row counted. Example: an empty grid gives 0 == 0 and returns
            // true, while one negative-id row among three saved rows gives 3 against 4 and returns
            // false.
            return count == dg_PreRegistration.Count;
        }
        public ICommand CancelCommand
        {
            get
            {

                // Built on first read and cached.
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }
        public System.Action CancelAction { get; set; }


        public void CloseCancel(object obj)
        {
            // Shared by Cancel and by a fully successful Add; CancelAction must be set before
            // either runs.
            CancelAction();
        }
    }
}
