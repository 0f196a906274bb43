/*
 * Tests the visit workflows end to end against a real MySQL test database that is rebuilt for each
 * test. The constructor points Helper's static connection at that database and seeds card
 * statuses, two entrances, a host and a visit reason. The private SaveVisit helper repeats the
 * new-visit screen's insert order, and most tests start from it before closing, searching, listing
 * or printing visits. Assertions read rows back through the same Helper getters the screens use.
 * Some tests point the connection at a database that does not exist, to check that the helpers
 * return false or null instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVel.Helper;

namespace TorlaVel.Tests.Visits
{
    /// <summary>
    /// The visit screens' jobs on a fresh database each. The new-visit, close-visit, search and
    /// pre-registration view models name WPF types (Visibility, ImageSource, MessageBox or the
    /// language dictionary), so their steps are taken through the Helper members they call, in
    /// their order; the visit list and card status run through their view models.
    /// </summary>
    public class VisitTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// database, and Dispose drops it afterwards.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        private readonly DBHelper dbHelper;
        private readonly Entrance entrance, otherEntrance;
        private readonly Host host;
        private readonly VisitReason reason;

        public VisitTests()
        {
            // Helper keeps its connection settings in static members. Setting them here resets
            // them for each test, so a test that switches to the missing database only affects
            // itself.
            Helper.ConnectionString = db.ConnectionString;
            Helper.SqlEngine = DBHelper.SQLEngine.MySQL;
            // This DBHelper is used only by Insert and for reading a stored document, so the seed
            // data does not depend on the Helper functions being tested.
            dbHelper = new DBHelper(db.ConnectionString, DBHelper.SQLEngine.MySQL);
            // The card statuses as the English dictionary names them (cardStatusAvailable, cardStatusInUse).
            db.Execute("INSERT INTO CardStatus (Status, Language) VALUES ('Available', 'en'), ('In use', 'en'), ('Disponible', 'spa');");
            // Insert fills in the generated ids, which the tests later use as foreign keys.
            entrance = Insert(new Entrance { EntranceName = "Main", Language = "en" });
            otherEntrance = Insert(new Entrance { EntranceName = "Back", Language = "en" });
            host = Insert(new Host { FirstName = "Ana", LastName = "Paz", Company = "Acme" });
            reason = Insert(new VisitReason { Reason = "Meeting", Language = "en" });
        }

        public void Dispose() => db.Dispose();

        /// <summary>
        /// Inserts any entity and returns it with its generated id. insertRecord returns an empty
        /// message on success, so any error text makes the test fail at this point.
        /// </summary>
        private T Insert<T>(T entity)
        {
            Assert.Equal(string.Empty, dbHelper.insertRecord(ref entity));
            return entity;
        }

        /// <summary>
        /// New cards start with the English Available status. SaveVisit later switches the cards it
        /// uses to In use.
        /// </summary>
        private CardCode NewCard(string value) => Insert(new CardCode { CardCodeValue = value, extUserId = "", CardStatusId = getCardStatus("Available").CardStatusId });

        /// <summary>
        /// Points the connection at a database name the server does not have. The insert helpers
        /// and getters then return false or null instead of throwing.
        /// </summary>
        private static void UseMissingDatabase() => Helper.ConnectionString = TestDatabase.Server + "Database=tv_missing_database;";

        // NewVisitorViewModel.SaveVisit for a visitor not yet stored: the document, the visitor, the new
        // coverage, the attendance data, the attendance, then the card in use.
        private Attendance SaveVisit(Visitor visitor, CardCode card, string documentFile = null, InsuranceCoverage coverage = null, AttendanceData data = null)
        {
            // The document goes in first so its generated id can be put on the visitor before the
            // visitor is stored.
            if (documentFile != null)
            {
                var document = new Document { DocImage1 = File.ReadAllBytes(documentFile), DocName1 = Path.GetFileName(documentFile) };
                Assert.True(InsertDocument(ref document));
                visitor.DocumentId = document.DocumentId;
            }
            // The visitor must be stored before the attendance, which needs its VisitorId.
            Assert.True(InsertVisitor(ref visitor));
            DateTime now = DateTime.Now;
            // A null card gives CardCodeId 0 from an empty CardCode. The key is the check-in time
            // as a number, for example 2030-01-02 17:45 gives 203001021745.
            var attendance = new Attendance { VisitorId = visitor.VisitorId, HostId = host.HostId, VisitReasonId = reason.VisitReasonId, CardCodeId = (card ?? new CardCode()).CardCodeId,
                EntranceId = entrance.EntranceId, CheckInDateTime = now, CheckInDateKey = long.Parse(now.ToString("yyyyMMddHHmm")) };
            // A coverage that already has an id is linked without being inserted again. A null
            // coverage leaves InsuranceCoverageId at 0.
            if (coverage != null && coverage.InsuranceCoverageId == 0) Assert.True(InsertInsuranceCoverage(ref coverage));
            attendance.InsuranceCoverageId = (coverage ?? new InsuranceCoverage()).InsuranceCoverageId;
            // An attendance-data row is stored for every visit, even one with no custom fields,
            // because the attendance always carries its id.
            data = data ?? new AttendanceData();
            Assert.True(InsertAttendanceData(ref data));
            attendance.AttendanceDataId = data.AttendanceDataId;
            Assert.True(InsertAttendance(ref attendance));
            // Only a real card is marked In use. Visits without a card leave the card table alone.
            if (card != null)
            {
                card.CardStatusId = getCardStatus("In use").CardStatusId;
                Assert.True(UpdateCardCode(card));
            }
            return attendance;
        }

        /// <summary>
        /// Reads the attendance back from the database, so the checks see what was saved and not
        /// the object held in memory.
        /// </summary>
        private Attendance Stored(Attendance attendance) => getAttendanceList().Single(t => t.AttendanceId == attendance.AttendanceId);

        [Fact]
        public void NewVisitSavesVisitorDocumentCoverageCustomFieldAndCardThenPrintsTheLastVisit()
        {
            // Only one custom field is displayed, so the other two out values below come back
            // null.
            var badge = Insert(new SystemParameter { ParameterGroup = "CF", ParameterName = "Visitor_1", ParameterValue = "Badge", IsDisplayed = true });
            GetCurrentCustomFieldAttendance(out SystemParameter cf1, out SystemParameter cf2, out SystemParameter cf3);
            Assert.Equal(("Badge", null, null), (cf1.ParameterValue, cf2, cf3));
            var art = Insert(new ART { ArtName = "Safe", Language = "en" });
            CardCode card1 = NewCard("1001"), card2 = NewCard("1002");
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 7, 8, 9 });
            try
            {
                var luz = new Visitor { FirstName = "Luz", LastName = "Gil", DocNumber = "123", Gender = "F" };
                // This first visit gets the temporary file as its document, and the check further
                // down compares the stored bytes with the bytes written to the file.
                SaveVisit(luz, card1, documentFile: file);
                var coverage = new InsuranceCoverage { ArtId = art.ARTId, CertificateNumber = 55, FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(30) };
                var data = new AttendanceData { CustomFieldId1 = cf1.SystemParameterId, CustomFieldValue1 = "B-7", PhoneNumber = "555" };
                // The second visit stores a new coverage and a data row whose first custom field
                // points at the Badge parameter.
                Attendance last = SaveVisit(new Visitor { FirstName = "Rui", LastName = "Sol", DocNumber = "456", Gender = "M" }, card2, coverage: coverage, data: data);

                // Both visits are still open, so both visitors are listed as active.
                Assert.Equal(new[] { "Luz", "Rui" }, getActiveVisitorListByName().Select(t => t.FirstName));
                Assert.Equal(new byte[] { 7, 8, 9 }, dbHelper.getRecord(new Document { DocumentId = luz.DocumentId }).DocImage1);
                // Both cards were used by a visit, so every card now has the In use status.
                Assert.All(getCardCodeList(), t => Assert.Equal(getCardStatus("In use").CardStatusId, t.CardStatusId));
                Assert.Equal(55, getInsuranceCoverageList(art).Single(t => t.InsuranceCoverageId == last.InsuranceCoverageId).CertificateNumber);
                AttendanceData stored = getAttendanceDataList().Single(t => t.AttendanceDataId == last.AttendanceDataId);
                Assert.Equal((badge.SystemParameterId, "B-7", "555"), (stored.CustomFieldId1, stored.CustomFieldValue1, stored.PhoneNumber));
            }
            finally { File.Delete(file); }

            // printLastAttendance: the ticket goes to the printer the settings name, here a listener on this machine.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the printer settings.
            listener.Start();
            try
            {
                // The true flag passed with the printer IP is read back as IsDisplayed on the
                // stored parameter.
                Assert.True(SetPrinterIP("127.0.0.1", true) && SetPrinterPort(((IPEndPoint)listener.LocalEndpoint).Port, true));
                Assert.True(GetPrinterIP().IsDisplayed);
                // The last attendance is Rui's visit, so the ticket should show Rui, the Main
                // entrance, the host Ana, Meeting and card 1002.
                Attendance lastAttendance = GetLastAttendance();
                string ticket = $"Visitante: {getVisitor(lastAttendance).FirstName}\nEntrada: {getEntrance(lastAttendance).EntranceName}\nRecibe: {getHost(lastAttendance).FirstName}\nMotivo: {getVisitReason(lastAttendance).Reason}\nTarjeta: {getCardCode(lastAttendance).CardCodeValue}";
                // The connection waits in the listener's backlog until it is accepted.
                sendToPrinter(ticket);
                // ReadToEnd returns only after the sender closes the connection, so the whole
                // ticket has been sent by the time it is compared.
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream(), Encoding.Default))
                    Assert.Equal("Visitante: Rui\nEntrada: Main\nRecibe: Ana\nMotivo: Meeting\nTarjeta: 1002", reader.ReadToEnd());
            }
            finally { listener.Stop(); }
        }

        /// <summary>
        /// GetLogo reads the bitmap from this fixed path on drive C, so the test creates the file
        /// there and deletes it afterwards.
        /// </summary>
        [Fact]
        public void TicketLogoKeepsEveryByteOfItsBitImageCommands()
        {
            // The logo's fixed path, a 1 x 1 black bitmap: 570 dots wide, every dot printed (0xFF).
            const string logoFile = "C:\\bitmap.bmp";
            // The 58-byte array holds the bitmap headers followed by the pixel row. The values are
            // written little-endian at the given offsets.
            var bmp = new byte[58];
            Encoding.ASCII.GetBytes("BM").CopyTo(bmp, 0);
            foreach (var (at, value) in new[] { (2, 58), (10, 54), (14, 40), (18, 1), (22, 1), (26, 1), (28, 24), (34, 4) })
                BitConverter.GetBytes(value).CopyTo(bmp, at);
            File.WriteAllBytes(logoFile, bmp);
            try
            {
                // Code page 28591 turns each character below 256 into the byte of the same value,
                // so the logo string comes back byte for byte.
                byte[] logo = Encoding.GetEncoding(28591).GetBytes(new PrintText("", null).GetLogo());
                // The expected bytes are ESC @, ESC 3 with 24, and ESC * with mode 33. The width
                // follows as a low byte then a high byte, so 570 gives 58 and 2. The first
                // dot-column bytes come last.
                Assert.Equal(new byte[] { 0x1B, (byte)'@', 0x1B, (byte)'3', 24, 0x1B, (byte)'*', 33, 570 % 256, 570 / 256, 0xFF, 0xFF, 0xFF }, logo.Take(13));
            }
            finally { File.Delete(logoFile); }
        }

        [Fact]
        public void VisitsAreClosedByVisitorAtOnceOrAtTheChosenTimeWithTheBlacklistNote()
        {
            var luz = new Visitor { FirstName = "Luz", LastName = "Gil" };
            var rui = new Visitor { FirstName = "Rui", LastName = "Sol" };
            // Neither visit has a card, so closing them involves no card status.
            Attendance first = SaveVisit(luz, null), second = SaveVisit(rui, null);

            // CloseVisitViewModel.AcceptAction with no time picked: closed now, at the entrance of the user.
            DateTime before = DateTime.Now.AddSeconds(-1);
            // With no time given the visit closes now. The entrance passed in becomes the leaving
            // entrance.
            Assert.True(Helper.CloseVisit(luz, null, null, otherEntrance, false, 0, false));
            Attendance closed = Stored(first);
            // The time window allows for the second boundary between taking the time and the save.
            Assert.InRange(closed.CheckOutDateTime.Value, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
            Assert.Equal((otherEntrance.EntranceId, long.Parse(closed.CheckOutDateTime.Value.ToString("yyyyMMddHHmm"))), (closed.LeavingEntranceId, closed.CheckOutDateKey));
            Assert.Equal(new[] { "Rui" }, getActiveVisitorList().Select(t => t.FirstName));
            // Closing the visitor again leaves the visit that is already closed as it was.
            Assert.True(Helper.CloseVisit(luz, null, new DateTime(2031, 1, 1), entrance, false, 0, false));
            Assert.Equal(closed.CheckOutDateTime, Stored(first).CheckOutDateTime);

            // A picked time and the blacklist: the Comments setter puts the note on the visitor, which is saved too.
            rui.IsBlackListed = true;
            rui.Comments = "Left without badge";
            var at = new DateTime(2030, 1, 2, 17, 45, 0);
            // The picked time is stored exactly, and its key follows the same yyyyMMddHHmm
            // pattern, 203001021745. With the fifth argument true the visitor's flag and note are
            // saved as well.
            Assert.True(Helper.CloseVisit(rui, null, at, entrance, true, 0, false));
            Assert.Equal((at, 203001021745L), (Stored(second).CheckOutDateTime.Value, Stored(second).CheckOutDateKey));
            Visitor stored = getVisitorList().Single(t => t.VisitorId == rui.VisitorId);
            Assert.Equal((true, "Left without badge"), (stored.IsBlackListed, stored.Comments));
            // Both visits are now closed, so no visitor is active.
            Assert.Empty(getActiveVisitorList());
        }

        [Fact]
        public void VisitIsNotClosedWithoutAnEntranceAndNothingIsSavedWithoutTheDatabase()
        {
            var luz = new Visitor { FirstName = "Luz" };
            Attendance open = SaveVisit(luz, null);
            // With no entrance, CloseVisit refuses and the visit stays open.
            Assert.False(Helper.CloseVisit(luz, null, null, null, false, 0, false));
            Assert.Null(Stored(open).CheckOutDateTime);

            // From here on every helper is pointed at a database that does not exist.
            UseMissingDatabase();
            var visitor = new Visitor { FirstName = "Rui" };
            var document = new Document { DocName1 = "a.pdf" };
            var coverage = new InsuranceCoverage { CertificateNumber = 1 };
            var data = new AttendanceData();
            var attendance = new Attendance();
            Assert.False(InsertVisitor(ref visitor));
            Assert.False(InsertDocument(ref document));
            Assert.False(InsertInsuranceCoverage(ref coverage));
            Assert.False(InsertAttendanceData(ref data));
            Assert.False(InsertAttendance(ref attendance));
            Assert.False(Helper.CloseVisit(luz, null, null, entrance, false, 0, false));
            // GetLastAttendance and the visitor search return null when the database cannot be
            // reached.
            Assert.Null(GetLastAttendance());
            Assert.Null(getVisitor("Luz", null, "", "", "", "", false, false));
        }

        [Fact]
        public void SearchVisitorNeedsACriterionAndMatchesPartsOfWhatWasTyped()
        {
            // Two document types let the search filter by type as well as by number.
            var dni = Insert(new DocType { DocName = "DNI", Language = "en" });
            var passport = Insert(new DocType { DocName = "Passport", Language = "en" });
            Insert(new Visitor { FirstName = "Luz", LastName = "Gil", DocTypeId = dni.DocTypeId, DocNumber = "123", Gender = "F", Company = "Acme", PhoneNumber = "555-1" });
            var rui = Insert(new Visitor { FirstName = "Rui", LastName = "Gil", DocTypeId = passport.DocTypeId, DocNumber = "456", Gender = "M", Company = "Initech" });

            // SearchVisitorViewModel.Search: its gender pair, IsMale and IsFemale, is never both false.
            Assert.Null(getVisitor("", null, "", "", "", "", false, false));
            Assert.Equal("Luz", getVisitor("", null, "", "", "", "", false, true).FirstName);
            // The typed text is split into parts and matched against the names. Only Rui is male,
            // so the male flag picks him over Luz, who has the same last name.
            Assert.Equal("Rui", getVisitor("I GIL", null, "", "", "", "", true, false).FirstName);
            Assert.Equal("Rui", getVisitor("gil", passport, "", "", "", "", true, false).FirstName);
            // The partial number, phone and company texts all match Luz, and "acm" matching Acme
            // shows the match ignores case.
            Assert.Equal("Luz", getVisitor("gil", null, "12", "555", "acm", "", false, true).FirstName);
            // Rui's number 456 combined with the DNI type matches no stored visitor.
            Assert.Null(getVisitor("gil", dni, "456", "", "", "", true, false));

            // Accept writes the visitor back when its blacklist flag changed.
            rui.IsBlackListed = true;
            rui.Comments = "Barred";
            Assert.True(UpdateVisitor(rui));
            // This overload looks up the visitor by the attendance's VisitorId.
            Assert.True(getVisitor(new Attendance { VisitorId = rui.VisitorId }).IsBlackListed);
        }

        [Fact]
        public void VisitListShowsTodaysVisitsWithTheirNamesTimesAndStatus()
        {
            var luz = new Visitor { FirstName = "Luz", LastName = "Gil" };
            var rui = new Visitor { FirstName = "Rui", LastName = "Sol" };
            Attendance open = SaveVisit(luz, null), closedToday = SaveVisit(rui, null);
            // Rui's visit is closed later today at 23:05, which the list shows as "23:05hs".
            Assert.True(Helper.CloseVisit(rui, null, DateTime.Today.AddHours(23).AddMinutes(5), entrance, false, 0, false));
            // A visit from yesterday is stored too, and it must not show up in today's list.
            Insert(new Attendance { VisitorId = luz.VisitorId, HostId = host.HostId, CheckInDateTime = DateTime.Today.AddDays(-1) });

            var visitList = new VisitListViewModel();

            // An open visit has an empty checkout text and a false status. A closed visit shows
            // its checkout time and a true status.
            Assert.Equal(new[] { ("Luz Gil", "Ana Paz", open.CheckInDateTime.ToString("HH:mm") + "hs", "", false), ("Rui Sol", "Ana Paz", closedToday.CheckInDateTime.ToString("HH:mm") + "hs", "23:05hs", true) },
                visitList.VisitList.Select(t => (t.VisitorName, t.HostName, t.CheckInDateTime, t.CheckOutDateTime, t.Status)));
            // The host filter lists each stored host with its first and last name joined.
            Assert.Equal(new[] { (host.HostId, "Ana Paz") }, visitList.cb_HostFullName.Select(t => (t.HostId, t.FullName)));
        }

        [Fact]
        public void PreRegistrationSavesOnceAStoredAppointmentHasPassed()
        {
            var passed = new PreRegistration { VisitorName = "Luz Gil", HostId = host.HostId, ScheduledAppointment = DateTime.Now.AddDays(-1), Status = "Pending" };
            Assert.True(InsertPreRegistration(ref passed));
            // The constructor's status list reads the language texts, which need WPF; the grid is
            // loaded as the constructor loads it.
            var vm = (PreRegistrationViewModel)FormatterServices.GetUninitializedObject(typeof(PreRegistrationViewModel));
            typeof(PreRegistrationViewModel).GetProperty("dg_PreRegistration").SetValue(vm, new ObservableCollection<PreRegistration>(getPreRegistrationList()));
            // The stored row has a past appointment and a new status. The added row is unsaved and
            // scheduled for tomorrow.
            vm.dg_PreRegistration[0].Status = "Arrived";
            vm.dg_PreRegistration.Add(new PreRegistration { VisitorName = "Rui Sol", HostId = host.HostId, ScheduledAppointment = DateTime.Now.AddDays(1), Status = "Pending" });

            // AddRecord and UpdateRecord save only when validateRecords has nothing to report.
            Assert.Equal("", typeof(PreRegistrationViewModel).GetMethod("validateRecords", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null));
        }

        [Fact]
        public void PreRegistrationAddsNewRowsAndUpdatesStoredOnes()
        {
            // PreRegistrationViewModel.insertOrUpdateRecords: id 0 is inserted, a stored id updated.
            var expected = new PreRegistration { VisitorName = "Luz Gil", VisitorDocumentNumber = 123, HostId = host.HostId, ScheduledAppointment = new DateTime(2030, 5, 2, 9, 30, 0), Status = "Pending" };
            var second = new PreRegistration { VisitorName = "Rui Sol", HostId = host.HostId, ScheduledAppointment = new DateTime(2030, 5, 3, 10, 0, 0), Status = "Pending" };
            Assert.True(InsertPreRegistration(ref expected));
            Assert.True(InsertPreRegistration(ref second));
            // Each insert fills in its generated id through the ref argument, and the ids increase
            // in insert order.
            Assert.True(expected.PreRegistrationId > 0 && second.PreRegistrationId > expected.PreRegistrationId);

            second.Status = "Cancelled";
            second.ScheduledAppointment = new DateTime(2030, 5, 4, 11, 0, 0);
            // The update is matched on the stored id, so it changes that row instead of adding a
            // new one.
            Assert.True(UpdatePreRegistration(second));

            // Rui's document number was never set, so it is read back as 0.
            Assert.Equal(new[] { ("Luz Gil", 123, new DateTime(2030, 5, 2, 9, 30, 0), "Pending"), ("Rui Sol", 0, new DateTime(2030, 5, 4, 11, 0, 0), "Cancelled") },
                getPreRegistrationList().Select(t => (t.VisitorName, t.VisitorDocumentNumber, t.ScheduledAppointment, t.Status)));

            UseMissingDatabase();
            // With the database missing, the list comes back null and the insert reports false.
            Assert.Null(getPreRegistrationList());
            Assert.False(InsertPreRegistration(ref second));
        }

        [Fact]
        public void CardStatusChecksCardsAndSavesTheChosenStatusOnTheCheckedOnes()
        {
            // Card 1002 is put in use by a visit, while 1001 stays Available.
            CardCode card1 = NewCard("1001"), card2 = NewCard("1002");
            SaveVisit(new Visitor { FirstName = "Luz" }, card2);
            var cardStatus = new CardStatusViewModel2();

            // Only the English statuses are offered. The Spanish row in the seed data is left out.
            Assert.Equal(new[] { "Available", "In use" }, cardStatus.cb_CardStatus_ChangeCardStatus.Select(t => t.Status));
            Assert.Equal(new[] { ("1001", "Available"), ("1002", "In use") }, cardStatus.cb_CardStatus.Select(t => (t.CardCodeValue, t.Status)));

            // The button needs a checked row and a status; choosing a row checks it.
            cardStatus.IsSelectAll = true;
            // Select-all checks every row, but with no status chosen the button stays disabled.
            Assert.True(cardStatus.cb_CardStatus.All(t => t.IsChecked) && !cardStatus.IsButtonEnabled);
            cardStatus.IsSelectAll = false;
            Assert.DoesNotContain(cardStatus.cb_CardStatus, t => t.IsChecked);
            cardStatus.SelectedCardStatus = cardStatus.cb_CardStatus_ChangeCardStatus[0];
            // A status alone is not enough, because no row is checked yet.
            Assert.False(cardStatus.IsButtonEnabled);
            cardStatus.SelectedCardDetail = cardStatus.cb_CardStatus[1];
            Assert.True(cardStatus.cb_CardStatus[1].IsChecked && cardStatus.IsButtonEnabled);

            // Accept's save of the card in use, then the rows relabelled.
            CardCode inUse = cardStatus.cb_CardStatus[1].cardCode;
            inUse.CardStatusId = cardStatus.SelectedCardStatus.CardStatusId;
            // The list overload of UpdateCardCode saves the new status, and updateCollection then
            // relabels the grid rows.
            Assert.True(UpdateCardCode(new[] { inUse }.ToList()));
            cardStatus.updateCollection(new[] { inUse }.ToList());
            Assert.All(cardStatus.cb_CardStatus, t => Assert.Equal("Available", t.Status));
            // Both cards are now Available, in the database as well as in the grid.
            Assert.All(getCardCodeList(), t => Assert.Equal(getCardStatus("Available").CardStatusId, t.CardStatusId));
        }

        [Fact]
        public void SyncedCloseHasNothingToDoWithoutAnOpenVisit()
        {
            // The attendance system can't be read, and with no open visit it needn't be.
            Helper.ConnectionStringThirdParty = TestDatabase.Server + "Database=tv_missing_database;";
            Helper.sqlEngineThirdParty = DBHelper.SQLEngine.MySQL;
            var luz = new Visitor { FirstName = "Luz" };
            SaveVisit(luz, null);
            // Closing the only visit leaves no visit open, so SyncedAttendance returns an empty
            // result without ever reading that database.
            Assert.True(Helper.CloseVisit(luz, null, null, entrance, false, 0, false));
            Assert.Empty(SyncedAttendance());
        }
    }
}
