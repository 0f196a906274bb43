/*
 * Login window that creates its own LoginViewModel and gives it Accept and Cancel delegates.
 * Accept hides the window and clears isExit. Cancel sets DialogResult to false, hides the window
 * and sets isExit. Closing is refused while the user is changing and has not chosen to exit. The
 * text and password boxes select all their content on focus. A first click on an unfocused box
 * only gives it focus and is marked handled, so the box does not act on that press; later clicks
 * pass through normally.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public ZKUser zkUser;
        public Entrance entrance;
        public List<ZKUser> zkUserList = new List<ZKUser>();
        public Login()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.DataContext = new LoginViewModel();
            // Each delegate is set only while it is still null, which a freshly built view model
            // always has.
            if ((this.DataContext as LoginViewModel).AcceptAction == null) (this.DataContext as LoginViewModel).AcceptAction = () => Accept();
            if ((this.DataContext as LoginViewModel).CancelAction == null) (this.DataContext as LoginViewModel).CancelAction = () => Cancel();
        }

        public void Accept()
        {
            this.Visibility = System.Windows.Visibility.Hidden;
            (this.DataContext as LoginViewModel).isExit = false;
        }

        public void Cancel()
        {
            // DialogResult false reports a cancelled login to the ShowDialog caller and requires
            // the window to have been opened with ShowDialog.
            DialogResult = false;
            this.Visibility = System.Windows.Visibility.Hidden;
            (this.DataContext as LoginViewModel).isExit = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Example: isExit false with isChangeUser true cancels the close and the window stays.
            // After Cancel, isExit is true, so the close goes ahead.
            e.Cancel = !(this.DataContext as LoginViewModel).isExit && (this.DataContext as LoginViewModel).isChangeUser;
        }

        private void SelectAddress(object sender, RoutedEventArgs e)
        {
            TextBox tb = (sender as TextBox);
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        private void SelectPassword(object sender, RoutedEventArgs e)
        {
            PasswordBox tb = (sender as PasswordBox);
            if (tb != null)
            {
                tb.SelectAll();
            }
        }


        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            TextBox textbox = (sender as TextBox);
            if (textbox != null)
            {
                // Only a click on a box that lacks keyboard focus is swallowed. Once the box has
                // focus, clicks reach it as usual.
                if (!textbox.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    textbox.Focus();
                }
            }
        }
        private void SelectivelyIgnoreMouseButtonPassword(object sender, MouseButtonEventArgs e)
        {
            PasswordBox textbox = (sender as PasswordBox);
            if (textbox != null)
            {
                if (!textbox.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    textbox.Focus();
                }
            }
        }
    }
}
