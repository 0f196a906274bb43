/*
 * Window code-behind that centers itself, creates its own ARTViewModel and gives it a delegate
 * that closes the window; its text-box handlers select all text and make a first click on an
 * unfocused box only focus it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para ARTWindow.xaml
    /// </summary>
    public partial class ARTWindow : Window
    {
        public ARTWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContext = new ARTViewModel();
            // CancelAction is filled only when the view model left it empty.
            if ((this.DataContext as ARTViewModel).CancelAction == null)
                (this.DataContext as ARTViewModel).CancelAction = new Action(() => Cancel());
            Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            this.Close();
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
        /// A click on an unfocused box is marked handled and focus is set in code, so the default
        /// mouse handling does not place the caret; later clicks pass through normally.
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
    }
}
