/*
 * User control that moves focus into itself on load and holds handlers for its text boxes, so a
 * first click on an unfocused box only gives it focus instead of placing the caret.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// CardStatusView.xaml 的交互逻辑
    /// </summary>
    public partial class CardStatusView : UserControl
    {
        public CardStatusView()
        {
            InitializeComponent();
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        private void SelectAddress(object sender, RoutedEventArgs e)
        {
            // A sender that is not a TextBox is ignored.
            var tb = sender as TextBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }


        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                // Clicks on a box that already holds focus pass through, so the caret can still be
                // placed normally.
                if (!tb.IsKeyboardFocusWithin)
                {
                    // Marking the click handled stops the box from putting the caret at the click
                    // point, which would undo a select-all such as SelectAddress makes.
                    e.Handled = true;
                    tb.Focus();
                }
            }
        }

    }
}
