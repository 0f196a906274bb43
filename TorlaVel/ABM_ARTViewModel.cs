/*
 * Keeps an editable list of ART records for a window and turns the add, update and delete commands
 * into Helper calls, copying each successful change into the bound collection instead of reloading
 * it. SelectedART picks an existing record and loads its description into ExtDescription. NewART
 * holds the name typed for a new record, and ExtDescription is the description box that both add
 * and update read. After a successful add, update or delete, NewART and ExtDescription are reset
 * so the form starts blank. Results are reported in message boxes whose text comes from
 * Language.getString.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ABM_ARTViewModel : BindableBase
    {
        public ICommand ShowCommand { get; private set; }

        /// <summary>
        /// Filled once from Helper.getARTList in the constructor, then kept in step by AddRecord,
        /// UpdateRecord and DeleteRecord; existeART also checks for duplicates against it rather
        /// than against the database.
        /// </summary>
        public ObservableCollection<ART> cb_AMBART_ARTCombobox { get; private set; }

        /// <summary>
        /// Passed to every CommandHandler in this class and not changed anywhere in it, so whether
        /// the commands can run is fixed when they are built.
        /// </summary>
        private bool _canExecute = true;
        public ABM_ARTViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);

            cb_AMBART_ARTCombobox = new ObservableCollection<ART>();
            // ForEach adds the items one at a time, so the collection raises an add notification
            // for each of them.
            Helper.getARTList().ForEach(cb_AMBART_ARTCombobox.Add);
        }

        private void ShowMethod()
        {
            ABM_ART artWindow = new ABM_ART();
            artWindow.Show();
        }

        private ART selectedART;
        public ART SelectedART
        {
            get { return selectedART; }
            set
            {
                if (Equals(selectedART, value))
                    return;
                selectedART = value;
                // Selecting a record copies its description into the shared text field; clearing
                // the selection (null) clears the field through the null-conditional.
                ExtDescription = selectedART?.ArtDescription;
                OnPropertyChanged("SelectedART");
            }
        }

        private ART newART;
        public ART NewART
        {
            // Creates an empty ART on first read, so bindings never see null; setting it to null
            // after a save makes the next read hand out a fresh blank record.
            get { return newART ?? (newART = new ART()); }
            set
            {
                if (Equals(newART, value))
                    return;
                newART = value;
                OnPropertyChanged("NewART");
            }
        }

        private string extDescription;
        public string ExtDescription
        {
            get { return extDescription; }
            set
            {
                if (Equals(extDescription, value))
                    return;
                extDescription = value;
                OnPropertyChanged("ExtDescription");
            }
        }

        private ICommand addCommand;
        public ICommand AddCommand { get { return addCommand ?? (addCommand = new CommandHandler(() => AddRecord(), _canExecute)); } }

        public void AddRecord()
        {
            // Adding runs only when nothing is selected, so a selection means edit mode; an empty
            // or null name skips the add with no message.
            if (SelectedART == null && !string.IsNullOrEmpty(newART.ArtName))
            {
                newART.ArtDescription = ExtDescription;
                // The name is upper-cased before the duplicate check, so "abc" typed now collides
                // with a stored "ABC", because existeART compares exact strings.
                newART.ArtName = newART.ArtName.ToUpper();
                ART art = NewART;
                if (!existeART(art))
                {
                    // InsertART takes the record by ref, so the list gets whatever object Helper
                    // leaves in art after the insert.
                    if (Helper.InsertART(ref art))
                    {
                        cb_AMBART_ARTCombobox.Add(art);
                        MessageBox.Show(Language.getString("addSuccesful"));
                        NewART = null;
                        ExtDescription = null;
                    }
                    else
                        MessageBox.Show(Language.getString("insertRecordError"));
                }
                else
                    MessageBox.Show(Language.getString("existingRecord"));
            }
        }

        /// <summary>
        /// True when any listed record has exactly the same ArtName; the == comparison is ordinal
        /// and case-sensitive.
        /// </summary>
        private bool existeART(ART art)
        {
            return cb_AMBART_ARTCombobox.Where(t => t.ArtName == art.ArtName).Any();
        }

        private ICommand updateCommand;
        public ICommand UpdateCommand { get { return updateCommand ?? (updateCommand = new CommandHandler(() => UpdateRecord(), _canExecute)); } }

        public void UpdateRecord()
        {
            // Update copies the selected record's id and the edited description onto NewART and
            // sends that object to Helper; the name in NewART is not copied from the selection.
            if (SelectedART != null)
            {
                NewART.ARTId = SelectedART.ARTId;
                NewART.ArtDescription = ExtDescription;
                ART art = NewART;

                if (Helper.UpdateART(art))
                {
                    // Only the description of the list entry with the same id is changed in place,
                    // so the combo keeps the same object and its selection.
                    cb_AMBART_ARTCombobox.Where(t => t.ARTId == art.ARTId).FirstOrDefault().ArtDescription = art.ArtDescription;
                    NewART = null;
                    ExtDescription = null;
                    MessageBox.Show(Language.getString("modifiedSuccesful"));
                }
                else
                    MessageBox.Show(Language.getString("insertRecordError"));
            }
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand { get { return deleteCommand ?? (deleteCommand = new CommandHandler(() => DeleteRecord(), _canExecute)); } }

        public void DeleteRecord()
        {
            if (SelectedART != null)
            {
                ART art = SelectedART;

                if (Helper.DeleteART(art))
                {
                    // On success the selected instance is removed from the list, and the form
                    // fields are cleared.
                    cb_AMBART_ARTCombobox.Remove(art);
                    NewART = null;
                    ExtDescription = null;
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
        /// Assigned from outside this class; CloseCancel does nothing but invoke it, so it has to
        /// be set before the cancel command runs.
        /// </summary>
        public System.Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            CancelAction();
        }
    }
}
