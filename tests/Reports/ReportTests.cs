/*
 * Runs the report page's search against visits written into a fresh MySQL database, then checks
 * which rows come back, what each row shows, and how the rows export through an embedded report
 * definition. The constructor points Helper's static connection and engine at the test database,
 * because SearchReport uses them instead of taking a connection, and seeds two visit reasons.
 * Visit builds each visit from its own visitor, host and entrance rows through Insert. Search
 * fills in defaults so a test names only the filter it checks. xUnit makes a new instance per
 * test, so each test gets its own database, dropped in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Reporting.WinForms;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVel.Helper;

namespace TorlaVel.Tests.Reports
{
    /// <summary>
    /// The report page's search (Helper.SearchReport, as ReportsView.refreshReport calls it) on visits of
    /// a fresh database, and its export as ReportsView.exportReport makes it.
    /// </summary>
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// Every visit and the default search range are placed relative to this day, so the tests
        /// only deal in hour offsets from it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 5);
        private readonly TestDatabase db = new TestDatabase();
        private readonly DBHelper dbHelper;
        private readonly VisitReason meeting, delivery;

        public ReportTests()
        {
            // Helper's connection is static, so it is set again for each test; a test that
            // redirects it to a missing database does not affect later tests because this line
            // resets it.
            Helper.ConnectionString = db.ConnectionString;
            Helper.SqlEngine = DBHelper.SQLEngine.MySQL;
            // Insert seeds through this separate DBHelper on the same database, apart from the
            // Helper search under test.
            dbHelper = new DBHelper(db.ConnectionString, DBHelper.SQLEngine.MySQL);
            meeting = Insert(new VisitReason { Reason = "Meeting", Language = Language.GetLanguage() });
            delivery = Insert(new VisitReason { Reason = "Delivery", Language = Language.GetLanguage() });
        }

        public void Dispose() => db.Dispose();

        private T Insert<T>(T entity)
        {
            // insertRecord takes the entity by ref, and the test fails unless it returns an empty
            // string; callers read generated ids such as VisitorId from the entity returned here.
            Assert.Equal(string.Empty, dbHelper.insertRecord(ref entity));
            return entity;
        }

        /// <summary>
        /// Packs a time, to the minute, into one number from year down to minute: 9:30 on Day gives
        /// a twelve-digit key ending in 0930. Seconds are dropped, so two times in the same minute
        /// share a key.
        /// </summary>
        private static long Key(DateTime time) => long.Parse(time.ToString("yyyyMMddHHmm"));

        // A visit as the program saves it: visitor, host and entrance of its own, keys of its times.
        private Attendance Visit(string first, string last, string company, string host, VisitReason reason, DateTime checkIn, DateTime? checkOut, int attendanceDataId = 0, int cardCodeId = 0)
        {
            var visitor = Insert(new Visitor { FirstName = first, LastName = last, Company = company });
            // The host text must hold a space: "Luis Gil" becomes first name Luis and last name
            // Gil, while a single word would throw on index 1.
            var hostRow = Insert(new Host { FirstName = host.Split(' ')[0], LastName = host.Split(' ')[1] });
            // Each visit gets its own entrance row named from the visitor's first name, so two
            // visits by an Ana both show Gate Ana yet point at different rows.
            var entrance = Insert(new Entrance { EntranceName = "Gate " + first, Language = "" });
            // An open visit keeps a null check-out time and a key of 0; AttendanceDataId and
            // CardCodeId stay 0 unless the test attaches custom data or a card.
            return Insert(new Attendance
            {
                VisitorId = visitor.VisitorId, HostId = hostRow.HostId, EntranceId = entrance.EntranceId, VisitReasonId = reason.VisitReasonId,
                CheckInDateTime = checkIn, CheckInDateKey = Key(checkIn), CheckOutDateTime = checkOut, CheckOutDateKey = checkOut.HasValue ? Key(checkOut.Value) : 0,
                AttendanceDataId = attendanceDataId, CardCodeId = cardCodeId
            });
        }

        /// <summary>
        /// Passes no card and by default searches from the start of Day to its last tick (one day
        /// minus one tick), so only Day's visits can match; an empty string leaves that text filter
        /// open.
        /// </summary>
        private static System.Collections.Generic.List<ReportList> Search(string first = "", string last = "", string host = "", string company = "", VisitReason reason = null, DateTime? from = null, DateTime? to = null)
            => SearchReport(first, last, host, null, company, reason, from ?? Day, to ?? Day.AddDays(1).AddTicks(-1));

        [Fact]
        public void SearchListsTheVisitsThatMatchWithTheirVisitorHostEntranceReasonAndCustomFields()
        {
            // A custom field's title is a SystemParameter in group CF; the AttendanceData row
            // points its first slot at that parameter's id and holds the visit's own value.
            var title = Insert(new SystemParameter { ParameterGroup = "CF", ParameterName = "Visitor_1", ParameterValue = "Badge" });
            var data = Insert(new AttendanceData { CustomFieldId1 = title.SystemParameterId, CustomFieldValue1 = "B-12" });
            var first = Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddHours(9), Day.AddHours(10), data.AttendanceDataId);
            // Juan's visit fits every filter except the first name, so it must not appear.
            Visit("Juan", "Rey", "Acme", "Luis Gil", meeting, Day.AddHours(9), null);
            var second = Visit("Ana", "Sol", null, "Eva Mora", delivery, Day.AddHours(11), null);

            var rows = Search(first: "Ana");

            // The expected order is Ana Paz's 9:00 visit, then Ana Sol's 11:00 visit, which is
            // also their insertion order.
            Assert.Equal(new[] { first.AttendanceId, second.AttendanceId }, rows.Select(t => t.AttendanceId));
            Assert.Equal(new[] { "Ana Paz", "Ana Sol" }, rows.Select(t => t.VisitorFullName));
            Assert.Equal(new[] { "Luis Gil", "Eva Mora" }, rows.Select(t => t.HostFullName));
            Assert.Equal(new[] { "Gate Ana", "Gate Ana" }, rows.Select(t => t.Entrance));
            Assert.Equal(new[] { "Meeting", "Delivery" }, rows.Select(t => t.VisitorReason));
            // A missing company stays null in the row, and so does the check-out of an open visit.
            Assert.Equal(new[] { "Acme", null }, rows.Select(t => t.Company));
            Assert.Equal(new DateTime?[] { Day.AddHours(10), null }, rows.Select(t => t.CheckOutDateTime));
            Assert.Equal(Day.AddHours(11), rows[1].CheckInDateTime);
            Assert.Equal(("Badge", "B-12"), (rows[0].CustomFieldHeader1, rows[0].CustomFieldValue1));
            // A visit with no AttendanceData still yields a row, with an empty header rather than
            // null.
            Assert.Equal(string.Empty, rows[1].CustomFieldHeader1);
        }

        [Fact]
        public void EachFilterKeepsOnlyTheVisitsItNames()
        {
            var paz = Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddHours(9), Day.AddHours(10));
            var sol = Visit("Ana", "Sol", "Bolt", "Eva Mora", delivery, Day.AddHours(11), null);
            // late checks in at 20:00 on Day but checks out at 1:00 the next day, and early checks
            // in the evening before. Neither is in the default search, so a visit is expected only
            // when both its check-in and any check-out fall inside the range.
            var late = Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddHours(20), Day.AddDays(1).AddHours(1));
            var early = Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddDays(-1).AddHours(23), Day.AddHours(8));
            Func<System.Collections.Generic.List<ReportList>, int[]> ids = rows => rows.Select(t => t.AttendanceId).ToArray();

            Assert.Equal(new[] { paz.AttendanceId, sol.AttendanceId }, ids(Search()));
            // Text filters match part of a name: "So" finds Sol, and "Eva m" finds Eva Mora even
            // with the lower-case m.
            Assert.Equal(new[] { sol.AttendanceId }, ids(Search(last: "So")));
            Assert.Equal(new[] { sol.AttendanceId }, ids(Search(host: "Eva m")));
            Assert.Equal(new[] { paz.AttendanceId }, ids(Search(company: "Acme")));
            Assert.Equal(new[] { sol.AttendanceId }, ids(Search(reason: delivery)));
            // Moving the end to two days after Day lets late's check-out fit, and moving the start
            // back a day lets early's check-in fit; each adds just that one visit.
            Assert.Equal(new[] { paz.AttendanceId, sol.AttendanceId, late.AttendanceId }, ids(Search(to: Day.AddDays(2))));
            Assert.Equal(new[] { paz.AttendanceId, sol.AttendanceId, early.AttendanceId }, ids(Search(from: Day.AddDays(-1))));
            // The report window's own search: every visit, MinValue to MaxValue.
            Assert.Equal(4, SearchReport("", "", "", null, "", null, DateTime.MinValue, DateTime.MaxValue).Count);
        }

        [Fact]
        public void CardFilterKeepsTheVisitsOfTheCardAndShowsItsNumber()
        {
            var card = Insert(new CardCode { CardCodeValue = "1001" });
            var other = Insert(new CardCode { CardCodeValue = "1002" });
            var withCard = Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddHours(9), null, cardCodeId: card.CardCodeId);
            Visit("Ana", "Sol", "Acme", "Luis Gil", meeting, Day.AddHours(10), null, cardCodeId: other.CardCodeId);

            // Here the range ends exactly at midnight after Day rather than the tick before it,
            // and the card is passed as the entity.
            var rows = SearchReport("", "", "", card, "", null, Day, Day.AddDays(1));

            Assert.Equal(new[] { withCard.AttendanceId }, rows.Select(t => t.AttendanceId));
            // CardNumber carries the card's CardCodeValue text.
            Assert.Equal("1001", rows[0].CardNumber);
        }

        [Fact]
        public void SearchGivesAnEmptyListWhenNoVisitMatchesOrTheDatabaseFails()
        {
            Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddHours(9), null);

            Assert.Empty(Search(first: "Zoe"));
            Assert.Empty(Search(from: Day.AddDays(1), to: Day.AddDays(2)));
            // With the static connection pointed at a database that does not exist, the search
            // fails, and the test expects that to surface as an empty list rather than an
            // exception.
            Helper.ConnectionString = TestDatabase.Server + "Database=tv_missing_database;";
            Assert.Empty(Search());
        }

        [Fact]
        public void ExportWritesTheRowsTheSearchFoundToTheFileAskedFor()
        {
            Visit("Ana", "Paz", "Acme", "Luis Gil", meeting, Day.AddHours(9), null);
            Visit("Juan", "Rey", "Bolt", "Eva Mora", meeting, Day.AddHours(10), null);
            Visit("Ana", "Sol", "Acme", "Eva Mora", meeting, Day.AddHours(11), null);
            // The report resource is picked by the upper-cased language code in the pattern
            // TorlaVel.Report-XX.rdlc.
            string reportName = string.Format("TorlaVel.Report-{0}.rdlc", Language.GetLanguage().ToUpper());
            // A unique temp file name keeps runs apart; the file is deleted right after it is
            // read.
            string file = Path.Combine(Path.GetTempPath(), "tv_" + Guid.NewGuid().ToString("N") + ".xls");

            // As ReportsView: the search's rows as DataSet1, the language's report, the parameter, Render, the file.
            var localReport = new LocalReport { ReportEmbeddedResource = reportName };
            // Only Ana's two visits are bound, so Juan's visit must be absent from the output.
            localReport.DataSources.Add(new ReportDataSource("DataSet1", Search(first: "Ana")));
            localReport.SetParameters(new[] { new ReportParameter("isCustomFieldVisible", "TRUE") });
            byte[] bytes = localReport.Render("Excel", null, out _, out _, out _, out _, out _);
            using (var fs = new FileStream(file, FileMode.Create)) fs.Write(bytes, 0, bytes.Length);
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);

            // Three lines are expected: a header, then Ana Paz and Ana Sol in that order.
            Assert.Equal(3, lines.Length);
            Assert.Contains("Ana Paz", lines[1]);
            Assert.Contains("Ana Sol", lines[2]);
            Assert.DoesNotContain(lines, t => t.Contains("Juan"));

            // The report definitions the code loads ship in the program and read fields of ReportList.
            foreach (string name in new[] { "TorlaVel.Report1.rdlc", "TorlaVel.Report-EN.rdlc", "TorlaVel.Report-SPA.rdlc", "TorlaVel.Report-CH.rdlc" })
            {
                // Each definition is read straight from the manifest resources of Helper's
                // assembly. If a resource is missing, the stream is null and the load throws.
                XDocument definition = XDocument.Load(typeof(Helper).Assembly.GetManifestResourceStream(name));
                Assert.Equal("DataSet1", definition.Descendants().Single(t => t.Name.LocalName == "DataSet").Attribute("Name").Value);
                // Every DataField must name a public property of ReportList, so renaming a
                // property fails this check before it breaks a report at run time.
                foreach (XElement field in definition.Descendants().Where(t => t.Name.LocalName == "DataField"))
                    Assert.NotNull(typeof(ReportList).GetProperty(field.Value));
            }
        }
    }
}
