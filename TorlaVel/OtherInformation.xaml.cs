using System;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for OtherInformation.xaml
    /// </summary>
    public partial class OtherInformation
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OtherInformation()
        {
            // Builds the dialog's content first, then centres it and gives it a fresh view model,
            // so no two opens share field state.
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            DataContext = new OtherInfoViewModel();

            (this.DataContext as OtherInfoViewModel).CancelAction ??= new Action(() => Cancel());

            // On load, moves focus to the first tab stop so the operator can type without
            // clicking.
            this.Loaded += (object sender, System.Windows.RoutedEventArgs e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// Worker method for Dialog box
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Preview mouse enter and select all
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event handler</param>
        void SelectAddress(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shared by several text boxes; anything that isn't a TextBox is ignored.
            System.Windows.Controls.TextBox tb = (sender as System.Windows.Controls.TextBox);
            if (tb != null)
            {
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Mouse press and select all
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event handler</param>
        void SelectivelyIgnoreMouseButton(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (sender as System.Windows.Controls.TextBox);
            if (tb != null)
            {
                // The first click on an unfocused box is swallowed so WPF doesn't place the caret
                // and clear the selection that focusing makes.
                if (!tb.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    tb.Focus();
                }
            }
        }
    }
}
