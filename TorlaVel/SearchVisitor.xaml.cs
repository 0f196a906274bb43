using System;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for SearchVisitor.xaml
    /// </summary>
    public partial class SearchVisitor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchVisitor()
        {
            // Each open gets a new SearchVisitorViewModel, so no search state carries over.
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            
            DataContext = new SearchVisitorViewModel();

            (this.DataContext as SearchVisitorViewModel).CancelAction ??=new Action(() => Cancel());

            // Focuses the first field on load so the search can be typed at once.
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
            // Wired to several text boxes; other senders are ignored.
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
                // Swallows the click that gives focus so the select-all from GotKeyboardFocus
                // isn't undone by caret placement.
                if (!tb.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    tb.Focus();
                }
            }
        }
    }
}
