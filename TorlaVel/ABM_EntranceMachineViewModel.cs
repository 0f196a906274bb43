/*
 * Backs a window that links entrances to a machine door. It loads entrances, machine doors,
 * existing entrance-to-door links and per-entrance detail rows from Helper, then fills each detail
 * row's door from the loaded links. The user picks a door through SelectedMachineDoor and checks
 * rows. AddCommand links each checked row to that door, creating the entrance first when it has no
 * id, and DeleteCommand removes the links of checked rows; both skip entrances in Helper's active
 * attendance list and report the outcome in a message box. Detail rows are edited in place, so the
 * grid shows saved and deleted links without reloading.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ABM_EntranceMachineViewModel : BindableBase
    {
        public ZKUser zkUserLogged;
        public ObservableCollection<MachineDoor> cb_ABMEntry_MachineCombobox
        {
            get;
            private set;
        }
        public ObservableCollection<Entrance> cb_ABMEntry_EntryCombobox
        {
            get;
            private set;
        }
        /// <summary>
        /// Existing entrance-to-door links as loaded at construction; saving and deleting change
        /// only the detail rows, not this list.
        /// </summary>
        public ObservableCollection<EntranceMachineDoor> cb_ABMEntry_EntranceMachine
        {
            get;
            private set;
        }

        /// <summary>
        /// Rows the user checks for save or delete; a row whose entrance id is 0 or less is an
        /// entrance not yet stored, which SaveRecord inserts before linking.
        /// </summary>
        public ObservableCollection<Helper.EntranceDoorDetail> cb_EntranceDoorDetail
        {
            get;
            private set;
        }

        private ICommand _addCommand;
        private Helper.EntranceDoorDetail selectedEntranceDoorDetail;
        private MachineDoor selectedMachine;
        private MachineDoor selectedMachineDoor;
        private Entrance _selectedEntrance;
        private Entrance _newEntrance;
        private ICommand deleteCommand;
        private RelayCommand cancelCommand;
        /// <summary>
        /// Never changed after initialisation; it is handed to both CommandHandler instances built
        /// below.
        /// </summary>
        private bool _canExecute = true;
        /// <summary>
        /// Set true when a door is selected and changed again by IsSelectAll; exposed through
        /// IsButtonEnabled.
        /// </summary>
        private bool isButtonEnabled;

        /// <summary>
        /// Order matters: the link list must be filled before UpdateEntranceDoorDetailList runs,
        /// because that method reads it to give each row its door.
        /// </summary>
        public ABM_EntranceMachineViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);

            cb_ABMEntry_EntryCombobox = new ObservableCollection<Entrance>();
            Helper.getEntranceList().ForEach(cb_ABMEntry_EntryCombobox.Add);

            cb_ABMEntry_MachineCombobox = new ObservableCollection<MachineDoor>();
            Helper.getMachineList().ForEach(cb_ABMEntry_MachineCombobox.Add);

            cb_ABMEntry_EntranceMachine = new ObservableCollection<EntranceMachineDoor>();
            Helper.getEntranceMachineList().ForEach(cb_ABMEntry_EntranceMachine.Add);

            cb_EntranceDoorDetail = new ObservableCollection<Helper.EntranceDoorDetail>();
            Helper.getEntranceDoorDetailList().ForEach(cb_EntranceDoorDetail.Add);
            UpdateEntranceDoorDetailList();
        }
        /// <summary>
        /// For each stored entrance row (id above 0), takes the first link with the same entrance
        /// id and copies its alias and door name into a new MachineDoor on the row, with that
        /// door's text in AccessDoor. Rows with no link keep whatever door they had. Example: with
        /// links for entrance 7 to door A and then to door B, the row for 7 gets door A, the first
        /// in list order.
        /// </summary>
        public void UpdateEntranceDoorDetailList()
        {
            foreach (Helper.EntranceDoorDetail entranceDoorDetail in
                cb_EntranceDoorDetail.Where(t => t.entrance.EntranceId > 0).ToList())
            {
                MachineDoor machinedoors =
                    cb_ABMEntry_EntranceMachine.Where(t => t.EntranceId == entranceDoorDetail.entrance.EntranceId)
                        .Select(
                            v => new MachineDoor() { MachineAlias = v.MachineAlias, door_name = v.door_name })
                        .FirstOrDefault();
                if (machinedoors != null)
                {
                    entranceDoorDetail.machineDoor = machinedoors;
                    entranceDoorDetail.AccessDoor = machinedoors.ToString();
                }
            }
        }

        public ICommand AddCommand
        {
            get
            {
                // Built once on first read and cached, so every read returns the same command
                // instance.
                return _addCommand ?? (_addCommand = new CommandHandler(() => SaveRecord(), _canExecute));
            }
        }

        public Helper.EntranceDoorDetail SelectedEntranceDoorDetail
        {
            get
            {
                return selectedEntranceDoorDetail;
            }
            set
            {
                // Setting the current value again returns early, so no change notification is
                // raised; the other setters below follow the same rule.
                if (Equals(selectedEntranceDoorDetail, value)) return;
                selectedEntranceDoorDetail = value;
                OnPropertyChanged("SelectedEntranceDoorDetail");
            }
        }
        public MachineDoor SelectedMachine
        {
            get
            {
                return selectedMachine;
            }
            set
            {
                if (Equals(selectedMachine, value)) return;
                selectedMachine = value;
                OnPropertyChanged("SelectedMachine");
            }
        }
        public MachineDoor SelectedMachineDoor
        {
            get
            {
                return selectedMachineDoor;
            }
            set
            {
                if (Equals(selectedMachineDoor, value)) return;
                selectedMachineDoor = value;
                OnPropertyChanged("SelectedMachineDoor");
                // Saving needs a door, so the button follows whether one is selected; clearing the
                // selection disables it again.
                IsButtonEnabled = selectedMachineDoor != null;
            }
        }
        public Entrance SelectedEntrance
        {
            get { return _selectedEntrance; }
            set
            {
                if (Equals(_selectedEntrance, value)) return;
                _selectedEntrance = value;

                OnPropertyChanged("SelectedEntrance");

                // Finds the first link for the chosen entrance and selects the machine-door entry
                // with the same alias and door name. With no link, mDoor keeps the values of a new
                // MachineDoor and is matched against those; when nothing matches, SelectedMachine
                // becomes null.
                if (_selectedEntrance != null)
                {
                    EntranceMachineDoor entranceMachineDoor =
                        cb_ABMEntry_EntranceMachine.FirstOrDefault(t => t.EntranceId == _selectedEntrance.EntranceId);
                    MachineDoor mDoor = new MachineDoor();

                    if (entranceMachineDoor != null)
                    {
                        mDoor.MachineAlias = entranceMachineDoor.MachineAlias;
                        mDoor.door_name = entranceMachineDoor.door_name;
                    }
                    SelectedMachine =
                        cb_ABMEntry_MachineCombobox.FirstOrDefault(
                            t => t.MachineAlias == mDoor.MachineAlias && t.door_name == mDoor.door_name);
                }
            }
        }

        public Entrance NewEntrance
        {
            get
            {
                // Created lazily on first read; this first creation raises no change notification.
                return _newEntrance ?? (_newEntrance = new Entrance());
            }
            set
            {
                if (Equals(_newEntrance, value)) return;
                _newEntrance = value;
                OnPropertyChanged("NewEntrance");
            }
        }

        /// <summary>
        /// Gathers checked rows whose current door differs from the selected door, comparing
        /// ToString text, so rows already on that door are not written again. Each remaining row
        /// gets a fresh link that carries its drop-box and entrance flags and the selected door's
        /// alias and name.
        /// </summary>
        public void SaveRecord()
        {
            var lisEntDetail =
                cb_EntranceDoorDetail.Where(t => t.IsChecked && (t.machineDoor == null || t.machineDoor.ToString() != SelectedMachineDoor.ToString()))
                    .ToList();
            EntranceMachineDoor emd = new EntranceMachineDoor();
            List<Helper.EntranceDoorDetail> savedList = new List<Helper.EntranceDoorDetail>();
            // Entrance ids with an active attendance, read once per save; such entrances are
            // skipped so their existing link stays as it is.
            List<int> atts = Helper.getActiveAttendanceList().Select(t => t.EntranceId).Distinct().ToList();
            foreach (Helper.EntranceDoorDetail entranceDoorDetail in lisEntDetail)
            {
                if (entranceDoorDetail.entrance.EntranceId > 0)
                {
                    if (atts.Any(t => t == entranceDoorDetail.entrance.EntranceId)) continue;
                    emd = new EntranceMachineDoor();
                    emd.EntranceId = entranceDoorDetail.entrance.EntranceId;
                    emd.MachineAlias = SelectedMachineDoor.MachineAlias;
                    emd.door_name = SelectedMachineDoor.door_name;
                    emd.IsDropBox = entranceDoorDetail.IsDropBox;
                    emd.IsEntrance = entranceDoorDetail.IsEntrance;
                }
                else
                {
                    Entrance ent = entranceDoorDetail.entrance;
                    // ent starts as the row's own Entrance object; the link below takes its id
                    // from the row, not from ent. A failed insert skips the row.
                    if (!Helper.InsertEntrance(ref ent))
                    {
                        continue;
                    }

                    emd = new EntranceMachineDoor();
                    emd.EntranceId = entranceDoorDetail.entrance.EntranceId;
                    emd.MachineAlias = SelectedMachineDoor.MachineAlias;
                    emd.door_name = SelectedMachineDoor.door_name;
                    emd.IsDropBox = entranceDoorDetail.IsDropBox;
                    emd.IsEntrance = entranceDoorDetail.IsEntrance;
                }
                // Only rows whose link write succeeds go to savedList, which later decides the
                // message and which rows are redrawn.
                if (Helper.InsertOrUpdateEntranceMachine(ref emd)) savedList.Add(entranceDoorDetail);
            }
            // Only the rows whose link was written count; rows skipped for active visits or failed
            // inserts keep their door.
            if (savedList.Count > 0)
            {
                updateCollection(savedList);
                System.Windows.MessageBox.Show(Language.getString("successEntranceMachine"));
            }
            else System.Windows.MessageBox.Show(Language.getString("noChangesEntranceMachine"));
        }
        /// <summary>
        /// Shows the selected door on the rows whose link SaveRecord wrote.
        /// </summary>
        public void updateCollection(List<Helper.EntranceDoorDetail> savedList)
        {
            foreach (Helper.EntranceDoorDetail enD in savedList)
            {
                // Each row gets its own MachineDoor copy of the selected alias and door name, and
                // AccessDoor gets its text, the same shape UpdateEntranceDoorDetailList sets at
                // load.
                MachineDoor mdD = new MachineDoor();
                mdD.MachineAlias = SelectedMachineDoor.MachineAlias;
                mdD.door_name = SelectedMachineDoor.door_name;
                enD.machineDoor = mdD;
                enD.AccessDoor = mdD.ToString();
            }
        }

        #region Delete Records

        public ICommand DeleteCommand
        {
            get
            {
                // Built once on first read and cached like AddCommand.
                return deleteCommand ?? (deleteCommand = new CommandHandler(() => DeleteRecord(), _canExecute));
            }
        }

        public void DeleteRecord()
        {
            // Only the links deleted count; rows with no link or an active visit are passed over.
            var lisEntDetail = cb_EntranceDoorDetail.Where(t => t.IsChecked).ToList();
            List<int> atts = Helper.getActiveAttendanceList().Select(t => t.EntranceId).Distinct().ToList();
            EntranceMachineDoor emd = new EntranceMachineDoor();
            int deleted = 0;
            foreach (Helper.EntranceDoorDetail entranceDoorDetail in lisEntDetail)
            {
                // Rows with id 0 or less have no stored link and are skipped; for the rest the
                // link is looked up through Helper and deleted only if one exists.
                if (entranceDoorDetail.entrance.EntranceId > 0)
                {
                    if (atts.Any(t => t == entranceDoorDetail.entrance.EntranceId)) continue;
                    EntranceMachineDoor enD = Helper.getEntranceMachineDoor(entranceDoorDetail.entrance);
                    if (enD != null && Helper.DeleteEntranceMachineDoor(enD))
                    {
                        deleted++;
                        // The first row with the same entrance id is cleared of its door, door
                        // text and both flags, so the grid shows it unlinked.
                        Helper.EntranceDoorDetail changeEntDetaiDoor =
                    cb_EntranceDoorDetail.FirstOrDefault(t => t.entrance.EntranceId == entranceDoorDetail.entrance.EntranceId);
                        changeEntDetaiDoor.machineDoor = null;
                        changeEntDetaiDoor.AccessDoor = String.Empty;
                        changeEntDetaiDoor.IsDropBox = false;
                        changeEntDetaiDoor.IsEntrance = false;
                    }
                }
            }
            if (deleted > 0)
            {
                System.Windows.MessageBox.Show(Language.getString("successEntranceMachine"));
            }
            else System.Windows.MessageBox.Show(Language.getString("noChangesEntranceMachine"));
        }
        #endregion

        public ICommand ShowCommand { get; private set; }
        /// <summary>
        /// Opens a separate entrance window without waiting for it to close; the lists here are not
        /// reloaded afterward.
        /// </summary>
        void ShowMethod()
        {
            ABM_Entrance Wnd_ABM_Entrance = new ABM_Entrance();
            Wnd_ABM_Entrance.Show();
        }

        public ICommand CancelCommand
        {
            get
            {

                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }
        public System.Action CancelAction { get; set; }


        public void CloseCancel(object obj)
        {
            // The owner must assign CancelAction before this runs; the command only invokes it.
            CancelAction();
        }
        public bool IsButtonEnabled
        {
            get { return isButtonEnabled; }
            set {
                if (Equals(isButtonEnabled, value)) return;
                isButtonEnabled = value;
                OnPropertyChanged("IsButtonEnabled");
            }
        }

        private bool isSelectAll = false;
        /// <summary>
        /// Unlike the other setters it always raises a change notification. Checking all enables
        /// the button only if a door is selected; unchecking always disables it.
        /// </summary>
        public bool IsSelectAll
        {
            get { return isSelectAll; }
            set
            {
                isSelectAll = value;
                if (isSelectAll)
                {
                    SelectAll();
                    IsButtonEnabled = SelectedMachineDoor != null;
                }
                else
                {
                    DeselectAll();
                    IsButtonEnabled = false;
                }

                OnPropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// Checks every row, including entrances not yet stored, so a save after select-all also
        /// inserts those entrances.
        /// </summary>
        private void SelectAll()
        {
            foreach (Helper.EntranceDoorDetail entranceDoorDetail in cb_EntranceDoorDetail)
            {
                entranceDoorDetail.IsChecked = true;
            }
        }

        private void DeselectAll()
        {
            foreach (Helper.EntranceDoorDetail entranceDoorDetail in cb_EntranceDoorDetail)
            {
                entranceDoorDetail.IsChecked = false;
            }
        }
    }
}
