/*
 * Window that shows the visit report: it wires the view model's close action, fills the embedded
 * report once with every visit from Helper.SearchReport when the report control loads, and gives
 * its text and password boxes select-on-focus helpers.
 */
namespace TorlaVel {

public partial class ReportViewer : System.Windows.Window {
    /// <summary>
    /// Set after the first fill, so a later Load event neither adds a second data source nor
    /// refreshes again.
    /// </summary>
    private bool _isReportViewerLoaded;
    
    public ReportViewer() {
        this.InitializeComponent();
        this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        this.DataContext = new TorlaVel.ReportViewerViewModel();
        
        // Filled only when the view model brings no close action of its own, so calling the view
        // model's CancelAction closes this window.
        if((this.DataContext as TorlaVel.ReportViewerViewModel).CancelAction == null) (this.DataContext as TorlaVel.ReportViewerViewModel).CancelAction = () => this.Cancel();
        this.Loaded += new System.Windows.RoutedEventHandler(delegate(object sender, System.Windows.RoutedEventArgs e) {
            // Moves keyboard focus to the first focusable control once the window is shown.
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        });
        this._reportViewer.Load += new System.EventHandler(this.ReportViewer_Load);
    }
    
    private void ReportViewer_Load(object sender, System.EventArgs e) {
        if (!this._isReportViewerLoaded) {
            // This window always shows every visit: empty text filters and a MinValue to MaxValue
            // date range select all rows.
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet1", TorlaVel.Helper.SearchReport("", "", "", null, "", null, System.DateTime.MinValue, System.DateTime.MaxValue));
            // "DataSet1" must match the dataset name used in the report definition, or the report
            // gets no rows; the source is added before the report is chosen and rendered.
            this._reportViewer.LocalReport.DataSources.Add(reportDataSource);
            
            
            // Embedded resource names are the default namespace plus folder and file name, so
            // moving or renaming Report1.rdlc changes this string.
            this._reportViewer.LocalReport.ReportEmbeddedResource = "TorlaVel.Report1.rdlc";
            this._reportViewer.RefreshReport();
            this._isReportViewerLoaded = true;
        }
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
    
    private void SelectPassword(object sender, System.Windows.RoutedEventArgs e) {
        System.Windows.Controls.PasswordBox tb = sender as System.Windows.Controls.PasswordBox;
        if (tb != null) {
            tb.SelectAll();
        }
    }
    
    /// <summary>
    /// A click in a box without keyboard focus is consumed and only focuses it, so a selection made
    /// on focus isn't replaced by a caret; clicks in a focused box pass through.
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
    
    private void SelectivelyIgnoreMouseButtonPassword(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        System.Windows.Controls.PasswordBox tb = sender as System.Windows.Controls.PasswordBox;
        if (tb != null) {
            if (!tb.IsKeyboardFocusWithin) {
                e.Handled = true;
                tb.Focus();
            }
        }
    }
}

}
