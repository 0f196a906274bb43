/*
 * Backs a file-selection dialog. BrowseFile fills FullFileName from an OpenFileDialog, and Accept
 * checks that the path exists before showing a note and calling CancelAction. Cancel clears the
 * path first, then calls the same action. The public document field is created here, but none of
 * these methods use it.
 */
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class AddDocumentViewModel : BindableBase
    {
        /// <summary>
        /// Public field created with the view model; nothing in this class reads or fills it.
        /// </summary>
        public Document document = new Document();

        public AddDocumentViewModel()
        {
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
        public System.Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            // Clearing the path first means FullFileName is empty after a cancel, while after
            // Accept it still holds the chosen path.
            FullFileName = string.Empty;
            CancelAction();
        }

        private string fullFileName;
        public string FullFileName
        {
            get { return fullFileName; }
            set
            {
                if (Equals(fullFileName, value))
                    return;
                fullFileName = value;
                OnPropertyChanged("FullFileName");
            }       
        }

        private RelayCommand acceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null)
                    acceptCommand = new RelayCommand(Accept);
                return acceptCommand;
            }
        }
        public void Accept(object obj)
        {
            // File.Exists is false for a null or empty path, so accepting with nothing chosen
            // shows the selectValidFileABMDocument message and keeps the dialog open.
            if (File.Exists(FullFileName))
            {
                MessageBox.Show(Language.getString("noteABMDocument"));
                CancelAction();
            }
            else
                MessageBox.Show(Language.getString("selectValidFileABMDocument"));
        }

        private RelayCommand browseFileCommand;
        public ICommand BrowseFileCommand
        {
            get
            {
                if (browseFileCommand == null)
                    browseFileCommand = new RelayCommand(BrowseFile);
                return browseFileCommand;
            }
        }
        public void BrowseFile(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // ShowDialog returns bool?, so comparing it with true treats both false and null as a
            // cancel and leaves FullFileName unchanged.
            if (openFileDialog.ShowDialog() == true)
                FullFileName = openFileDialog.FileName;
        }
    }
}
