/*
 * Binding model for general tool settings: company name, background image and printer address,
 * each with a show flag, stored as system parameters through Helper. The constructor reads the
 * parameters, using a default SystemParameter wherever one is missing, and takes the current
 * entrance from the application view model. The background image's show flag takes effect at once,
 * loading the stored image into the application view model's SourceImage or clearing it.
 * CloseAccept saves everything through InsertOrUpdateRecords, reports one combined result and
 * closes through CancelAction.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Configuration = log4net.Config;
using Reflection = System.Reflection;
using Config = System.Configuration.ConfigurationManager;
using log4net;
using TorlaVelDAL.Entities;
using System.Windows.Controls;
using System.IO;
using System.Windows;

namespace TorlaVel
{
    class ToolsViewModel : BindableBase
    {
        #region Logging

        /// <summary>
        /// One logger for the class, named after its type, used for image load errors.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ToolsViewModel()
        {
            var image = Helper.GetImageName();
            var compname = Helper.GetCompanyName();
            var printerip = Helper.GetPrinterIP();
            var printerport = Helper.GetPrinterPort();

            // A missing parameter is replaced by a new SystemParameter so its default value and
            // flag are read instead of dereferencing null.
            CompanyName = (compname ?? new SystemParameter()).ParameterValue;
            IsCheckedCompanyName = (compname ?? new SystemParameter()).IsDisplayed;

            BackgroundImageFullName = (image ?? new SystemParameter()).ParameterValue;
            // Set through the property, so a stored flag of true loads the stored background image
            // as soon as this view model is built.
            IsCheckedBackgroundImage = (image ?? new SystemParameter()).IsDisplayed;

            PrinterIP = (printerip ?? new SystemParameter()).ParameterValue;
            PrinterPort = (printerport ?? new SystemParameter()).ParameterValue;
            // The printer has one show flag, read from the IP parameter and written with both the
            // IP and the port on save.
            IsCheckedPrinter = (printerip ?? new SystemParameter()).IsDisplayed;


            SelectedEntrance = ApplicationViewModel.Instance.entrance;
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
        public void CloseCancel(object obj)
        {
            CancelAction();
        }

        #endregion




        #region AddModifyCommand

        private bool isCheckedCompanyName = false;
        private string backgroundImageFullName;
        private string printerIP;
        private string printerPort;
        private string cameraIP;
        private string cameraPort;
        private string cameraUser;
        private string cameraPassword;
        private bool isCheckedBackgroundImage = false;
        private bool isCheckedPrinter = false;
        private bool isCheckedCamera = false;
        RelayCommand acceptCommand;
        /// <summary>
        /// Each save runs even if an earlier one failed; the result is false if any failed, so some
        /// settings can be stored while others are not.
        /// </summary>
        private bool InsertOrUpdateRecords()
        {
            bool resBool = true;

            int printerPortInt = 0;

            if (!Helper.SetCompanyName(CompanyName, IsCheckedCompanyName)) resBool = false;
            if (!Helper.SetPrinterIP(PrinterIP, IsCheckedPrinter)) resBool = false;
            // A null port is skipped. Otherwise it must parse as an int: text 9100 is saved as
            // 9100, while an empty string fails the parse and marks the whole save failed without
            // storing the port.
            if (PrinterPort != null) if (int.TryParse(PrinterPort, out printerPortInt)) { if (!Helper.SetPrinterPort(printerPortInt, IsCheckedPrinter)) resBool = false; } else resBool = false;
            if (!saveBackgroundImage()) resBool = false;

            return resBool;
        }

        /// <summary>
        /// Reads the stored copy at Helper.BackImageStored, not the user's chosen file; a missing
        /// file does nothing, and any read or decode error is shown and logged, not rethrown.
        /// </summary>
        private void loadBackgroundImage()
        {
            try
            {
                if (System.IO.File.Exists(Helper.BackImageStored)) ApplicationViewModel.Instance.SourceImage = Helper.LoadImage(System.IO.File.ReadAllBytes(Helper.BackImageStored));
            }
            catch (Exception ex)
            {
                MessageBox.Show(Language.getString("imageLoadError"));
                log.Error(Language.getString("imageLoadErrorLog"), ex);
            }
        }

        private void unloadBackgroundImage()
        {
            ApplicationViewModel.Instance.SourceImage = null;
        }

        /// <summary>
        /// Two cases. If the name differs from both the default image's file name and the stored
        /// parameter value, it is taken as the path of a new file: only its file name is stored,
        /// the file is copied over the stored image, and the display follows the flag. If the name
        /// is unchanged but the flag differs from the stored one, only the flag is saved. Otherwise
        /// nothing is written.
        /// </summary>
        private bool saveBackgroundImage()
        {
            bool resBool = true;

            if (!Equals(BackgroundImageFullName, Path.GetFileName(Helper.DefaultImageName)) && !Equals(BackgroundImageFullName, (Helper.GetImageName() ?? new SystemParameter()).ParameterValue))
            {
                // A path that doesn't exist only shows a message; resBool stays true, so the save
                // is not counted as failed.
                if (File.Exists(BackgroundImageFullName))
                {
                    if (Helper.SetImageName(System.IO.Path.GetFileName(BackgroundImageFullName), IsCheckedBackgroundImage))
                    {
                        // Copied after the parameter is saved; overwrite is true, so the previous
                        // stored image is replaced.
                        File.Copy(BackgroundImageFullName, Helper.BackImageStored, true);
                        if (IsCheckedBackgroundImage) loadBackgroundImage(); else unloadBackgroundImage();
                    }
                    else resBool = false;
                }
                else
                {
                    MessageBox.Show(Language.getString("notValidImage"));
                }
            }
            else if (IsCheckedBackgroundImage != (Helper.GetImageName() ?? new SystemParameter()).IsDisplayed)
            {
                if (Helper.SetImageName(System.IO.Path.GetFileName(BackgroundImageFullName), IsCheckedBackgroundImage))
                {
                    if (IsCheckedBackgroundImage) loadBackgroundImage(); else unloadBackgroundImage();
                }
                else resBool = false;
            }

            return resBool;
        }
        /// <summary>
        /// Method to manage the action of the modification/creation of an object
        /// </summary>
        /// <param name="obj"></param>
        public ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null) acceptCommand = new RelayCommand(CloseAccept);
                return acceptCommand;
            }
        }
        /// <summary>
        /// The window closes through CancelAction whether the save succeeded or not.
        /// </summary>
        public void CloseAccept(object obj)
        {
            if (!InsertOrUpdateRecords()) MessageBox.Show(Language.getString("multiModifiedError"));
            else
            {
                MessageBox.Show(Language.getString("multiModifiedSuccess"));
            }
            CancelAction();
        }

        #endregion


        #region Attributes

        private Entrance selectedEntrance;
        /// <summary>
        /// Taken from the application view model in the constructor; this view model never saves
        /// it.
        /// </summary>
        public Entrance SelectedEntrance
        {
            get
            {
                return selectedEntrance;
            }
            set
            {
                if (Equals(selectedEntrance, value)) return; selectedEntrance = value;

                OnPropertyChanged("SelectedEntrance");
            }
        }


        public string CompanyName
        {
            get
            {
                return companyName;
            }
            set
            {
                if (Equals(companyName, value)) return; companyName = value;

                OnPropertyChanged("CompanyName");
            }
        }

        public bool IsCheckedCompanyName
        {
            get
            {
                return isCheckedCompanyName;
            }

            set
            {
                if (Equals(isCheckedCompanyName, value)) return; isCheckedCompanyName = value;

                OnPropertyChanged("IsCheckedCompanyName");
            }
        }

        private string companyName;

        /// <summary>
        /// Holds the stored file name at start and a full path once the user picks a new file;
        /// saveBackgroundImage tells the two apart by comparing against the stored value.
        /// </summary>
        public string BackgroundImageFullName
        {
            get
            {
                return backgroundImageFullName;
            }

            set
            {
                if (Equals(backgroundImageFullName, value)) return; backgroundImageFullName = value;

                OnPropertyChanged("BackgroundImageFullName");
            }
        }

        public bool IsCheckedBackgroundImage
        {
            get
            {
                return isCheckedBackgroundImage;
            }

            set
            {
                if (Equals(isCheckedBackgroundImage, value)) return; isCheckedBackgroundImage = value;

                OnPropertyChanged("IsCheckedBackgroundImage");
                // Toggling the checkbox previews at once by loading or clearing the application
                // image before anything is saved; Accept later stores the flag.
                if (isCheckedBackgroundImage) loadBackgroundImage(); else unloadBackgroundImage();
            }
        }

        public string PrinterIP
        {
            get
            {
                return printerIP;
            }
            set
            {
                if (Equals(printerIP, value)) return;
                printerIP = value;
                OnPropertyChanged("PrinterIP");
            }
        }

        public string PrinterPort
        {
            get
            {
                return printerPort;
            }
            set
            {
                if (Equals(printerPort, value)) return;
                printerPort = value;
                OnPropertyChanged("PrinterPort");
            }
        }

        public bool IsCheckedPrinter
        {
            get
            {
                return isCheckedPrinter;
            }

            set
            {
                if (Equals(isCheckedPrinter, value)) return; isCheckedPrinter = value;

                OnPropertyChanged("IsCheckedPrinter");
            }
        }

        public string CameraIP
        {
            get
            {
                return cameraIP;
            }
            set
            {
                if (Equals(cameraIP, value)) return;
                cameraIP = value;
                OnPropertyChanged("CameraIP");
            }
        }

        public string CameraPort
        {
            get
            {
                return cameraPort;
            }
            set
            {
                if (Equals(cameraPort, value)) return;
                cameraPort = value;
                OnPropertyChanged("CameraPort");
            }
        }

        public string CameraUser
        {
            get
            {
                return cameraUser;
            }
            set
            {
                if (Equals(cameraUser, value)) return;
                cameraUser = value;
                OnPropertyChanged("CameraUser");
            }
        }

        public string CameraPassword
        {
            get
            {
                return cameraPassword;
            }
            set
            {
                if (Equals(cameraPassword, value)) return;
                cameraPassword = value;
                OnPropertyChanged("CameraPassword");
            }
        }

        public bool IsCheckedCamera
        {
            get
            {
                return isCheckedCamera;
            }

            set
            {
                if (Equals(isCheckedCamera, value)) return; isCheckedCamera = value;

                OnPropertyChanged("IsCheckedCamera");
            }
        }
        #endregion
    }
}
