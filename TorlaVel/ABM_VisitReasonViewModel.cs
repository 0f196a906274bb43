/*
 * Lists VisitReason records and supports adding and deleting them through Helper. Each successful
 * call is copied straight into the bound collection, and localized messages report the outcome. A
 * selection turns the add command off, and the delete command acts only on the selection. There is
 * no edit command or duplicate check on this screen.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ABM_VisitReasonViewModel : BindableBase
    {
        public ICommand ShowCommand { get; private set; }
        /// <summary>
        /// Loaded once from Helper.getVisitReasonList in the constructor and then changed only by
        /// SaveRecord and DeleteRecord.
        /// </summary>
        public ObservableCollection<VisitReason> cb_ABMVisitReason_VisitReasonCombobox { get; private set; }

        private ICommand _addCommand;
        private VisitReason selectedVisitReason;
        private VisitReason newVisitReason;
        private ICommand deleteCommand;
        /// <summary>
        /// Given to both CommandHandlers and set only once, so their enabled state does not change
        /// after construction.
        /// </summary>
        private bool _canExecute = true;

        public ABM_VisitReasonViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            cb_ABMVisitReason_VisitReasonCombobox = new ObservableCollection<VisitReason>();
            Helper.getVisitReasonList().ForEach(cb_ABMVisitReason_VisitReasonCombobox.Add);
        }

        private void ShowMethod()
        {
            ABM_VisitReason visitReason = new ABM_VisitReason();
            visitReason.Show();
        }

        public ICommand AddCommand { get { return _addCommand ?? (_addCommand = new CommandHandler(() => SaveRecord(), _canExecute)); } }

        public VisitReason SelectedVisitReason
        {
            get { return selectedVisitReason; }
            set
            {
                if (Equals(selectedVisitReason, value))
                    return;
                selectedVisitReason = value;
                OnPropertyChanged("SelectedVisitReason");
            }
        }
        public VisitReason NewVisitReason
        {
            // Creates a blank VisitReason on first read; resetting it to null after a save starts
            // a new one on the next read.
            get { return newVisitReason ?? (newVisitReason = new VisitReason()); }
            set
            {
                if (Equals(newVisitReason, value))
                    return;
                newVisitReason = value;
                OnPropertyChanged("NewVisitReason");
            }
        }

        public void SaveRecord()
        {
            // Adding only runs with nothing selected; there is no name check or duplicate check
            // before the insert.
            if (SelectedVisitReason == null)
            {
                VisitReason visitReason = NewVisitReason;

                // Passed by ref, so the list gets the object Helper hands back after the insert.
                if (Helper.InsertVisitReason(ref visitReason))
                {
                    cb_ABMVisitReason_VisitReasonCombobox.Add(visitReason);
                    MessageBox.Show(Language.getString("addSuccesful"));
                    NewVisitReason = null;
                }
                else
                    MessageBox.Show(Language.getString("insertRecordError"));
            }
        }

        /// <summary>
        /// Built once on first read and reused, like AddCommand.
        /// </summary>
        public ICommand DeleteCommand { get { return deleteCommand ?? (deleteCommand = new CommandHandler(() => DeleteRecord(), _canExecute)); } }

        public void DeleteRecord()
        {
            if (SelectedVisitReason != null)
            {
                VisitReason visitReason = SelectedVisitReason;

                if (Helper.DeleteVisitReason(visitReason))
                {
                    // On success the selected instance is removed from the list; NewVisitReason is
                    // left as it was.
                    cb_ABMVisitReason_VisitReasonCombobox.Remove(visitReason);
                    MessageBox.Show(Language.getString("deleteRecordSuccess"));
                }
                else
                    MessageBox.Show(Language.getString("deleteRecordError"));
            }
        }

        private RelayCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }
        /// <summary>
        /// Assigned from outside; CloseCancel only invokes it, so it has to be set before cancel is
        /// used.
        /// </summary>
        public System.Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            CancelAction();
        }
    }
}
