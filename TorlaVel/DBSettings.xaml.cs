/*
 * Edits, tests and saves a database connection: either the main one or, in third-party mode, the
 * one used by the third-party integration together with its on/off switch. The DBSettings window
 * creates DBsettingsViewModel with its two flags and assigns CancelAction so the view model can
 * close it. Field setters rerun EnableOkButton, which uses the selected engine to decide which
 * fields must be filled before Accept is enabled; picking an engine also reruns EnableFileButton.
 * Accept and TestConnection take the password from the PasswordBox passed as command parameter,
 * build a string with Helper.setConnectionString and try it with Helper.testConnection, where an
 * empty result means success.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Data.SqlClient;
using Config = System.Configuration.ConfigurationManager;

namespace TorlaVel
{
    #region view model
    class DBsettingsViewModel : BindableBase
    {
        #region Constructor
        // Constructor

        public DBsettingsViewModel(bool isThirdP, bool isInitDB)
        {
            this.ShowDBCommand = new DelegateCommand(ShowDBMethod);

            this.cb_dbsettings_dbEngine = new ObservableCollection<String>();
            // Engine names come from Helper.getEngineList; the combo box shows them and
            // SelectedEngine holds one of them as text.
            Helper.getEngineList().ForEach(this.cb_dbsettings_dbEngine.Add);

            isThirdParty = isThirdP;
            // Third-party mode shows the extra settings and starts the checkbox at the stored
            // switch value; setting it here already runs EnableOkButton, while selectedEngine is
            // still null.
            if (isThirdParty)
            {
                IsThirdPartySetting = Visibility.Visible;
                IsCheckedVisibleThirdParty = Helper.GetThirdPartySW().IsDisplayed;
            }
            else IsThirdPartySetting = Visibility.Hidden;

            // The stored connection string of the chosen mode supplies the initial field values;
            // the engine is written to the field rather than the property, so no notification or
            // button update happens until the calls at the end.
            connectionString = isThirdParty ? Helper.ConnectionStringThirdParty : Helper.ConnectionString;
            this.selectedEngine = Helper.getEngine(isThirdParty).ToString();

            if (!string.IsNullOrEmpty(connectionString))
            {
                // With isInitDB the fields start empty even when a connection is stored; with no
                // stored string they stay null either way.
                if (isInitDB)
                {
                    ServerDB = string.Empty;
                    DatabaseDB = string.Empty;
                    UserNameDB = string.Empty;
                    PasswordDB = string.Empty;
                }
                else
                {
                    ServerDB = Helper.GetServer(connectionString);
                    DatabaseDB = Helper.GetDatabase(connectionString);
                    UserNameDB = Helper.GetUserName(connectionString);
                    PasswordDB = Helper.GetPassword(connectionString);
                }
            }
            // Needed because the earlier setter calls ran with selectedEngine still null and left
            // the buttons at their defaults; these two calls compute the real initial state.
            EnableOkButton();
            EnableFileButton();
        }

        #endregion

        #region Print_DataBase_Settings
        //connection string
        public String connectionString;
        public ObservableCollection<String> cb_dbsettings_dbEngine { get; private set; }
        public ICommand ShowDBCommand { get; private set; }
        private void ShowDBMethod()
        {
            // Opens a second, independent settings window for the main connection, not the
            // third-party one, with its stored values filled in.
            DBSettings dbSettings = new DBSettings(false, false);
            dbSettings.Show();
        }
        /// <summary>
        /// Set by the window once the user types in the password box; until then Accept and
        /// TestConnection keep the password parsed from the stored string instead of the box
        /// content.
        /// </summary>
        public bool isPasswordChanged = false;
        public bool isThirdParty = false;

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
        private Visibility isThirdPartySetting = Visibility.Hidden;
        private bool isCheckedVisibleThirdParty = false;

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

        public Visibility IsThirdPartySetting
        {
            get
            {
                return isThirdPartySetting;
            }

            set
            {
                if (Equals(isThirdPartySetting, value)) return;

                isThirdPartySetting = value;

                OnPropertyChanged("IsThirdPartySetting");
            }
        }

        public bool IsCheckedVisibleThirdParty
        {
            get
            {
                return isCheckedVisibleThirdParty;
            }

            set
            {
                if (Equals(isCheckedVisibleThirdParty, value)) return;

                isCheckedVisibleThirdParty = value;
                EnableOkButton();

                OnPropertyChanged("IsCheckedVisibleThirdParty");
            }
        }


        /// <summary>
        /// The browse button is enabled only for an engine whose name contains ACCESS, compared
        /// through ToUpper; a null engine leaves the button as it was.
        /// </summary>
        private void EnableFileButton()
        {
            if (selectedEngine != null)
            {
                if (selectedEngine.ToUpper().Contains("ACCESS")) IsEnabledFile = true; else IsEnabledFile = false;
            }
        }

        /// <summary>
        /// Example: an engine containing SQLSERVER with server, database and user set but an empty
        /// password gives IsEnabledAccept false; an Access engine needs only ServerDB, which holds
        /// the file path. In third-party mode with the checkbox cleared, Accept is enabled so the
        /// switch can be saved off without any connection fields. An engine matching neither name
        /// leaves IsEnabledAccept unchanged.
        /// </summary>
        public void EnableOkButton()
        {
            if ((IsCheckedVisibleThirdParty && isThirdParty) || !isThirdParty)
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
            else
            {
                IsEnabledAccept = true;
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
        /// Two paths: when the connection applies (main mode, or third-party with the checkbox set)
        /// the connection is rebuilt, tested and saved before the switch; in third-party mode with
        /// the checkbox cleared only the switch is saved, turned off, and auto-sync stopped.
        /// </summary>
        public void Accept(object obj)
        {
            if ((IsCheckedVisibleThirdParty && isThirdParty) || !isThirdParty)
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
                    string resString = Helper.testConnection(connectionString, SelectedEngine, isThirdParty);

                    // testConnection returns an empty string on success or error text that is
                    // appended to the message; only a working string is saved, and
                    // SaveConnectionstring likewise reports failure as text.
                    if (resString == "")
                    {
                        //if the connection is working then we can save the string.
                        resString = Helper.SaveConnectionstring(connectionString, SelectedEngine, isThirdParty);

                        if (string.IsNullOrEmpty(resString))
                        {
                            MessageBox.Show(Language.getString("settingSavedSuccesful"));
                            // Closes the window through the action the view assigned.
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

                // In third-party mode the switch is then stored as enabled and the worker started
                // whatever the connection step did; the first page view model is cast to
                // HomeViewModel so its flag follows the checkbox.
                if (isThirdParty) if (Helper.SetThirdPartySW("ZKAccess", IsCheckedVisibleThirdParty))
                    {
                        if (!IsCheckedVisibleThirdParty) StopAutoSync(); else StartAutoSync();

                        (ApplicationViewModel.Instance.PageViewModels[0] as TorlaVel.Home.HomeViewModel).IsEnableThirdParty = IsCheckedVisibleThirdParty;

                        MessageBox.Show(Language.getString("settingSavedSuccesful"));
                        CancelAction();
                    }
                    else MessageBox.Show(Language.getString("settingSavedError"));
            }
            else
            {
                // The try covers the switch save and the HomeViewModel update; any exception there
                // is shown as a save error instead of leaving the command.
                try
                {
                    if (!Helper.SetThirdPartySW("ZKAccess", IsCheckedVisibleThirdParty)) { MessageBox.Show(Language.getString("settingSavedError")); return; }
                    (ApplicationViewModel.Instance.PageViewModels[0] as TorlaVel.Home.HomeViewModel).IsEnableThirdParty = IsCheckedVisibleThirdParty;
                    if (!IsCheckedVisibleThirdParty) StopAutoSync(); else StartAutoSync();

                    MessageBox.Show(Language.getString("settingSavedSuccesful"));
                    CancelAction();
                }
                catch (Exception)
                {
                    MessageBox.Show(Language.getString("settingSavedError"));
                }
            }
        }


        /// <summary>
        /// Starts the shared background worker only when the application's runningWorker flag is
        /// false, showing the card status and marking third party enabled on the application view
        /// model.
        /// </summary>
        private void StartAutoSync()
        {
            if (!ApplicationViewModel.Instance.runningWorker)
            {
                ApplicationViewModel.Instance.CardStatusVisibility = Visibility.Visible;
                ApplicationViewModel.Instance.worker.RunWorkerAsync();
                ApplicationViewModel.Instance.IsEnableThirdParty = true;
            }
        }

        /// <summary>
        /// Does not call the worker itself: it clears the shared runningWorker flag, hides the card
        /// status and marks third party disabled; nothing happens when the flag is already false.
        /// </summary>
        private void StopAutoSync()
        {
            if (ApplicationViewModel.Instance.runningWorker)
            {
                ApplicationViewModel.Instance.CardStatusVisibility = Visibility.Hidden;
                ApplicationViewModel.Instance.runningWorker = false;
                ApplicationViewModel.Instance.IsEnableThirdParty = false;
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
        /// Same build and test as Accept, but the connection is not saved; in third-party mode a
        /// successful test sets the switch on when both the connection string and engine are
        /// non-empty and off otherwise.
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
                string resString = Helper.testConnection(connectionString, SelectedEngine, isThirdParty);
                if (string.IsNullOrEmpty(resString))
                {
                    if (isThirdParty) if (!string.IsNullOrEmpty(connectionString) && !string.IsNullOrEmpty(SelectedEngine)) Helper.SetThirdPartySW("ZKAccess", true); else Helper.SetThirdPartySW("ZKAccess", false);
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
        /// CancelAction must be assigned before this runs; the DBSettings constructor sets it to
        /// close the window.
        /// </summary>
        public void CloseCancel(object obj)
        {
            CancelAction();
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// Interaction logic for DBSettings.xaml: the form of the main connection or, with isThirdP,
    /// the third-party one; isInitDB starts its fields blank.
    /// </summary>
    public partial class DBSettings : Window
    {
        public DBSettings(bool isThirdP, bool isInitDB)
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.DataContext = new DBsettingsViewModel(isThirdP, isInitDB);
            // Assigns CancelAction only if the view model left it unset, so the Accept and Cancel
            // commands close this window.
            if ((this.DataContext as DBsettingsViewModel).CancelAction == null) (this.DataContext as DBsettingsViewModel).CancelAction = () => Cancel();
        }

        public void Cancel()
        {
            this.Close();
        }

        /// <summary>
        /// The password box can't be bound: the view model takes its password once one was typed.
        /// </summary>
        private void txt_DBSettings_Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (this.DataContext as DBsettingsViewModel).isPasswordChanged = true;
        }

        /// <summary>
        /// A file engine (Access) takes the database file as its server.
        /// </summary>
        private void btn_DBSettings_File_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // ShowDialog returns a nullable bool and only true means a file was picked; the full
            // path goes into ServerDB, whose setter reruns EnableOkButton so an Access engine can
            // enable Accept.
            if (dlg.ShowDialog() == true) (this.DataContext as DBsettingsViewModel).ServerDB = dlg.FileName;
        }
    }
}
