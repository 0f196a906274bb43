/*
 * Maintains the list of document types (DocType) behind a window, with add, update and delete
 * commands that call Helper and then copy the change into the bound collection. Picking a type
 * puts its description into ExtDescription, which serves as the shared edit box for both new and
 * existing records. NewDocType carries the name of a record being added and is recreated blank on
 * demand. Each successful change resets NewDocType and ExtDescription and then shows a localized
 * message from Language.getString.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ABM_DocumentViewModel : BindableBase
    {
        public ICommand ShowCommand { get; private set; }
        /// <summary>
        /// Loaded once from Helper.getDocTypeList, then updated by hand after each successful add,
        /// update or delete; duplicate checks run against it.
        /// </summary>
        public ObservableCollection<DocType> cb_ABMDocument_DocTypeName { get; private set; }

        /// <summary>
        /// Shared by every CommandHandler here and set only once, so the commands' enabled state
        /// does not change after construction.
        /// </summary>
        private bool _canExecute = true;
        public ABM_DocumentViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            cb_ABMDocument_DocTypeName = new ObservableCollection<DocType>();
            Helper.getDocTypeList().ForEach(cb_ABMDocument_DocTypeName.Add);
        }

        private void ShowMethod()
        {
            ABM_Document documento = new ABM_Document();
            documento.Show();
        }

        private DocType selectedDocType;
        public DocType SelectedDocType
        {
            get { return selectedDocType; }
            set
            {
                if (Equals(selectedDocType, value))
                    return;
                selectedDocType = value;
                // Loads the chosen type's description into the edit field; a null selection clears
                // the field.
                ExtDescription = selectedDocType?.DocDescription;
                OnPropertyChanged("SelectedDocType");
            }
        }

        private DocType newDocType;
        public DocType NewDocType
        {
            // Creates an empty DocType on first read, so setting it to null after a save gives the
            // form a fresh record on the next read.
            get { return newDocType ?? (newDocType = new DocType()); }
            set
            {
                if (Equals(newDocType, value))
                    return;
                newDocType = value;
                OnPropertyChanged("NewDocType");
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
            // Unlike the ART screen, there is no empty-name test here and the name keeps its case,
            // so the duplicate test compares DocName exactly as typed.
            if (SelectedDocType == null)
            {
                // The description from the shared field is copied onto the new record before the
                // duplicate check and the insert.
                newDocType.DocDescription = ExtDescription;
                DocType docType = NewDocType;
                if (!existeDocType(docType))
                {
                    // Passed by ref, so the object added to the list is the one Helper returns
                    // through docType after inserting.
                    if (Helper.InsertDocType(ref docType))
                    {
                        cb_ABMDocument_DocTypeName.Add(docType);
                        NewDocType = null;
                        ExtDescription = null;
                        MessageBox.Show(Language.getString("addSuccesful"));
                    }
                    else
                        MessageBox.Show(Language.getString("insertRecordError"));
                }
                else
                    MessageBox.Show(Language.getString("existingRecord"));

            }
        }

        /// <summary>
        /// True when any listed type has exactly the same DocName; names that differ only in case,
        /// such as "Id" and "ID", are treated as different.
        /// </summary>
        private bool existeDocType(DocType docType)
        {
            return cb_ABMDocument_DocTypeName.Where(t => t.DocName == docType.DocName).Any();
        }

        private ICommand updateCommand;
        public ICommand UpdateCommand { get { return updateCommand ?? (updateCommand = new CommandHandler(() => UpdateRecord(), _canExecute)); } }

        public void UpdateRecord()
        {
            if (SelectedDocType != null)
            {
                // The edit reuses NewDocType, taking the selected id and the edited description;
                // the selected object itself is not handed to Helper.
                NewDocType.DocTypeId = SelectedDocType.DocTypeId;
                NewDocType.DocDescription = ExtDescription;
                DocType docType = NewDocType;

                if (Helper.UpdateDocType(docType))
                {
                    // Only the description of the listed type with the same id is changed, so the
                    // combo keeps its object and selection.
                    cb_ABMDocument_DocTypeName.Where(t => t.DocTypeId == docType.DocTypeId).FirstOrDefault().DocDescription = docType.DocDescription;
                    NewDocType = null;
                    ExtDescription = null;
                    MessageBox.Show(Language.getString("modifiedSuccesful"));
                }
                else
                    MessageBox.Show(Language.getString("modifiedError"));
            }
        }

        private ICommand deleteCommand;
        public ICommand DeleteCommand { get { return deleteCommand ?? (deleteCommand = new CommandHandler(() => DeleteRecord(), _canExecute)); } }

        public void DeleteRecord()
        {
            if (SelectedDocType != null)
            {
                DocType docType = SelectedDocType;

                if (Helper.DeleteDocType(docType))
                {
                    // After a successful delete the selected instance leaves the list and the edit
                    // fields are cleared.
                    cb_ABMDocument_DocTypeName.Remove(docType);
                    NewDocType = null;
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
        /// Assigned by whoever creates this view model; CloseCancel only invokes it, so it has to
        /// be set before cancel is used.
        /// </summary>
        public System.Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            CancelAction();
        }
    }
}
