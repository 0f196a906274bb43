using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using log4net;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// View model of the main window (ApplicationView) for one login: the signed-in user and
    /// entrance, the pages in the order the pages index them (0 Home, 1 NewVisitor, 2 CloseVisit,
    /// 3 ABM_Host, 4 ABM_Card, 5 Configuration, 6 Reports), the page shown, and the third-party
    /// worker that closes visits from the access system's reads while the switch is on.
    /// </summary>
    public class ApplicationViewModel : ObservableObject
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Seconds between two passes of the third-party worker.
        private const int SyncInterval = 30;

        /// <summary>
        /// The view model of the last login; the pages and windows reach the main window through it.
        /// </summary>
        public static ApplicationViewModel Instance { get; private set; }

        private ICommand changePageCommand;
        private IPageViewModel currentPageViewModel;
        private List<IPageViewModel> pageViewModels;
        private ImageSource sourceImage;
        private Visibility cardStatusVisibility = Visibility.Hidden;
        private bool isEnableThirdParty;
        private string bgwMessage;

        public ZKUser user { get; private set; }
        public Entrance entrance { get; private set; }
        public Role role { get; private set; }
        public string CompanyName { get; private set; }

        /// <summary>
        /// Set when the user asks to change user; the start then shows the login again.
        /// </summary>
        public bool isChangeUser = false;
        /// <summary>
        /// True while the worker runs; clearing it stops the worker after its current pass.
        /// </summary>
        public bool runningWorker = false;
        public BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true };

        // Set by the main window (ApplicationView.loadViewModel).
        public Action CloseAction { get; set; }
        public Action CardStatus { get; set; }
        public Action PreRegistration { get; set; }
        public Action VisitList { get; set; }

        public ApplicationViewModel(ZKUser zkUser, Entrance zkEntrance)
        {
            // The worker of the previous login stops; this login starts its own.
            if (Instance != null) Instance.runningWorker = false;

            user = zkUser;
            entrance = zkEntrance;
            // Set before the pages are built, so a page that reads the entrance from here gets this
            // login's.
            Instance = this;

            ZKUserModel zkUserModel = new ZKUserModel(zkUser, zkEntrance);
            zkUserModel.getUserRole();
            role = zkUserModel.role;

            PageViewModels.Add(new Home.HomeViewModel(zkUserModel));
            PageViewModels.Add(new NewVisitor.NewVisitorViewModel(zkUserModel));
            PageViewModels.Add(new CloseVisit.CloseVisitViewModel());
            PageViewModels.Add(new ABM_Host.ABM_HostViewModel());
            PageViewModels.Add(new ABM_Card.ABM_CardViewModel());
            PageViewModels.Add(new Configuration.ConfigurationViewModel(zkUserModel));
            PageViewModels.Add(new Reports.ReportsViewModel());
            CurrentPageViewModel = PageViewModels[0];

            SystemParameter companyName = Helper.GetCompanyName();
            if (companyName != null && companyName.IsDisplayed) CompanyName = companyName.ParameterValue;
            try
            {
                SystemParameter image = Helper.GetImageName();
                if (image != null && image.IsDisplayed && File.Exists(Helper.BackImageStored)) SourceImage = Helper.LoadImage(File.ReadAllBytes(Helper.BackImageStored));
            }
            catch (Exception ex)
            {
                log.Error("Background image load error: ", ex);
            }

            worker.DoWork += Worker_DoWork;
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.RunWorkerCompleted += (s, e) => runningWorker = false;

            // The third party is on for this user as the home page reckons it (switch, privilege,
            // integration).
            IsEnableThirdParty = (PageViewModels[0] as Home.HomeViewModel).IsEnableThirdParty;
            if (IsEnableThirdParty)
            {
                CardStatusVisibility = Visibility.Visible;
                worker.RunWorkerAsync();
            }
        }

        #region Pages

        public List<IPageViewModel> PageViewModels
        {
            get
            {
                if (pageViewModels == null) pageViewModels = new List<IPageViewModel>();
                return pageViewModels;
            }
        }

        public IPageViewModel CurrentPageViewModel
        {
            get { return currentPageViewModel; }
            set
            {
                if (currentPageViewModel == value) return;
                currentPageViewModel = value;
                OnPropertyChanged("CurrentPageViewModel");
            }
        }

        public ICommand ChangePageCommand
        {
            get
            {
                if (changePageCommand == null)
                    changePageCommand = new RelayCommand(p => ChangeViewModel((IPageViewModel)p), p => p is IPageViewModel);
                return changePageCommand;
            }
        }

        private void ChangeViewModel(IPageViewModel viewModel)
        {
            if (!PageViewModels.Contains(viewModel)) PageViewModels.Add(viewModel);
            CurrentPageViewModel = PageViewModels.FirstOrDefault(vm => vm == viewModel);
        }

        #endregion

        #region Main window

        public ImageSource SourceImage
        {
            get { return sourceImage; }
            set
            {
                if (Equals(sourceImage, value)) return;
                sourceImage = value;
                OnPropertyChanged();
            }
        }

        public Visibility CardStatusVisibility
        {
            get { return cardStatusVisibility; }
            set
            {
                if (Equals(cardStatusVisibility, value)) return;
                cardStatusVisibility = value;
                OnPropertyChanged();
            }
        }

        public bool IsEnableThirdParty
        {
            get { return isEnableThirdParty; }
            set
            {
                if (Equals(isEnableThirdParty, value)) return;
                isEnableThirdParty = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When the worker last closed the visits its reads ended.
        /// </summary>
        public string BGWMessage
        {
            get { return bgwMessage; }
            set
            {
                if (Equals(bgwMessage, value)) return;
                bgwMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Dims a window while a dialog it owns is open.
        /// </summary>
        public void ApplyEffect(Window window)
        {
            window.Effect = new BlurEffect() { Radius = 4 };
        }

        public void ClearEffect(Window window)
        {
            window.Effect = null;
        }

        public ICommand CardStatusCommand => new RelayCommand(p => CardStatus());
        public ICommand PreRegistrationCommand => new RelayCommand(p => PreRegistration());
        public ICommand VisitListCommand => new RelayCommand(p => VisitList());

        public ICommand ChangeUserCommand => new RelayCommand(p => { isChangeUser = true; CloseAction(); });
        public ICommand ExitCommand => new RelayCommand(p => { isChangeUser = false; CloseAction(); });

        #endregion

        #region Third-party worker

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            runningWorker = true;
            while (runningWorker)
            {
                try
                {
                    Helper.SyncedAttendance();
                    worker.ReportProgress(0);
                }
                catch (Exception ex)
                {
                    log.Error("Synced Attendance Error: ", ex);
                }
                for (int i = 0; i < SyncInterval && runningWorker; i++) Thread.Sleep(1000);
            }
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BGWMessage = DateTime.Now.ToString("G");
            CurrentPageViewModel.refreshCardStatus();
        }

        #endregion
    }
}
