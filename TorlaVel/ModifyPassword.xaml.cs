/*
 * Password-change dialog that creates its own ModifyPasswordViewModel and makes that view model's
 * CancelAction close the window. Callers set the view model's zkUserLogged after construction and
 * before showing the dialog. On Loaded, focus moves to the next focusable element, so typing can
 * start without a click. The text and password boxes select all their content on focus. A first
 * click on an unfocused box only focuses it, as in the login window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for ModifyPassword.xaml
    /// </summary>
    public partial class ModifyPassword : Window
    {
        public ModifyPassword()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.DataContext = new ModifyPasswordViewModel();
            if ((this.DataContext as ModifyPasswordViewModel).CancelAction == null) (this.DataContext as ModifyPasswordViewModel).CancelAction = () => Cancel();
            this.Loaded += (object sender, RoutedEventArgs e) =>
                {
                    // MoveFocus with Next passes focus from the window to the first element in tab
                    // order.
                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                };
        }

        public void Cancel()
        {           
            // Close ends the dialog without setting DialogResult, so a ShowDialog caller receives
            // false.
            this.Close();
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
