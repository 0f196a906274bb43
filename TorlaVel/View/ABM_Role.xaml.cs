/*
 * Code-behind for a centered role window. It binds a new ABM_RoleViewModel and gives it a
 * CancelAction that closes the window unless one is already set. Once loaded, it moves keyboard
 * focus to the next element in tab order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static TorlaVel.Helper;
using TorlaVelDAL.Entities;

namespace TorlaVel.View
{
    public partial class ABM_Role : Window
    {
        public ABM_Role()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            DataContext = new ABM_RoleViewModel();
            if ((DataContext as ABM_RoleViewModel).CancelAction == null)
                (DataContext as ABM_RoleViewModel).CancelAction = () => Cancel();
            Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            Close();
        }
    }
}
