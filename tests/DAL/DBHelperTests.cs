/*
 * Tests DBHelper's mapping between objects and table rows by writing rows and reading them back.
 * insertRecord hands the generated key back through its ref argument. getRecord, getMultipleRecord
 * and customQuery return what was stored, and the tests compare it value by value and, for
 * customQuery, type by type. A DBHelper built with a second connection and engine reaches another
 * database, here a TestDatabase with the attendance schema. It is used for getMultipleRecord when
 * its last argument is true, and customQuery is called only on such helpers. Writes and
 * testConnection answer an empty string on success and error text otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVelDAL.DBHelper;

namespace TorlaVel.Tests.DAL
{
    /// <summary>
    /// DBHelper's jobs against MariaDB through the MySQL engine, called as the program's Helper calls
    /// them; each test has its own database made from the DAL's schema script.
    /// </summary>
    public class DBHelperTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly DBHelper dbHelper;

        /// <summary>
        /// The main connection and its engine only; tests that need a second database build their
        /// own helper with two more arguments.
        /// </summary>
        public DBHelperTests() { dbHelper = new DBHelper(db.ConnectionString, SQLEngine.MySQL); }

        public void Dispose() => db.Dispose();

        /// <summary>
        /// A non-empty answer fails the test at once. The entity goes by ref, so the key the
        /// database generates comes back in it, as the Host ids show.
        /// </summary>
        private T Insert<T>(T entity)
        {
            Assert.Equal(string.Empty, dbHelper.insertRecord(ref entity));
            return entity;
        }

        private static Entrance NewEntrance(string name) => new Entrance { EntranceName = name, Language = "en" };

        /// <summary>
        /// A class of this test file, not of the DAL, with one property per column of the table its
        /// test creates. It covers nullable, short, decimal, double and enum properties; TariffId
        /// is left unset for the database to fill.
        /// </summary>
        public class Tariff
        {
            public int TariffId { get; set; }
            public int? Floor { get; set; }
            public bool? IsPaid { get; set; }
            public short Door { get; set; }
            public decimal Fee { get; set; }
            public double Rate { get; set; }
            public DayOfWeek Day { get; set; }
        }

        [Fact]
        public void InitializeConnectionTakesTheConnectionAndTheEngine()
        {
            // This constructor takes the engine first and the connection second, the reverse of
            // the one the class uses. InitializeConnection is expected to return 0 and to leave
            // the engine field on the engine given.
            var helper = new DBHelper(SQLEngine.MySQL, db.ConnectionString);

            Assert.Equal(0, helper.InitializeConnection(db.ConnectionString, SQLEngine.MySQL));
            Assert.Equal(SQLEngine.MySQL, helper.engine);
        }

        [Fact]
        public void InsertRecordWritesNullableShortDecimalDoubleAndEnumValues()
        {
            // Day is an INT column, since the enum is expected to be written as its number.
            db.Execute("CREATE TABLE Tariff (TariffId INT AUTO_INCREMENT PRIMARY KEY, Floor INT, IsPaid BOOLEAN, Door SMALLINT, Fee DECIMAL(10,2), Rate DOUBLE, Day INT)");
            Insert(new Tariff { Floor = 3, IsPaid = true, Door = 2, Fee = 12.5m, Rate = 0.25, Day = DayOfWeek.Friday });

            // The second connection names this same database, so customQuery can reach the Tariff
            // table.
            var reader = new DBHelper(db.ConnectionString, SQLEngine.MySQL, db.ConnectionString, SQLEngine.MySQL);
            var row = reader.customQuery("Tariff", new List<string> { "Floor", "IsPaid", "Door", "Fee", "Rate", "Day" }, new List<WhereObject>()).Rows[0];
            // Types must match as well as values. SMALLINT reads back as short and INT as int, so
            // (short)2 is needed. DayOfWeek.Friday is stored as 5, and BOOLEAN comes back as true,
            // not 1.
            Assert.Equal(new object[] { 3, true, (short)2, 12.5m, 0.25, 5 }, row.ItemArray);
        }

        [Fact]
        public void InsertRecordWritesEachRowAndHandsBackItsNewId()
        {
            var photo = new byte[] { 0, 39, 128, 255, 10 };
            // The apostrophe in O'Neil and the byte array check that values reach the row as
            // written and read back unchanged.
            var first = Insert(new Host { FirstName = "Ana", LastName = "O'Neil", PhotoImage = photo, CustomFieldId1 = 7, CustomFieldValue1 = "5th" });
            var second = Insert(new Host { FirstName = "Luis" });

            // In a fresh table the ids start at 1 and follow the order of insertion, each written
            // back into its own entity.
            Assert.Equal(1, first.HostId);
            Assert.Equal(2, second.HostId);
            var hosts = dbHelper.getMultipleRecord(new Host()).OrderBy(t => t.HostId).ToList();
            Assert.Equal(new[] { "Ana", "Luis" }, hosts.Select(t => t.FirstName));
            Assert.Equal("O'Neil", hosts[0].LastName);
            Assert.Equal(photo, hosts[0].PhotoImage);
            Assert.Equal(7, hosts[0].CustomFieldId1);
            Assert.Equal("5th", hosts[0].CustomFieldValue1);
            // Luis got only a first name, so unset reference properties read back as null.
            // CreationDateTime gets a value without one being set, and it is checked only to lie
            // within five minutes of now.
            Assert.Null(hosts[1].LastName);
            Assert.Null(hosts[1].PhotoImage);
            Assert.InRange(hosts[1].CreationDateTime, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
        }

        [Fact]
        public void AFailedCommandLeavesNoParameterBehindForTheNextOnes()
        {
            // Connecting fails here, and getRecord is expected to throw, not to return null.
            var missing = new DBHelper(TestDatabase.Server + "Database=tv_missing_database;", SQLEngine.MySQL);
            Assert.ThrowsAny<Exception>(() => missing.getRecord(new Host { HostId = 1 }));

            // This runs after the failure on purpose. The read, the insert and the read-back on
            // the good helper must each still succeed, so no parameter left from the failed
            // command may reach them.
            Assert.Null(dbHelper.getRecord(new Host { HostId = 1 }));
            Insert(new VisitReason { Reason = "Delivery", Language = "en" });
            Assert.Equal("Delivery", Assert.Single(dbHelper.getMultipleRecord(new VisitReason())).Reason);
        }

        [Fact]
        public void UpdateRecordChangesOnlyTheRowWithItsId()
        {
            var main = Insert(NewEntrance("Main"));
            Insert(NewEntrance("Garage"));

            // A text and a bool column both change; the Garage row must keep its values, as the
            // lists below check.
            main.EntranceName = "Lobby";
            main.IsRemoved = true;
            Assert.Equal(string.Empty, dbHelper.updateRecord(main));

            var entrances = dbHelper.getMultipleRecord(new Entrance()).OrderBy(t => t.EntranceId).ToList();
            Assert.Equal(new[] { "Lobby", "Garage" }, entrances.Select(t => t.EntranceName));
            Assert.Equal(new[] { true, false }, entrances.Select(t => t.IsRemoved));
        }

        [Fact]
        public void DeleteRecordRemovesOnlyTheRowWithItsKey()
        {
            Insert(NewEntrance("Main"));
            var garage = Insert(NewEntrance("Garage"));
            Insert(NewEntrance("Dock"));

            // Only garage's key is used; the rows inserted before and after it must remain in
            // order.
            Assert.Equal(string.Empty, dbHelper.deleteRecord(garage));

            Assert.Equal(new[] { "Main", "Dock" }, dbHelper.getMultipleRecord(new Entrance()).OrderBy(t => t.EntranceId).Select(t => t.EntranceName));
        }

        [Fact]
        public void GetRecordReadsTheRowWithTheKeyOrNull()
        {
            // Guard goes in first so getRecord has another row to pass over; its flags are the
            // opposite of Admin's.
            Insert(new Role { RoleName = "Guard", hostEnabled = true, reportEnabled = false, Language = "en" });
            var admin = Insert(new Role { RoleName = "Admin", hostEnabled = false, reportEnabled = true, checksum = "x1", Language = "en" });

            var role = dbHelper.getRecord(new Role { RoleId = admin.RoleId });

            Assert.Equal("Admin", role.RoleName);
            Assert.False(role.hostEnabled);
            Assert.True(role.reportEnabled);
            Assert.Equal("x1", role.checksum);
            // A key that no row has gives null rather than an exception.
            Assert.Null(dbHelper.getRecord(new Role { RoleId = 99 }));
        }

        [Fact]
        public void GetRecordOnAKeyOfTwoColumnsMatchesBoth()
        {
            Insert(new Visitor { FirstName = "Ana", DocTypeId = 1, DocNumber = "30111222" });
            Insert(new Visitor { FirstName = "Eva", DocTypeId = 2, DocNumber = "30111222", IsBlackListed = true });
            Insert(new Visitor { FirstName = "Leo", DocTypeId = 2, DocNumber = "40999888" });

            // Ana shares Eva's document number but has another type, and Leo shares Eva's type but
            // has another number, so only Eva matches both key columns.
            var visitor = dbHelper.getRecord(new Visitor { DocTypeId = 2, DocNumber = "30111222" });

            Assert.Equal("Eva", visitor.FirstName);
            Assert.True(visitor.IsBlackListed);
        }

        [Fact]
        public void GetMultipleRecordRunsTheStatementWithItsParameters()
        {
            // Seconds are included so the >= bound falls exactly on the second row.
            var from = new DateTime(2024, 3, 5, 14, 7, 9);
            Insert(new Attendance { VisitorId = 1, HostId = 2, CheckInDateTime = from.AddDays(-1) });
            Insert(new Attendance { VisitorId = 1, HostId = 3, CheckInDateTime = from });
            Insert(new Attendance { VisitorId = 1, HostId = 4, CheckInDateTime = from.AddHours(2) });
            Insert(new Attendance { VisitorId = 5, HostId = 2, CheckInDateTime = from.AddHours(2) });
            var parameters = new List<Parameter>
            {
                new Parameter { parameterName = "@VisitorId", parameterType = typeof(int), parameterValue = 1 },
                new Parameter { parameterName = "@From", parameterType = typeof(DateTime), parameterValue = from },
            };

            // Of the four rows, the one a day earlier fails the date and visitor 5's fails the id.
            // The rows at from (kept by >=) and two hours later remain, with hosts 3 and 4. Both
            // flags are false here; the stored-procedure call sets the second, and the third-party
            // read sets the last.
            var found = dbHelper.getMultipleRecord(new Attendance(), false, parameters,
                "SELECT * FROM Attendance WHERE VisitorId = @VisitorId AND CheckInDateTime >= @From", false);

            Assert.Equal(new[] { 3, 4 }, found.Select(t => t.HostId).OrderBy(t => t));
        }

        [Fact]
        public void GetMultipleRecordOnTheExternalConnectionReadsTheThirdPartyDatabase()
        {
            using (var attendance = new TestDatabase(attendance: true))
            {
                attendance.Execute("INSERT INTO Machines (ID, MachineAlias) VALUES (1, 'Front'), (2, 'Back');" +
                    "INSERT INTO acc_door (device_id, door_name) VALUES (1, 'Door 1'), (2, 'Door 2'), (2, 'Door 3');");
                var thirdParty = new DBHelper(db.ConnectionString, SQLEngine.MySQL, attendance.ConnectionString, SQLEngine.MySQL);

                // The statement carries a tab, CRLF breaks and trailing blank lines and must run
                // as written. The last argument true takes the rows from the attendance database,
                // joining each door to its machine.
                var doors = thirdParty.getMultipleRecord(new MachineDoor(), false, new List<Parameter>(),
                    "SELECT\tm.MachineAlias, ad.door_name\r\n FROM acc_door ad INNER JOIN Machines m ON m.ID = ad.device_id\r\n \r\n ", true);

                // MachineDoor's ToString is expected to join alias and door name with " -- ";
                // ordering by door name makes the comparison independent of row order.
                Assert.Equal(new[] { "Front -- Door 1", "Back -- Door 2", "Back -- Door 3" }, doors.OrderBy(t => t.door_name).Select(t => t.ToString()));
            }
        }

        [Fact]
        public void CustomQueryReadsTheThirdPartyRowsTheWhereObjectsSelect()
        {
            using (var attendance = new TestDatabase(attendance: true))
            {
                attendance.Execute("INSERT INTO USERINFO (USERID, Name, LastName, CardNo) VALUES (4, 'Eva', 'Paz', '100'), (9, 'Leo', 'Rey', '200'), (12, 'Eva', 'Sol', NULL);");
                var thirdParty = new DBHelper(db.ConnectionString, SQLEngine.MySQL, attendance.ConnectionString, SQLEngine.MySQL);
                // Names are given in another case than the table's, e.g. badgeNumber for
                // BadgeNumber and lastname for LastName. The query must still run, and DataRow's
                // name lookup falls back to a case-insensitive match.
                var columns = new List<string> { "USERID", "badgeNumber", "Name", "lastname", "CardNo" };

                // Each WhereObject holds the column, the operator, the value, its type and the
                // word joining it to the next one; the last one has an empty joiner.
                DataTable byId = thirdParty.customQuery("USERINFO", columns, new List<WhereObject> { new WhereObject("USERID", "=", 9, typeof(int), "") });
                // Name = 'Eva' AND USERID > 5: Eva has ids 4 and 12, so only 12 is left.
                DataTable byName = thirdParty.customQuery("USERINFO", columns, new List<WhereObject>
                {
                    new WhereObject("Name", "=", "Eva", typeof(string), "AND"),
                    new WhereObject("USERID", ">", 5, typeof(int), ""),
                });
                // No WhereObject means no condition, so all three users come back.
                DataTable all = thirdParty.customQuery("USERINFO", columns, new List<WhereObject>());

                Assert.Equal("Rey", byId.Rows.Cast<DataRow>().Single()["lastname"]);
                Assert.Equal(12, byName.Rows.Cast<DataRow>().Single()["USERID"]);
                Assert.Equal(3, all.Rows.Count);
            }
        }

        [Fact]
        public void StoredProcedureIsCalledWithItsParameters()
        {
            // The procedure's parameters are lang and fromId; the Parameter names below add an @
            // to them.
            db.Execute("CREATE PROCEDURE ReasonsByLanguage(IN lang VARCHAR(255), IN fromId INT) " +
                "SELECT * FROM VisitReason WHERE Language = lang AND VisitReasonId >= fromId");
            foreach (var reason in new[] { "Meeting:en", "Reunión:spa", "Delivery:en", "Interview:en" })
                Insert(new VisitReason { Reason = reason.Split(':')[0], Language = reason.Split(':')[1] });
            var parameters = new List<Parameter>
            {
                new Parameter { parameterName = "@lang", parameterType = typeof(string), parameterValue = "en" },
                new Parameter { parameterName = "@fromId", parameterType = typeof(int), parameterValue = 2 },
            };

            // The second argument true marks the name as a stored procedure. The ids run 1 to 4 in
            // insert order, so with en and 2, Meeting (id 1) fails the id and Reunión the
            // language. Delivery and Interview remain.
            var reasons = dbHelper.getMultipleRecord(new VisitReason(), true, parameters, "ReasonsByLanguage", false);

            Assert.Equal(new[] { "Delivery", "Interview" }, reasons.Select(t => t.Reason).OrderBy(t => t));
        }

        [Fact]
        public void TestConnectionIsEmptyOnAGoodConnectionAndTellsTheErrorOnARefusedOne()
        {
            // Same database but port 1, where the connection is expected to be refused; Connection
            // Timeout=5 bounds the wait.
            var refused = new DBHelper("Server=127.0.0.1;Port=1;Uid=torlavel;Pwd=torlavel;Database=" + db.Name + ";Connection Timeout=5;", SQLEngine.MySQL);

            // Checked both with the engine given and without one; each form must give an empty
            // string on success and error text when refused.
            Assert.Equal(string.Empty, dbHelper.testConnection(SQLEngine.MySQL));
            Assert.Equal(string.Empty, dbHelper.testConnection());
            Assert.NotEqual(string.Empty, refused.testConnection(SQLEngine.MySQL));
            Assert.NotEqual(string.Empty, refused.testConnection());
        }

        [Fact]
        public void DatesLongsAndNullsKeepTheirValuesBothWays()
        {
            var checkIn = new DateTime(2024, 3, 5, 14, 7, 9);
            // 20240305140709 is larger than int's 2147483647, so the key needs a 64-bit value to
            // read back unchanged.
            var open = Insert(new Attendance { VisitorId = 1, CheckInDateKey = 20240305140709L, CheckInDateTime = checkIn });
            var closed = Insert(new Attendance { VisitorId = 2, CheckInDateTime = checkIn, CheckOutDateTime = checkIn.AddMinutes(50).AddSeconds(3) });

            // This key is set only now, through updateRecord, so both the insert and the update
            // carry long values.
            closed.CheckOutDateKey = 20240305145712L;
            Assert.Equal(string.Empty, dbHelper.updateRecord(closed));

            var rows = dbHelper.getMultipleRecord(new Attendance()).OrderBy(t => t.AttendanceId).ToList();
            Assert.Equal(new[] { checkIn, checkIn }, rows.Select(t => t.CheckInDateTime));
            // The open visit's check-out stays null, while the closed one keeps its seconds:
            // 14:07:09 plus 50 minutes 3 seconds is 14:57:12.
            Assert.Null(rows[0].CheckOutDateTime);
            Assert.Equal(checkIn.AddMinutes(50).AddSeconds(3), rows[1].CheckOutDateTime);
            // closed never got a CheckInDateKey, so it reads back as 0.
            Assert.Equal(new[] { 20240305140709L, 0L }, rows.Select(t => t.CheckInDateKey));
            Assert.Equal(20240305145712L, rows[1].CheckOutDateKey);
        }
    }
}
