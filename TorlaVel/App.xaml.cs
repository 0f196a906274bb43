/*
 * Runs the application start-up sequence. A named mutex makes a second instance exit at once. If
 * the license check fails, the license checker program beside the executable is launched instead.
 * If it passes, the language dictionary is loaded, the Lite edition first shows the database
 * settings dialog, and after a database version check the code loops between the login dialog and
 * the main window for as long as the user asks to change user. Logging is configured in OnStartup,
 * and the application shuts down once the sequence ends.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using log4net.Config;
using log4net;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the mutex stays referenced, and owned by this process, for the life
        /// of the App.
        /// </summary>
        private System.Threading.Mutex mutex;

        void Application_Startup(object sender, StartupEventArgs e)
        {
            // initiallyOwned is true, so createdNew comes back false only when another process
            // already holds a mutex of this name.
            mutex = new System.Threading.Mutex(true, "TorlaVel-Argentina", out bool createdNew);
            if (!createdNew)
            {
                // A second instance ends the process at once with exit code 0, before any window
                // is shown.
                Environment.Exit(0);
            }

            // The license check and the checker executable both use the folder of the running
            // assembly; fullFileName is needed only when the check fails.
            string nameProgramChecker = "TorlaVelLicenseChecker.exe";
            string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string fullFileName = Path.Combine(exePath, nameProgramChecker);

            try
            {
                if (Helper.checkLicense(exePath, exePath))
                {
                    TorlaVel.Language.SetLanguageDictionary();

                    if (Helper.getConfigLicenseType() == Helper.TorlaVelLicenseType.Lite)
                        new DBSettings(false, true).ShowDialog();

                    // A negative application version is treated as a mismatch between the database
                    // and application versions, and start-up ends with an error message.
                    if (!(Helper.getApplicationVersion() < 0))
                    {
                        ApplicationView applicationView = new ApplicationView();
                        Login login = new Login();

                        // result starts true and stays true after an invalid login, so the login
                        // dialog appears again; the loop ends when the login reports exit or the
                        // main window closes without a request to change user.
                        bool result = true;
                        while (result)
                        {
                            if (applicationView == null) applicationView = new ApplicationView();
                            if (login == null) login = new Login();

                            // Clears both credentials so the previous user's entries are not shown
                            // on the next pass.
                            login.txt_Login_Password.Password = string.Empty;
                            login.txt_Login_User.Text = string.Empty;
                            login.ShowDialog();

                            if (!(login.DataContext as LoginViewModel).isExit)
                            {
                                // The main window opens only for a user with a positive ZKUserId
                                // and a selected entrance; otherwise the login view model is reset
                                // and the login shows again.
                                if ((login.DataContext as LoginViewModel).zkUser != null &&
                                    (login.DataContext as LoginViewModel).SelectedEntrance != null &&
                                    (login.DataContext as LoginViewModel).zkUser.ZKUserId > 0)
                                {
                                    // When running from a network drive the main window is
                                    // skipped, and the loop returns to the login.
                                    if (!IsRunningFromNetworkDrive())
                                    {
                                        //create viewModel
                                        ApplicationViewModel appVm = new ApplicationViewModel((login.DataContext as LoginViewModel).zkUser, (login.DataContext as LoginViewModel).SelectedEntrance);

                                        //update datacontext of view
                                        applicationView.DataContext = appVm;
                                        //carcaterísticas según los permisos del usuario
                                        applicationView.loadViewModel();
                                        // The dialogs take the main window as owner; in the Lite
                                        // edition the settings window came first.
                                        MainWindow = applicationView;
                                        // ShowDialog blocks until the main window closes; its
                                        // isChangeUser flag then decides whether to loop back to
                                        // the login, and it is copied into the login view model.
                                        applicationView.ShowDialog();
                                        result = appVm.isChangeUser;
                                        (login.DataContext as LoginViewModel).isChangeUser = result;
                                    }
                                }

                                (login.DataContext as LoginViewModel).zkUser = null;
                                (login.DataContext as LoginViewModel).SelectedEntrance = null;
                                (login.DataContext as LoginViewModel).refreshEntrances();
                            }
                            else
                                result = false;
                        }

                        login.Close();
                        applicationView.Close();
                    }
                    else
                    {
                        MessageBox.Show("DB Error");
                        log.Error("Database error. Incoherence found between DB Version & App version");
                    }
                }
                else
                {
                    executeZKLicenseChecker(fullFileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception during start-up is shown to the user, logged as fatal, and then
                // falls through to shutdown.
                MessageBox.Show(ex.Message);
                log.Fatal("Error: ", ex);
            }
            // Reached on every path except the second-instance exit, so the process ends when
            // start-up finishes.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Returns true for a base directory that does not start with a drive letter, such as a UNC
        /// path like \\server\share\, or for a lettered drive whose type is Network. For C:\App\ on
        /// a local disk it returns false.
        /// </summary>
        private bool IsRunningFromNetworkDrive()
        {
            var currentAssemblyPath = AppDomain.CurrentDomain.BaseDirectory;
            var driveLetter = currentAssemblyPath.First();
            if (!char.IsLetter(driveLetter))
                return true;
            var driveInfo = new DriveInfo(driveLetter.ToString());
            if (driveInfo.DriveType == DriveType.Network)
                return true;
            return false;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void OnStartup(StartupEventArgs e)
        {
            // Loads the log4net configuration before base.OnStartup raises the Startup event, so
            // startup handlers can log.
            XmlConfigurator.Configure();
            base.OnStartup(e);
        }

        /// <summary>
        /// Ejecuta archivo de licencias
        /// </summary>
        public static int executeZKLicenseChecker(string fullFileName)
        {
            // Starts the checker, blocks the calling thread until it exits, and reads ExitCode
            // before Close releases the process resources.
            Process compiler = new Process();
            compiler.StartInfo.FileName = fullFileName;

            compiler.Start();

            // then actually wait.
            compiler.WaitForExit();

            int exitCode = compiler.ExitCode;
            compiler.Close();
            return exitCode;
        }
    }
}
