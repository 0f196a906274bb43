/*
 * Window code-behind for the user form that centers itself, creates its own ABM_UserViewModel and
 * gives it two delegates: one closes the window and one clears the password box. The other
 * handlers select all text on focus and make a first click on an unfocused text or password box
 * only focus it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para ABM_User.xaml
    /// </summary>
    public partial class ABM_User : Window
    {
        public ABM_User()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContext = new ABM_UserViewModel();
            // Each delegate is assigned only when the view model left it empty.
            if ((this.DataContext as ABM_UserViewModel).CancelAction == null)
                (this.DataContext as ABM_UserViewModel).CancelAction = new Action(() => Cancel());
            if ((this.DataContext as ABM_UserViewModel).DeletePwdAction == null)
                (this.DataContext as ABM_UserViewModel).DeletePwdAction = new Action(() => DeletePassword());

            Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            this.Close();
        }
        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so the view model
        /// clears it through this delegate.
        /// </summary>
        public void DeletePassword()
        {
            txt_ABMUsers_Password.Password = string.Empty;
        }

        /// <summary>
        /// Selects the whole content of the sending TextBox; any other sender is ignored.
        /// </summary>
        void SelectAddress(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (sender as System.Windows.Controls.TextBox);
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        /// <summary>
        /// PasswordBox counterpart of SelectAddress.
        /// </summary>
        void SelectPassword(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.PasswordBox pwd = (sender as System.Windows.Controls.PasswordBox);
            if (pwd != null)
            {
                pwd.SelectAll();
            }
        }
        /// <summary>
        /// A click on an unfocused box is marked handled and focus is set in code, so the default
        /// mouse handling does not place the caret; later clicks behave normally.
        /// </summary>
        void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (sender as System.Windows.Controls.TextBox);
            if (tb != null)
            {
                if (!tb.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    tb.Focus();
                }
            }
        }
        /// <summary>
        /// Same handling as SelectivelyIgnoreMouseButton, for PasswordBox senders.
        /// </summary>
        void SelectivelyIgnoreMouseButtonPassword(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.PasswordBox pwd = (sender as System.Windows.Controls.PasswordBox);
            if (pwd != null)
            {
                if (!pwd.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    pwd.Focus();
                }
            }
        }
    }
}
