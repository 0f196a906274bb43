/*
 * Tools window: binds a ToolsViewModel whose close action shuts the window, moves focus to the
 * first control on load, and lets the user browse for a background image file whose path goes into
 * txt_ToolsView_BackgroundImage.
 */
namespace TorlaVel {

public partial class ToolsView : System.Windows.Window {
    public ToolsView() {
        this.InitializeComponent();
        this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        this.DataContext = new TorlaVel.ToolsViewModel();
        
        // Set only if the view model has none, so its cancel command closes this window through
        // Cancel.
        if((this.DataContext as TorlaVel.ToolsViewModel).CancelAction == null) (this.DataContext as TorlaVel.ToolsViewModel).CancelAction = new System.Action(() => this.Cancel());
        this.Loaded += delegate(object sender, System.Windows.RoutedEventArgs e) {
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        };
    }
    
    public void Cancel() {
        this.Close();
    }
    
    private void SelectAddress(object sender, System.Windows.RoutedEventArgs e) {
        System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
        if (tb != null) {
            tb.SelectAll();
        }
    }
    
    /// <summary>
    /// The first click into an unfocused box is marked handled and just focuses it, keeping any
    /// selection made on focus; clicks in a focused box reach it normally.
    /// </summary>
    private void SelectivelyIgnoreMouseButton(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
        if (tb != null) {
            if (!tb.IsKeyboardFocusWithin) {
                e.Handled = true;
                tb.Focus();
            }
        }
    }
    
    /// <summary>
    /// The text box changes only when the dialog returns true; closing the dialog any other way
    /// leaves the previous path.
    /// </summary>
    private void btn_ToolsView_Browse_Click(object sender, System.Windows.RoutedEventArgs e) {
        // INSTANTIATE OPENFILEDIALOG			
        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            
        // SET FILTER FOR FILE EXTENSION AND DEFAULT FILE EXTENSION 			
        dlg.Filter = "JPG (*.jpg, *.jpeg, *.png)|*.jpg; *.jpeg; *.png | JPEG|*.jpeg | PNG|*.png";
            
        // CALL ShowDialog 			
        System.Nullable<bool> result = dlg.ShowDialog();
            
        // GET SELECTED FILE WITH FULL PATH 			
        if (result == true) txt_ToolsView_BackgroundImage.Text = dlg.FileName;
    }
}

}
