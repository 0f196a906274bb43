/*
 * Runs the program's static Helper calls against a MySQL-engine database built for each test, and
 * checks what they wrote straight in the tables through a separate DBHelper. xUnit makes a new
 * instance for every test, so the constructor resets Helper's main connection and engine before
 * each one. The third-party connection is set only by the tests that read the attendance schema,
 * which comes from a second TestDatabase. Failure paths swap the static connection to a database
 * name these tests never build. After that, the Helper calls are expected to answer false, null or
 * error text instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVel.Helper;

namespace TorlaVel.Tests.Core
{
    /// <summary>
    /// The program's Helper as the screens call it, on a fresh database made from the schema; Helper's
    /// static connection is pointed at it.
    /// </summary>
    public class HelperTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly DBHelper dbHelper;

        public HelperTests()
        {
            // This must run before any Helper call. Helper keeps the connection and engine in
            // statics, so otherwise the previous test's values would still be in use, and they
            // name a database that test has already disposed.
            Helper.ConnectionString = db.ConnectionString;
            Helper.SqlEngine = DBHelper.SQLEngine.MySQL;
            // A direct DBHelper on the same database, used to read back what Helper wrote without
            // going through Helper's own reads.
            dbHelper = new DBHelper(db.ConnectionString, DBHelper.SQLEngine.MySQL);
        }

        /// <summary>
        /// Helper's statics still name this database afterwards; the next test's constructor
        /// replaces them.
        /// </summary>
        public void Dispose() => db.Dispose();

        /// <summary>
        /// Keeps the test server's settings but names tv_missing_database, so the Helper calls
        /// after this in a test are expected to fail and to report it by their return value.
        /// </summary>
        private static void UseMissingDatabase() => Helper.ConnectionString = TestDatabase.Server + "Database=tv_missing_database;";

        /// <summary>
        /// The role id is stored on the user as given; LogUser's test passes 3 without inserting a
        /// role. InsertZkUser fills ZKUserId through the ref argument, which later checks compare
        /// with.
        /// </summary>
        private ZKUser NewUser(int roleId)
        {
            var user = new ZKUser { UserName = "ana", FirstName = "Ana", LastName = "Paz", RoleId = roleId, EncryptedPassword = Rijndael.Instance.Encrypt("pw") };
            Assert.True(InsertZkUser(ref user));
            return user;
        }

        // Each privilege and the role flag that grants it.
        private static readonly (Privilege privilege, string flag)[] Flags =
        {
            (Privilege.Host, "hostEnabled"), (Privilege.Entrance, "entranceEnabled"), (Privilege.VisitReason, "visitReasonEnabled"),
            (Privilege.Document, "documentEnabled"), (Privilege.Art, "artEnabled"), (Privilege.CustomFields, "customFieldEnabled"),
            (Privilege.Report, "reportEnabled"), (Privilege.ZkUser, "zkUserEnabled"), (Privilege.Database, "databaseEnabled"),
            (Privilege.UserRole, "userRoleEnabled"), (Privilege.Role, "roleEnabled"), (Privilege.User, "userEnabled"),
            (Privilege.Configuration, "configurationEnabled"), (Privilege.ThirdPartySync, "thirdPartySyncEnabled")
        };

        [Fact]
        public void UserWithAccessGrantsExactlyThePrivilegeItsRoleHolds()
        {
            // Fails when Privilege gains a member that Flags has no pair for, but only by
            // comparing counts. Each flag string must also match a Role property exactly:
            // GetProperty is case-sensitive and gives null for an unknown name, which then throws
            // at SetValue.
            Assert.Equal(Enum.GetValues(typeof(Privilege)).Length, Flags.Length);
            // For each of the 14 flags, a role with only that flag set and a user in it are
            // inserted. Then all 14 privileges are asked for, and only the matching one may be
            // granted: 196 checks in all. Earlier rounds' roles and users stay in the database, so
            // each round also shows the lookup follows this user's own role.
            foreach (var (privilege, flag) in Flags)
            {
                var role = new Role { RoleName = flag };
                typeof(Role).GetProperty(flag).SetValue(role, true);
                Assert.True(InsertRole(ref role));
                ZKUser user = NewUser(role.RoleId);

                foreach (var other in Flags)
                    Assert.True(userWithAccess(user, other.privilege) == (other.privilege == privilege), flag + " / " + other.privilege);
            }
        }

        [Fact]
        public void UserWithAccessDeniesWhenTheRoleIsMissingOrTheDatabaseFails()
        {
            var role = new Role { RoleName = "all" };
            // Every flag is set, so each denial below comes from the missing role, the unknown
            // privilege or the failing connection, not from the flags.
            foreach (var (_, flag) in Flags) typeof(Role).GetProperty(flag).SetValue(role, true);
            Assert.True(InsertRole(ref role));
            ZKUser user = NewUser(role.RoleId);
            Assert.True(userWithAccess(user, Privilege.Report));

            // One more than the id the role just inserted received, which no role row holds yet,
            // so Report is expected to be denied for this user.
            Assert.False(userWithAccess(NewUser(role.RoleId + 1), Privilege.Report));
            // A number cast to the enum that matches no pair in Flags; it is expected to be denied
            // even for a role holding everything.
            Assert.False(userWithAccess(user, (Privilege)99));
            // The same user and privilege granted above are expected to be denied once the
            // connection fails, rather than to throw.
            UseMissingDatabase();
            Assert.False(userWithAccess(user, Privilege.Report));
        }

        [Fact]
        public void LogUserRecordsTheLoginWithTheUsersRoleAndEntrance()
        {
            var entrance = new Entrance { EntranceName = "Main", Language = "en" };
            Assert.True(InsertEntrance(ref entrance));
            // Role 3 is never inserted; the login row is expected to copy the role id from the
            // user as it stands.
            ZKUser user = NewUser(3);

            Assert.True(logUser(user, entrance));

            // Assert.Single also checks that the one call wrote exactly one login row.
            ZKUserLogin login = Assert.Single(dbHelper.getMultipleRecord(new ZKUserLogin()));
            Assert.Equal(user.ZKUserId, login.ZKUserId);
            Assert.Equal(3, login.RoleId);
            Assert.Equal(entrance.EntranceId, login.EntranceId);
            Assert.Equal((int)EventType.Login, login.EventTypeId);

            // A failed write makes logUser return false.
            UseMissingDatabase();
            Assert.False(logUser(user, entrance));
        }

        [Fact]
        public void SystemParameterIsSavedReadBackAndTheNewestValueWins()
        {
            // The second argument becomes IsDisplayed, as the tuple below checks, and the value is
            // stored under group COMPANY and name NAME.
            Assert.True(SetCompanyName("ACME", true));
            SystemParameter saved = GetCompanyName();
            Assert.Equal(("COMPANY", "NAME", "ACME", true), (saved.ParameterGroup, saved.ParameterName, saved.ParameterValue, saved.IsDisplayed));

            // Same value, other visibility: the stored row is edited in place.
            Assert.True(SetCompanyName("ACME", false));
            // Both reads go to the database again, so the id and flag come from the stored row,
            // not from saved.
            Assert.Equal((saved.SystemParameterId, false), (GetCompanyName().SystemParameterId, GetCompanyName().IsDisplayed));
            Assert.Single(GetSystemParameterList("COMPANY", "NAME"));

            // A new value is a new row, and reads return it.
            Assert.True(SetCompanyName("Other", true));
            Assert.Equal("Other", GetCompanyName().ParameterValue);
            // The edited ACME row and the new Other row; reads are expected to pick the later one.
            Assert.Equal(2, GetSystemParameterList("COMPANY", "NAME").Count);

            // An empty value is never written.
            Assert.True(SetCompanyName(null, false));
            Assert.Equal(2, GetSystemParameterList("COMPANY", "NAME").Count);
            // No printer parameter was ever written, so its read gives null.
            Assert.Null(GetPrinterIP());

            UseMissingDatabase();
            // A failed read gives null, the same as a missing parameter.
            Assert.Null(GetCompanyName());
        }

        [Fact]
        public void ConnectionStringIsBuiltInTheFormItsPartsAreReadFrom()
        {
            // For MSSQLServer each part is expected to come back unchanged through its own getter.
            string sqlServer = setConnectionString("MSSQLServer", "srv", "tv", "sa", "pw");
            Assert.Equal(("srv", "tv", "sa", "pw"), (GetServer(sqlServer), GetDatabase(sqlServer), GetUserName(sqlServer), GetPassword(sqlServer)));

            // For MSAccess the file path fills the server slot and the password is kept. Database
            // and user name go in empty, and GetDatabase must give an empty string back, not null.
            string access = setConnectionString("MSAccess", @"C:\data\tv.mdb", "", "", "secret");
            Assert.Equal((@"C:\data\tv.mdb", "", "secret"), (GetServer(access), GetDatabase(access), GetPassword(access)));
        }

        [Fact]
        public void TestConnectionWantsTheProgramsTablesOnlyOnTheMainDatabase()
        {
            // An empty string means success and anything else is error text. True is used for the
            // attendance database, where the program's tables are not required. With false, the
            // same database is expected to fail.
            Assert.Equal(string.Empty, testConnection(db.ConnectionString, "MySQL", false));

            using (var attendance = new TestDatabase(attendance: true))
            {
                Assert.Equal(string.Empty, testConnection(attendance.ConnectionString, "MySQL", true));
                Assert.NotEqual(string.Empty, testConnection(attendance.ConnectionString, "MySQL", false));
            }

            // A database that does not exist fails even without the table check. An engine name
            // outside the known ones fails even on a good database.
            Assert.NotEqual(string.Empty, testConnection(TestDatabase.Server + "Database=tv_missing_database;", "MySQL", true));
            Assert.NotEqual(string.Empty, testConnection(db.ConnectionString, "Paradox", false));
        }

        [Fact]
        public void SavedConnectionIsStoredEncryptedAndUsedFromThenOn()
        {
            // Connections are saved to the config file beside the assembly that holds Helper. Its
            // text is kept so the finally block can restore it whatever happens.
            string configFile = Assembly.GetAssembly(typeof(Helper)).Location + ".config";
            string original = File.ReadAllText(configFile);
            try
            {
                // Saving with true is checked against the third-party side: Helper's third-party
                // string and engine take the new values, and the ThirdParty entry gives the string
                // back.
                Assert.Equal(string.Empty, SaveConnectionstring(db.ConnectionString, "MySQL", true));

                Assert.Equal((db.ConnectionString, DBHelper.SQLEngine.MySQL), (Helper.ConnectionStringThirdParty, getEngine(true)));
                Assert.Equal(db.ConnectionString, GetConnectionStringByName("ThirdParty"));
                // The database name must not appear in the file's text, so the string is not
                // stored in plain form.
                Assert.DoesNotContain(db.Name, File.ReadAllText(configFile));

                // An unknown engine is refused with error text, and the main connection must stay
                // as the constructor set it.
                Assert.NotEqual(string.Empty, SaveConnectionstring(db.ConnectionString, "Paradox", false));
                Assert.Equal(db.ConnectionString, Helper.ConnectionString);
            }
            finally
            {
                // Puts the config text back, so later tests and runs start from the original
                // connections.
                File.WriteAllText(configFile, original);
            }
        }

        [Fact]
        public void ApplicationVersionMustMatchTheDatabases()
        {
            // The schema script seeds the version row with the program's version.
            Version version = typeof(Helper).Assembly.GetName().Version;
            // While the stored version matches, the assembly's major number is expected back.
            Assert.Equal(version.Major, getApplicationVersion());

            SystemParameter stored = GetSystemParameter("APPLICATION", "VERSION");

            // Only the minor part is raised, e.g. 3.4 becomes "3.5"; that mismatch alone must give
            // -1.
            stored.ParameterValue = new Version(version.Major, version.Minor + 1).ToString();
            Assert.True(UpdateSystemParameter(stored));
            Assert.Equal(-1, getApplicationVersion());
        }

        [Fact]
        public void DayListKeepsTodaysVisitWhoseHostIsGone()
        {
            // HostId 99 names no host row, and the check-in is now, so the visit belongs to today.
            // The list must keep it and build the name from first and last name with a space, "Luz
            // Gil".
            var luz = new Visitor { FirstName = "Luz", LastName = "Gil" };
            Assert.True(InsertVisitor(ref luz));
            var visit = new Attendance { VisitorId = luz.VisitorId, HostId = 99, CheckInDateTime = DateTime.Now };
            Assert.True(InsertAttendance(ref visit));

            Assert.Equal("Luz Gil", Assert.Single(getAttendanceDayList()).VisitorName);
        }

        [Fact]
        public void ThirdPartyUserIsNullWhenNoneHasTheIdOrTheReadFails()
        {
            using (var attendance = new TestDatabase(attendance: true))
            {
                // The third-party connection and engine are statics too. Only the tests that need
                // them set them, and they stay set afterwards.
                Helper.ConnectionStringThirdParty = attendance.ConnectionString;
                Helper.sqlEngineThirdParty = DBHelper.SQLEngine.MySQL;
                // The attendance schema is empty here, so no USERINFO row has id 7.
                Assert.Null(getThirdPartyUser(7));
            }
            // The engine set above is kept; only the connection moves to a missing database, and
            // the read must give null rather than throw.
            Helper.ConnectionStringThirdParty = TestDatabase.Server + "Database=tv_missing_database;";
            Assert.Null(getThirdPartyUser(7));
        }

        [Fact]
        public void EntranceMachineIsNotSavedWhenItsStoredMappingsCannotBeRead()
        {
            // With the connection failing, the stored mappings cannot be read, and the link is
            // expected not to be saved, with false returned.
            UseMissingDatabase();
            var link = new EntranceMachineDoor { EntranceId = 1, MachineAlias = "M1", door_name = "Door 1" };
            Assert.False(InsertOrUpdateEntranceMachine(ref link));
        }

        [Fact]
        public void SyncedAttendanceLeavesAVisitWhoseBadgeWasReadOnlyBeforeItsCheckIn()
        {
            // Vic's visit, open since 08:00, reaches the reads back to then; Ivo checked in at 09:00
            // with a badge that an earlier holder took in and out before that.
            db.Execute(@"INSERT INTO Entrance (EntranceName, IsRemoved) VALUES ('Main', 0);
                INSERT INTO EntranceMachineDoor (EntranceId, MachineAlias, door_name, IsEntrance, IsDropBox) VALUES (1, 'M1', 'Door 1', 1, 0);
                INSERT INTO CardCode (CardCodeValue, extUserId) VALUES ('V001', '104'), ('V002', '107');
                INSERT INTO Attendance (VisitorId, CardCodeId, EntranceId, CheckInDateKey, CheckInDateTime) VALUES
                (1, 1, 1, 202405020800, '2024-05-02 08:00'), (2, 2, 1, 202405020900, '2024-05-02 09:00');");
            using (var attendance = new TestDatabase(attendance: true))
            {
                Helper.ConnectionStringThirdParty = attendance.ConnectionString;
                Helper.sqlEngineThirdParty = DBHelper.SQLEngine.MySQL;
                // USERID 7 carries BadgeNumber 107, the extUserId of card V002 that visit 2 holds.
                // Its CHECKINOUT rows, 08:05 in and 08:30 out, are both earlier than that visit's
                // 09:00 check-in.
                attendance.Execute(@"INSERT INTO USERINFO (USERID, BadgeNumber) VALUES (7, '107');
                    INSERT INTO Machines (ID, MachineNumber, MachineAlias) VALUES (1, 1, 'M1');
                    INSERT INTO acc_monitor_log (id, device_id, device_name, event_point_name) VALUES (1, 1, 'M1', 'Door 1'), (2, 1, 'M1', 'Door 1');
                    INSERT INTO CHECKINOUT (LOGID, USERID, CHECKTIME, CHECKTYPE) VALUES (1, 7, '2024-05-02 08:05', 'I'), (2, 7, '2024-05-02 08:30', 'O');");

                // Expected empty for two reasons. Badge 107's reads fall before visit 2 began.
                // Card V001 (extUserId 104) has no third-party user, so visit 1 gets no reads
                // although it reaches back to 08:00.
                Assert.Empty(SyncedAttendance());
            }
        }

        [Fact]
        public void CheckLicenseRefusesAFolderWithoutAValidLicence()
        {
            // A new temporary folder with a unique name, so it holds no licence file; the finally
            // block deletes it even when the assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "tv_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Both paths are the same empty folder; checkLicense must answer false rather than
                // throw.
                Assert.False(checkLicense(folder, folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
