/*
 * Lists Entrance records and lets the user add new ones or remove an existing one. Removal is a
 * soft delete: the record gets IsRemoved set and is saved through Helper.UpdateEntrance, then
 * dropped from the list. The entrance held in EntranceLogged cannot be removed. There is no edit
 * command; SelectedEntrance only decides whether add or delete does anything.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ABM_EntranceViewModel : BindableBase
    {
        /// <summary>
        /// Public field that is assigned from outside; nothing in this class reads it.
        /// </summary>
        public ZKUser zkUserLogged;
        /// <summary>
        /// Has to be set before DeleteRecord runs, because its EntranceId is compared with the
        /// selected one.
        /// </summary>
        public Entrance EntranceLogged;

        private ICommand _addCommand;
        public ICommand AddCommand { get { return _addCommand ?? (_addCommand = new CommandHandler(() => SaveRecord(), _canExecute)); } }

        private Entrance _selectedEntrance;
        public Entrance SelectedEntrance
        {
            get
            {
                return _selectedEntrance;
            }
            set
            {
                if (Equals(_selectedEntrance, value))
                    return;
                _selectedEntrance = value;
                OnPropertyChanged("SelectedEntrance");
            }
        }

        private Entrance _newEntrance;
        public Entrance NewEntrance
        {
            get
            {
                // Creates a blank Entrance on first read; setting it to null after a save makes
                // the next read start a new one.
                return _newEntrance ?? (_newEntrance = new Entrance());
            }
            set
            {
                if (Equals(_newEntrance, value))
                    return;
                _newEntrance = value;
                OnPropertyChanged("NewEntrance");
            }
        }

        public void SaveRecord()
        {
            // Adding only happens when no entrance is selected; with a selection the command does
            // nothing.
            if (SelectedEntrance == null)
            {
                Entrance entrance = NewEntrance;

                // Passed by ref so the list receives the object Helper hands back after the
                // insert.
                if (Helper.InsertEntrance(ref entrance))
                {
                    cb_ABMEntry_EntryCombobox.Add(entrance);
                    MessageBox.Show(Language.getString("addSuccesful"));
                    NewEntrance = null;
                }
                else
                    MessageBox.Show(Language.getString("insertRecordError"));
            }
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand { get { return deleteCommand ?? (deleteCommand = new CommandHandler(() => DeleteRecord(), _canExecute)); } }

        public void DeleteRecord()
        {
            // The entrance whose id matches EntranceLogged is skipped silently, as is a call with
            // nothing selected.
            if (SelectedEntrance != null && (EntranceLogged.EntranceId != SelectedEntrance.EntranceId))
            {
                Entrance entrance = SelectedEntrance;
                // Soft delete: the listed instance is flagged and saved through UpdateEntrance
                // rather than deleted from storage.
                entrance.IsRemoved = true;

                if (Helper.UpdateEntrance(entrance))
                {
                    cb_ABMEntry_EntryCombobox.Remove(entrance);
                    MessageBox.Show(Language.getString("deleteRecordSuccess"));
                }
                else
                    MessageBox.Show(Language.getString("deleteRecordError"));
            }
        }

        public ICommand ShowCommand { get; private set; }
        private bool _canExecute = true;
        public ObservableCollection<Entrance> cb_ABMEntry_EntryCombobox { get; private set; }

        public ABM_EntranceViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            cb_ABMEntry_EntryCombobox = new ObservableCollection<Entrance>();
            // Filled once from Helper.getEntranceList; later changes are copied into it by hand
            // instead of reloading it.
            Helper.getEntranceList().ForEach(cb_ABMEntry_EntryCombobox.Add);
        }

        private void ShowMethod()
        {
            ABM_Entrance entranceWindow = new ABM_Entrance();
            entranceWindow.Show();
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
