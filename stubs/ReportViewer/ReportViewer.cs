// Stand-in for the Microsoft Report Viewer WinForms control (Microsoft.Reporting.WinForms), which no
// registry here serves. It shows the rows of the local report's first data source in a grid and
// prints them as text lines, with the page settings it is given.
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private PageSettings pageSettings = new PageSettings();

        public ReportViewer() { Controls.Add(grid); }

        public LocalReport LocalReport { get; } = new LocalReport();
        public ProcessingMode ProcessingMode { get; set; }
        public int WaitControlDisplayAfter { get; set; }

        /// <summary>
        /// Shows only the first data source's rows as a grid and ignores the report layout, which
        /// the real control renders.
        /// </summary>
        public void RefreshReport()
        {
            grid.DataSource = LocalReport.DataSources.Count == 0 ? null : LocalReport.DataSources[0].ToTable();
        }

        public PageSettings GetPageSettings() => (PageSettings)pageSettings.Clone();

        public void SetPageSettings(PageSettings pageSettings) { this.pageSettings = (PageSettings)pageSettings.Clone(); }

        /// <summary>
        /// Prints plain text lines, not the rendered report pages the real control prints.
        /// </summary>
        public DialogResult PrintDialog()
        {
            string[] lines = LocalReport.ToLines().ToArray();
            int next = 0;
            using (PrintDocument document = new PrintDocument { DefaultPageSettings = GetPageSettings() })
            using (PrintDialog dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                document.PrintPage += (sender, e) =>
                {
                    float y = e.MarginBounds.Top, lineHeight = Font.GetHeight(e.Graphics);
                    while (next < lines.Length && y + lineHeight <= e.MarginBounds.Bottom)
                    {
                        e.Graphics.DrawString(lines[next++], Font, Brushes.Black, e.MarginBounds.Left, y);
                        y += lineHeight;
                    }
                    e.HasMorePages = next < lines.Length;
                };
                DialogResult result = dialog.ShowDialog(this);
                if (result == DialogResult.OK) document.Print();
                return result;
            }
        }
    }
}
