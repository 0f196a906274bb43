/*
 * Backs the home menu. Its commands switch ApplicationViewModel.Instance.CurrentPageViewModel to a
 * fixed slot of PageViewModels, from 1 to 6. Slots 1 and 2 are cast to NewVisitorViewModel and
 * CloseVisitViewModel and reinitialized before they are shown. Access comes from
 * Helper.userWithAccess for the user in zkUserModel, and from the Helper.settings, Helper.reports
 * and Helper.thirdPartyIntegration flags. Two command styles sit side by side: ICommand properties
 * that build a new DelegateCommand on each read and may return null, and cached RelayCommands
 * whose can-execute predicates check the flags again on each query.
 */
using System.Windows.Input;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using TorlaVelDAL.Entities;
using log4net;
using TorlaVel.CloseVisit;
using TorlaVel.NewVisitor;
using System.Runtime.CompilerServices;

namespace TorlaVel.Home { 
    public class HomeViewModel : ObservableObject, IPageViewModel {

        /// <summary>
        /// The constructor sets this before anything else. Every privilege getter reads
        /// zkUserModel.zkUser.
        /// </summary>
        public ZKUserModel zkUserModel;

        private RelayCommand gotoABM_CardViewRelay;
        private RelayCommand gotoConfigurationViewRelay;
        private RelayCommand gotoReportsViewRelay;


        /// <summary>
        /// Backing fields written by the privilege setters. The getters below do not read them;
        /// they ask Helper on each read instead.
        /// </summary>
        private bool hostEnabled;
        private bool reportEnabled;
        private bool configurationEnabled;
        private bool entranceEnabled;
        private bool isEnableThirdParty;
        private bool thirdPartySyncEnabled;

        public void refreshCardStatus() { }

        /// <summary>
        /// zkUserModel is stored first. SetThirdPartySWEnable then sets only the stored third-party
        /// flag, which IsEnableThirdParty later combines with the user's privilege.
        /// </summary>
        public HomeViewModel(ZKUserModel userModel) {
            zkUserModel = userModel;
            SetThirdPartySWEnable();
        }

        public string Name {
            get {
                return "Home";
            }
        }

        /// <summary>
        /// Slot 1 must hold a NewVisitorViewModel. It is reinitialized with this user before the
        /// switch, so the page starts from fresh data.
        /// </summary>
        public ICommand gotoNewVisitorView {
            get {
                return new DelegateCommand(() => {
                    //Se inicializa el viewModel que va ser llamado
                    (ApplicationViewModel.Instance.PageViewModels[1] as NewVisitorViewModel).InitViewModel(zkUserModel);
                    //Por ultimo, se cambia la vista del mainWindow
                    ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[1];
                });
            }
        }

        /// <summary>
        /// Slot 2 is reinitialized through CloseVisitViewModel.InitViewModel before it is shown.
        /// This reloads its lists and resets its close time to the current time.
        /// </summary>
        public ICommand gotoCloseVisitView {
            get {
                return new DelegateCommand(() => {
                    //Se inicializa el viewModel que va ser llamado
                    (ApplicationViewModel.Instance.PageViewModels[2] as CloseVisitViewModel).InitViewModel();
                    //Por ultimo, se cambia la vista del mainWindow
                    ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[2];
                });
            }
        }

        public ICommand gotoABM_HostView {
            get {
                // The Host privilege is checked when the binding reads the property. Without the
                // privilege the property is null, and the bound control gets no command.
                if(HostEnabled) {
                    return new DelegateCommand(() => {
                        //Por ultimo, se cambia la vista del mainWindow
                        ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[3];
                    });
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike the relay version below, this command makes no check of its own.
        /// </summary>
        public ICommand gotoABM_CardView {
            get {
                return new DelegateCommand(() => {
                    //Por ultimo, se cambia la vista del mainWindow
                    ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[4];
                });
            }
        }

        /// <summary>
        /// We define the Command of the view that we want to load
        /// </summary>
        public RelayCommand GotoABM_CardViewRelay {
            get {
                if(gotoABM_CardViewRelay == null) {
                    // Created once. The predicate reads
                    // ApplicationViewModel.Instance.IsEnableThirdParty, not this class's property,
                    // each time the can-execute state is queried.
                    gotoABM_CardViewRelay = new RelayCommand(param => GotoABM_CardRelay(param),
                                        param => ApplicationViewModel.Instance.IsEnableThirdParty);
                }

                return gotoABM_CardViewRelay;
            }
        }

        public void GotoABM_CardRelay(object obj) {
            ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[4];
        }

        public ICommand gotoConfigurationView {
            get {
                // This command checks the Configuration privilege, while the relay below and
                // ConfigurationVisibility go by Helper.settings only.
                if(ConfigurationEnabled) {
                    return new DelegateCommand(() => {
                        ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[5];
                    });
                }
                return null;
            }
        }

        public Visibility ConfigurationVisibility {
            get {
                // Collapsed rather than Hidden, so the control takes no layout space when the flag
                // is false; ReportVisibility works the same way.
                return Helper.settings ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// We define the Command of the view that we want to load
        /// </summary>
        public RelayCommand GotoConfigurationViewRelay {
            get {
                if (gotoConfigurationViewRelay == null) {
                    gotoConfigurationViewRelay = new RelayCommand(param => GotoConfigurationRelay(param),
                                        param => Helper.settings);
                }

                return gotoConfigurationViewRelay;
            }
        }

        public void GotoConfigurationRelay(object obj) {
            ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[5];
        }

        public ICommand gotoReportsView {
            get {
                if(ReportEnabled) {
                    return new DelegateCommand(() => {
                        ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[6];
                    });
                }
                return null;
            }
        }

        public Visibility ReportVisibility {
            get {
                return Helper.reports ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// We define the Command of the view that we want to load
        /// </summary>
        public RelayCommand GotoReportsViewRelay {
            get {
                if (gotoReportsViewRelay == null) {
                    gotoReportsViewRelay = new RelayCommand(param => GotoReportsRelay(param),
                                        param => Helper.reports);
                }

                return gotoReportsViewRelay;
            }
        }

        public void GotoReportsRelay(object obj) {
            ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[6];
        }

        public bool HostEnabled {
            // Evaluated on every read through Helper.userWithAccess, so the result follows the
            // current privilege data rather than the stored field.
            get { return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Host); }
            set {
                if (Equals(hostEnabled, value)) return;
                hostEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool ReportEnabled {
            get { return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Report); }
            set {
                if (Equals(reportEnabled, value)) return;
                reportEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool ConfigurationEnabled {
            get { return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Configuration); }
            set {
                if (Equals(configurationEnabled, value)) return;
                configurationEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool EntranceEnabled {
            get { return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Entrance); }
            set {
                if (Equals(entranceEnabled, value)) return;
                entranceEnabled = value;
                OnPropertyChanged();
            }
        }

        private void SetThirdPartySWEnable() {
            SystemParameter systemParameter = Helper.GetThirdPartySW();
            // The flag is true only when the parameter exists and IsDisplayed is set; a missing
            // parameter counts as off.
            if (systemParameter != null && systemParameter.IsDisplayed) {
                IsEnableThirdParty = true;
                return;
            }

            IsEnableThirdParty = false;
        }

        public bool IsEnableThirdParty {
            // All three conditions must hold. For example, with a displayed parameter and
            // Helper.thirdPartyIntegration true, the result is still false when the user lacks the
            // ThirdPartySync privilege.
            get { return isEnableThirdParty && ThirdPartySyncEnabled && Helper.thirdPartyIntegration; }
            set {
                if (Equals(isEnableThirdParty, value))
                    return;
                isEnableThirdParty = value;
                OnPropertyChanged();
            }
        }
        public bool ThirdPartySyncEnabled {
            get { return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.ThirdPartySync); }
            set {
                if (Equals(thirdPartySyncEnabled, value)) return;
                thirdPartySyncEnabled = value;
                OnPropertyChanged();
            }
        }
    }

}
