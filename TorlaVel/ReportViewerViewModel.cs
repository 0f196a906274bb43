/*
 * Binding model for editing, testing and saving the main database connection, with the same
 * fields, engine list and button rules as the settings form but no third-party mode. The
 * constructor fills the fields from the stored main connection string, then computes the button
 * states once the engine is known. Accept and TestConnection take the password from the
 * PasswordBox given as command parameter when isPasswordChanged is set, build a string through
 * Helper.setConnectionString and pass false to Helper.testConnection and
 * Helper.SaveConnectionstring, so only the main connection is touched. CancelAction is supplied by
 * the hosting view.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    class ReportViewerViewModel : BindableBase
    {
        #region Constructor
        // Constructor
        public ReportViewerViewModel()
        {
            this.ShowDBCommand = new DelegateCommand(ShowDBMethod);

            this.cb_dbsettings_dbEngine = new ObservableCollection<String>();
            Helper.getEngineList().ForEach(this.cb_dbsettings_dbEngine.Add);

            connectionString = Helper.ConnectionString;
            // Written to the field, not the property, so EnableFileButton and EnableOkButton don't
            // run here; the explicit calls after the fields are filled compute the initial state.
            this.selectedEngine = Helper.getEngine(false).ToString();

            // With no stored main connection the fields stay null, and Accept stays disabled for
            // either engine until they are filled.
            if (!string.IsNullOrEmpty(connectionString))
            {
                ServerDB = Helper.GetServer(connectionString);
                DatabaseDB = Helper.GetDatabase(connectionString);
                UserNameDB = Helper.GetUserName(connectionString);
                PasswordDB = Helper.GetPassword(connectionString);
            }
            EnableOkButton();
            EnableFileButton();
        }

        #endregion

        #region Print_DataBase_Settings
        //connection string
        public String connectionString;
        public ObservableCollection<String> cb_dbsettings_dbEngine { get; private set; }
        public ICommand ShowDBCommand { get; private set; }
        /// <summary>
        /// Opens a separate settings window on the main connection; it shares no state with this
        /// view model.
        /// </summary>
        private void ShowDBMethod()
        {
            DBSettings dbSettings = new DBSettings(false, false);
            dbSettings.Show();
        }
        /// <summary>
        /// Set from outside when the password box changes; until then the password parsed from the
        /// stored string is used.
        /// </summary>
        public bool isPasswordChanged = false;

        #endregion

        #region DBsettingsBinding
        //DBsettings binding
        private string serverDB;
        private string databaseDB;
        private string userNameDB;
        private string passwordDB;
        private string selectedEngine;
        private bool isEnabledFile;
        private bool isEnabledAccept;

        public string ServerDB
        {
            get
            {
                return serverDB;
            }
            set
            {
                if (Equals(serverDB, value)) return;

                serverDB = value;
                EnableOkButton();
                OnPropertyChanged("ServerDB");
            }
        }

        public string DatabaseDB
        {
            get
            {
                return databaseDB;
            }
            set
            {
                if (Equals(databaseDB, value)) return;

                databaseDB = value;
                EnableOkButton();
                OnPropertyChanged("DatabaseDB");
            }
        }

        public string UserNameDB
        {
            get
            {
                return userNameDB;
            }
            set
            {
                if (Equals(userNameDB, value)) return;

                userNameDB = value;
                EnableOkButton();
                OnPropertyChanged("UserNameDB");
            }
        }

        public string PasswordDB
        {
            get
            {
                return passwordDB;
            }
            set
            {
                if (Equals(passwordDB, value)) return;

                passwordDB = value;
                EnableOkButton();
                OnPropertyChanged("PasswordDB");
            }
        }

        public string SelectedEngine
        {
            get
            {
                return selectedEngine;
            }
            set
            {
                if (Equals(selectedEngine, value)) return;
                selectedEngine = value;
                EnableFileButton();
                EnableOkButton();
                OnPropertyChanged("SelectedEngine");
            }
        }

        /// <summary>
        /// The browse button is enabled only for an engine whose name contains ACCESS in any case;
        /// a null engine leaves it unchanged.
        /// </summary>
        private void EnableFileButton()
        {
            if (selectedEngine != null)
            {
                if (selectedEngine.ToUpper().Contains("ACCESS")) IsEnabledFile = true; else IsEnabledFile = false;
            }
        }

        /// <summary>
        /// Example: with SQL Server selected and a stored string supplying all four parts, Accept
        /// is enabled; clearing DatabaseDB disables it. With Access only ServerDB, the file path,
        /// counts. Any other engine leaves the flag as it was.
        /// </summary>
        public void EnableOkButton()
        {
            if (selectedEngine != null)
            {
                if (selectedEngine.ToUpper().Contains("SQLSERVER"))
                {
                    if (!string.IsNullOrEmpty(DatabaseDB) && !string.IsNullOrEmpty(ServerDB) && !string.IsNullOrEmpty(userNameDB) && !string.IsNullOrEmpty(passwordDB)) IsEnabledAccept = true; else IsEnabledAccept = false;
                }
                else if (selectedEngine.ToUpper().Contains("ACCESS"))
                {
                    if (!string.IsNullOrEmpty(ServerDB)) IsEnabledAccept = true; else IsEnabledAccept = false;
                }
            }
        }


        public bool IsEnabledFile
        {
            get
            {
                return isEnabledFile;
            }

            set
            {
                if (Equals(isEnabledFile, value)) return;

                isEnabledFile = value;

                OnPropertyChanged("IsEnabledFile");
            }
        }

        public bool IsEnabledAccept
        {
            get
            {
                return isEnabledAccept;
            }

            set
            {
                if (Equals(isEnabledAccept, value)) return;

                isEnabledAccept = value;

                OnPropertyChanged("IsEnabledAccept");
            }
        }

        bool _canExecute = true;

        private ICommand acceptCommand;
        /// <summary>
        /// Method to manage the action of the modification/creation of an object
        /// </summary>
        /// <param name="obj"></param>
        public ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null) acceptCommand = new RelayCommand(Accept);
                return acceptCommand;
            }
        }
        /// <summary>
        /// Tests before saving so a failing string is not stored; testConnection and
        /// SaveConnectionstring both report failure as message text, empty meaning success, and the
        /// view closes only after a successful save.
        /// </summary>
        public void Accept(object obj)
        {
            PasswordBox pwd = obj as PasswordBox;

            if (SelectedEngine != null)
            {
                if (pwd != null && isPasswordChanged)
                {
                    PasswordDB = pwd.Password;
                }

                string connectionString = string.Empty;
                //prepare the connection string.

                connectionString = Helper.setConnectionString(SelectedEngine, ServerDB, DatabaseDB, UserNameDB, PasswordDB);

                //testing the string
                string resString = Helper.testConnection(connectionString, SelectedEngine, false);

                if (resString == "")
                {
                    //if the connection is working then we can save the string.
                    resString = Helper.SaveConnectionstring(connectionString, SelectedEngine, false);

                    if (string.IsNullOrEmpty(resString))
                    {
                        MessageBox.Show(Language.getString("settingSavedSuccesful"));
                        CancelAction();
                    }
                    else
                    {
                        MessageBox.Show(Language.getString("settingSavedError") + resString);
                    }
                }
                else
                {
                    MessageBox.Show(Language.getString("connectionError") + resString);
                }
            }
        }

        private ICommand testConnectionCommand;
        public ICommand TestConnectionCommand
        {
            get
            {
                if (testConnectionCommand == null) testConnectionCommand = new RelayCommand(TestConnection);
                return testConnectionCommand;
            }
        }
        /// <summary>
        /// Builds and tries the connection without saving anything, showing success or the returned
        /// error text.
        /// </summary>
        public void TestConnection(object obj)
        {
            PasswordBox pwd = obj as PasswordBox;
            if (SelectedEngine != null)
            {
                if (pwd != null && isPasswordChanged)
                {
                    PasswordDB = pwd.Password;
                }

                string connectionString = string.Empty;

                //prepare the connection string.
                connectionString = Helper.setConnectionString(SelectedEngine, ServerDB, DatabaseDB, UserNameDB, PasswordDB);


                //testing the string
                string resString = Helper.testConnection(connectionString, SelectedEngine, false);

                if (string.IsNullOrEmpty(resString))
                {
                    MessageBox.Show(Language.getString("connectionSuccesful"));
                }
                else
                {
                    MessageBox.Show(Language.getString("connectionError") + resString);
                }
            }
        }
        #endregion

        #region Commands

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
        /// <summary>
        /// CancelAction must be set by the view before this command runs.
        /// </summary>
        public void CloseCancel(object obj)
        {
            CancelAction();
        }

        #endregion

    }
}
