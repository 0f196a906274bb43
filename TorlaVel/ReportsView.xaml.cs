/*
 * Shows a local report of visitor records in an embedded report viewer and lets a view model drive
 * it through delegates. The constructor binds a view model if none is set and fills any empty
 * RefreshReport, PrintReport and ExportReport delegates with this control's methods. On the
 * viewer's first Load, refreshReport binds an empty list, the page is set to landscape with
 * margins, and the loaded flag is set. Later refreshes query Helper.SearchReport with the view
 * model's filters. Export renders the current data into a separate viewer with the same parameter
 * and page settings, then saves the bytes to a user-chosen file.
 */
namespace TorlaVel {

public partial class ReportsView : System.Windows.Controls.UserControl {
    
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Stays false until ReportViewer_Load has run once; while false, refreshReport binds an empty
    /// list instead of running a search.
    /// </summary>
    private bool _isReportViewerLoaded;
    /// <summary>
    /// The embedded report name follows the current language, e.g. a language code "en" gives
    /// "TorlaVel.Report-EN.rdlc"; a report for each supported language must be embedded or loading
    /// fails.
    /// </summary>
    private string reportName = string.Format("TorlaVel.Report-{0}.rdlc", TorlaVel.Language.GetLanguage().ToUpper());
    
    public ReportsView() {
        this.InitializeComponent();
        if(this.DataContext == null) this.DataContext = new TorlaVel.Reports.ReportsViewModel();
        // Only null delegates are filled, so a view model that already supplies its own handlers
        // keeps them.
        if((this.DataContext as TorlaVel.Reports.ReportsViewModel).RefreshReport == null) (this.DataContext as TorlaVel.Reports.ReportsViewModel).RefreshReport = () => this.refreshReport();
        if((this.DataContext as TorlaVel.Reports.ReportsViewModel).PrintReport == null) (this.DataContext as TorlaVel.Reports.ReportsViewModel).PrintReport = () => this.printReport();
        if((this.DataContext as TorlaVel.Reports.ReportsViewModel).ExportReport == null) (this.DataContext as TorlaVel.Reports.ReportsViewModel).ExportReport = () => this.exportReport();
        
        // A zero wait time makes the viewer show its wait indicator without delay while rendering.
        this._reportViewer.WaitControlDisplayAfter = 0;
        // The first refresh happens in this handler, not in the constructor, so the report is
        // built only once the viewer has loaded.
        this._reportViewer.Load += new System.EventHandler(this.ReportViewer_Load);
    }
    
    public void printReport() {
        // Opens the print dialog for whatever the viewer last rendered.
        this._reportViewer.PrintDialog();
    }
    
    public void exportReport() {
        try {
            string deviceInfo = "";
            string filePath = "Report1";
            
            string reportType = "";
            string saveFileType = "";
            // IsPDF picks the render format; any other state exports to Excel, and the format
            // names are ones LocalReport.Render accepts.
            if((this.DataContext as TorlaVel.Reports.ReportsViewModel).IsPDF) {
                reportType = "PDF";
                saveFileType = "PDF files(*.pdf) | *.pdf";
            }
            else {
                reportType = "Excel";
                saveFileType = "Excel files(*.xls) | *.xls";
            }
            
            string mimeType;
            string encoding;
            string extension;
            string[] streams;
            Microsoft.Reporting.WinForms.Warning[] warnings;
            
            // Reuses the on-screen data source, so the export holds exactly the rows the last
            // refresh loaded, not a new search.
            Microsoft.Reporting.WinForms.ReportDataSource dataSource = this._reportViewer.LocalReport.DataSources[0];
            Microsoft.Reporting.WinForms.ReportViewer localReportViewer = new Microsoft.Reporting.WinForms.ReportViewer();
            
            
            localReportViewer.ProcessingMode = Microsoft.Reporting.WinForms.ProcessingMode.Local;
            localReportViewer.LocalReport.ReportEmbeddedResource = this.reportName;
            localReportViewer.LocalReport.DataSources.Add(dataSource);
            Microsoft.Reporting.WinForms.ReportParameter[] parameters = new Microsoft.Reporting.WinForms.ReportParameter[1];
            string isCustomFieldVisible = string.Empty;
            // The flag is inverted: a checked custom field sends "FALSE". This must match the same
            // logic in refreshReport or the export and screen differ.
            if(!(this.DataContext as TorlaVel.Reports.ReportsViewModel).IsCustomFieldChecked) isCustomFieldVisible = "TRUE"; else isCustomFieldVisible = "FALSE";
            parameters[0] = new Microsoft.Reporting.WinForms.ReportParameter("isCustomFieldVisible", isCustomFieldVisible);
            localReportViewer.LocalReport.SetParameters(parameters);
            
            // Copies the on-screen page settings, which include the landscape layout and margins
            // set on Load, so the export uses the same page layout.
            System.Drawing.Printing.PageSettings settings = this._reportViewer.GetPageSettings();
            localReportViewer.SetPageSettings(settings);
            
            // A null device info uses the format's defaults; the out values are not used
            // afterwards.
            byte[] bytes = localReportViewer.LocalReport.Render(reportType, null, out mimeType, out encoding, out extension, out streams, out warnings);
            localReportViewer.Dispose();
            
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = saveFileType;
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;
            dialog.FileName = filePath;
            
            // If the dialog is cancelled, the rendered bytes are discarded; FileMode.Create
            // overwrites an existing file of the same name.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                using (System.IO.FileStream fs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.Create)) {
                    fs.Write(bytes, 0, bytes.Length);
                }
            }
        }
        catch (System.Exception ex) {
            // Any render or write failure shows the same localized load-error message as a failed
            // refresh and is logged.
            System.Windows.MessageBox.Show(TorlaVel.Language.getString("reportLoadError"));
            log.Error("Error Loading Reports: ", ex);
        }
    }
    
    public void refreshReport() {
        try {
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource = new Microsoft.Reporting.WinForms.ReportDataSource();
            // Before the first load, an empty list is bound under the same name, so the report
            // renders with no rows and no search runs.
            if (this._isReportViewerLoaded) {
                // The report binds rows by the data source name "DataSet1", so this name must
                // match the dataset in the embedded report.
                reportDataSource = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet1", TorlaVel.Helper.SearchReport((this.DataContext as TorlaVel.Reports.ReportsViewModel).VisitorFirstName, (this.DataContext as TorlaVel.Reports.ReportsViewModel).VisitorLastName, (this.DataContext as TorlaVel.Reports.ReportsViewModel).HostFullName, (this.DataContext as TorlaVel.Reports.ReportsViewModel).SelectedCardCode, (this.DataContext as TorlaVel.Reports.ReportsViewModel).SelectedCompany, (this.DataContext as TorlaVel.Reports.ReportsViewModel).SelectedVisitReason, (this.DataContext as TorlaVel.Reports.ReportsViewModel).SelectedCheckIndateTime, (this.DataContext as TorlaVel.Reports.ReportsViewModel).SelectedCheckOutdateTime));
            }
            else {
                reportDataSource = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet1", new System.Collections.Generic.List<TorlaVel.Helper.ReportList>());
            }
            
            // Clearing first keeps exactly one data source, which exportReport reads at index 0.
            this._reportViewer.LocalReport.DataSources.Clear();
            this._reportViewer.LocalReport.DataSources.Add(reportDataSource);
            
            this._reportViewer.LocalReport.ReportEmbeddedResource = this.reportName;
            Microsoft.Reporting.WinForms.ReportParameter[] parameters = new Microsoft.Reporting.WinForms.ReportParameter[1];
            string isCustomFieldVisible = string.Empty;
            if(!(this.DataContext as TorlaVel.Reports.ReportsViewModel).IsCustomFieldChecked) isCustomFieldVisible = "TRUE"; else isCustomFieldVisible = "FALSE";
            parameters[0] = new Microsoft.Reporting.WinForms.ReportParameter("isCustomFieldVisible", isCustomFieldVisible);
            // Parameters are set after the report resource is assigned, because they are checked
            // against that report's definition.
            this._reportViewer.LocalReport.SetParameters(parameters);
            this._reportViewer.RefreshReport();
        }
        catch (System.Exception ex) {
            System.Windows.MessageBox.Show(TorlaVel.Language.getString("reportLoadError"));
            log.Error("Error Loading Reports: ", ex);
        }
    }
    
    private void ReportViewer_Load(object sender, System.EventArgs e) {
        // Guards against repeated Load events resetting the page settings or the loaded state.
        if (!this._isReportViewerLoaded) {
            this.refreshReport();
            
            try {
                System.Drawing.Printing.PageSettings settings = this._reportViewer.GetPageSettings();
                // Margins are in hundredths of an inch, so 39 gives about 0.39 inch on every side.
                settings.Margins = new System.Drawing.Printing.Margins(39, 39, 39, 39);
                settings.Landscape = true;
                this._reportViewer.SetPageSettings(settings);
            }
            catch (System.Exception ex) {
                System.Windows.MessageBox.Show(TorlaVel.Language.getString("reportLoadError"));
                log.Error("Error Loading Reports: ", ex);
            }
            // Set even when the page settings fail (no printer), so later searches still fill the report.
            this._isReportViewerLoaded = true;
        }
    }
    
    private void SelectAddress(object sender, System.Windows.RoutedEventArgs e) {
        // Selects all text in the sender when it is a TextBox; any other sender is ignored.
        System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
        if (tb != null) {
            tb.SelectAll();
        }
    }
    
    private void SelectivelyIgnoreMouseButton(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
        if (tb != null) {
            // A click on a TextBox without keyboard focus is marked handled so it doesn't place
            // the caret and clear a selection; the box takes focus instead, and later clicks act
            // normally.
            if (!tb.IsKeyboardFocusWithin) {
                e.Handled = true;
                tb.Focus();
            }
        }
    }
}

}
