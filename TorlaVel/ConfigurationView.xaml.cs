/*
 * Code-behind for a user control whose button handlers each open one configuration window as a
 * modal dialog over the application's main window. Every handler follows the same order: create
 * the window, make the main window its owner, call ApplyEffect on the main window, show the
 * dialog, then call ClearEffect. Some handlers also copy shared state from the
 * ApplicationViewModel singleton, such as the logged-in user, into the dialog's view model before
 * it opens.
 */
using System.Windows;
using System.Windows.Controls;
using TorlaVel.View;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for ConfigurationView.xaml
    /// </summary>
    public partial class ConfigurationView : UserControl
    {
        public ConfigurationView()
        {
            InitializeComponent();
        }

        private void btn_Configuration_User_Click(object sender, RoutedEventArgs e)
        {
            ABM_User frmABMUser = new ABM_User();
            // Setting the main window as owner keeps the dialog above it, and WPF minimizes and
            // restores owned windows together with their owner.
            frmABMUser.Owner = Application.Current.MainWindow;
            // ApplyEffect is applied to the main window, not the dialog, before the dialog opens;
            // each handler pairs it with a ClearEffect call after ShowDialog.
            ApplicationViewModel.Instance.ApplyEffect(Application.Current.MainWindow);

            (frmABMUser.DataContext as ABM_UserViewModel).zkUserLogged = ApplicationViewModel.Instance.user;

            // ShowDialog blocks until the window closes, so the user must be assigned to the view
            // model before this call. The window's DataContext must already be an
            // ABM_UserViewModel; otherwise the as cast gives null and the assignment above throws.
            frmABMUser.ShowDialog();
            // This runs only once the dialog has closed, so the main window keeps the effect for
            // as long as the dialog is open.
            ApplicationViewModel.Instance.ClearEffect(Application.Current.MainWindow);
        }

        private void btn_Configuration_Role_Click(object sender, RoutedEventArgs e)
        {
            ABM_Role frmABMRole = new ABM_Role();
            frmABMRole.Owner = Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(Application.Current.MainWindow);

            (frmABMRole.DataContext as ABM_RoleViewModel).zkUserLogged = ApplicationViewModel.Instance.user;

            frmABMRole.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(Application.Current.MainWindow);
        }

        private void btn_Configuration_Entrance_Click(object sender, RoutedEventArgs e)
        {
            ABM_Entrance frmABMEntrance = new ABM_Entrance();
            frmABMEntrance.Owner = Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(Application.Current.MainWindow);

            (frmABMEntrance.DataContext as ABM_EntranceViewModel).zkUserLogged = ApplicationViewModel.Instance.user;
            (frmABMEntrance.DataContext as ABM_EntranceViewModel).EntranceLogged = ApplicationViewModel.Instance.entrance;
            // The entrance window is the only one that receives both the logged-in user and the
            // current entrance from the singleton.
            frmABMEntrance.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(Application.Current.MainWindow);
        }

        private void btn_Configuration_UserRole_Click(object sender, RoutedEventArgs e)
        {
            ABM_UserRole frmABMUserRole = new ABM_UserRole();
            frmABMUserRole.Owner = Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(Application.Current.MainWindow);

            (frmABMUserRole.DataContext as ABM_UserRoleViewModel).zkUserLogged = ApplicationViewModel.Instance.user;
            
            // The user role window, like the user and role windows, gets only the logged-in user.
            frmABMUserRole.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(Application.Current.MainWindow);
        }

        private void btn_Configuration_ART_Click(object sender, RoutedEventArgs e)
        {
            ABM_ART frmABM = new ABM_ART();
            frmABM.Owner = System.Windows.Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
            // The ART, document type, visit reason and custom field windows receive no user or
            // entrance, so they open with whatever state their own constructors set up.
            frmABM.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);

        }

        private void btn_Configuration_CustomField_Click(object sender, RoutedEventArgs e)
        {
            CustomizableFields frmDef = new CustomizableFields();
            frmDef.Owner = Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(Application.Current.MainWindow);
            frmDef.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(Application.Current.MainWindow);
        }

        private void btn_Configuration_DocType_Click(object sender, RoutedEventArgs e)
        {
            ABM_Document frmABM = new ABM_Document();
            frmABM.Owner = System.Windows.Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
            frmABM.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
        }

        private void btn_Configuration_VisitReason_Click(object sender, RoutedEventArgs e)
        {
            ABM_VisitReason frmABM = new ABM_VisitReason();
            frmABM.Owner = System.Windows.Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);

            frmABM.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
        }

        private void btn_Configuration_DataBase_Click(object sender, RoutedEventArgs e)
        {
            // DBSettings is the only window here built with constructor arguments; both flags are
            // passed as false.
            DBSettings formulario = new DBSettings(false, false);
            formulario.Owner = System.Windows.Application.Current.MainWindow;
            ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
            formulario.ShowDialog();
            // This clears the effect after the database settings dialog closes, as in the other
            // handlers.
            ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
        }
    }
}
