// Stand-in for the Microsoft Report Viewer's local report (Microsoft.Reporting.WinForms), which no
// registry here serves. It reads no report definition: it keeps the data sources the program gives
// it and renders their rows as comma-separated text, whatever format name is asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;

namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode { Local, Remote }

    public sealed class Warning { }

    public sealed class ReportParameter
    {
        public ReportParameter(string name, string value) { Name = name; Value = value; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public sealed class ReportDataSource
    {
        public ReportDataSource() { }
        public ReportDataSource(string name, object value) { Name = name; Value = value; }
        public string Name { get; set; }
        public object Value { get; set; }

        /// <summary>The data set as a table: a DataTable as given, else one row an item, one column a public property.</summary>
        internal DataTable ToTable()
        {
            if (Value is DataTable given) return given;
            DataTable table = new DataTable(Name);
            IEnumerable items = Value as IEnumerable ?? (Value == null ? new object[0] : new[] { Value });
            Type itemType = Value?.GetType().GetInterfaces()
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0]
                ?? items.Cast<object>().FirstOrDefault(i => i != null)?.GetType();
            if (itemType == null) return table;
            var properties = itemType.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (object item in items)
                table.Rows.Add(properties.Select(p => item == null ? null : p.GetValue(item, null) ?? DBNull.Value).ToArray());
            return table;
        }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource> { }

    public sealed class LocalReport
    {
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();
        public string ReportEmbeddedResource { get; set; }

        /// <summary>
        /// Any parameter name is kept, and a repeat replaces the earlier one, but the values never
        /// reach Render; Report Viewer throws for a name its report definition does not define.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters)
            {
                this.parameters.RemoveAll(p => p.Name == parameter.Name);
                this.parameters.Add(parameter);
            }
        }

        /// <summary>Writes every data source's columns and rows as comma-separated UTF-8 text, for any format name.</summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            // The format and deviceInfo arguments are ignored, so the output is always CSV; Report
            // Viewer renders the report definition's layout in the requested format, such as PDF,
            // and gives that format's MIME type.
            mimeType = "text/csv";
            encoding = "utf-8";
            fileNameExtension = "csv";
            streams = new string[0];
            warnings = new Warning[0];
            return Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, ToLines()));
        }

        internal IEnumerable<string> ToLines()
        {
            foreach (ReportDataSource dataSource in DataSources)
            {
                DataTable table = dataSource.ToTable();
                yield return string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName)));
                foreach (DataRow row in table.Rows)
                    yield return string.Join(",", row.ItemArray.Select(v => Quote(Convert.ToString(v))));
            }
        }

        private static string Quote(string text) =>
            text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
    }
}
