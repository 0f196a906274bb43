/*
 * Code-behind for a centered user-role window. It binds a new ABM_UserRoleViewModel and gives it a
 * CancelAction that closes the window unless one is already set. Once loaded, it moves keyboard
 * focus to the next element in tab order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorlaVel;
using static TorlaVel.Helper;
using TorlaVelDAL.Entities;

namespace TorlaVel.View
{
    public partial class ABM_UserRole : Window
    {
        public ABM_UserRole()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            DataContext = new ABM_UserRoleViewModel();
            if ((DataContext as ABM_UserRoleViewModel).CancelAction == null)
                (DataContext as ABM_UserRoleViewModel).CancelAction = () => Cancel();
            Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            Close();
        }
    }
}
