/*
 * Binding model for the visit list. The constructor loads the attendance days from Helper into
 * VisitList, and the hosts into cb_HostFullName, each shown as its first and last name joined by a
 * space and keeping the host and its HostId. ShowCommand opens a new VisitListView window each
 * time it runs, and CancelCommand calls CancelAction, which the hosting view must assign before
 * use.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace TorlaVel
{
    class VisitListViewModel : BindableBase
    {
        #region Construction
        public VisitListViewModel()
        {
            VisitList = new ObservableCollection<Helper.AttendanceDay>();
            Helper.getAttendanceDayList().ForEach(VisitList.Add);

            cb_HostFullName = new ObservableCollection<Helper.HostComboBox>();
            // ToList materializes the projected hosts before each one is added to the observable
            // collection, so the combo box sees them in the order Helper returned them.
            Helper.getHostList().Select(t => new Helper.HostComboBox { host = t, FullName = string.Format("{0} {1}", t.FirstName, t.LastName), HostId = t.HostId }).ToList().ForEach(cb_HostFullName.Add);

            ShowCommand = new DelegateCommand(ShowMethod);
        }

        public ObservableCollection<Helper.AttendanceDay> VisitList { get; private set; }
        public ObservableCollection<Helper.HostComboBox> cb_HostFullName { get; private set; }
        public ICommand ShowCommand { get; private set; }
        private void ShowMethod()
        {
            VisitListView visitListView = new VisitListView();
            visitListView.Show();
        }
        #endregion

        #region Visit_List_CancelCommand
        private RelayCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null) cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }
        /// <summary>
        /// Method to manage the action of the cancellation of the UserView
        /// </summary>
        /// <param name="obj"></param>
        public Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            CancelAction();
        }
        #endregion
    }
}
