using System;
using System.Collections.Generic;
using System.Linq;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVel.Helper;

namespace TorlaVel.Tests.Import
{
    /// <summary>
    /// The import from the attendance system: Helper's main connection on a fresh program database, its
    /// third-party connection on a fresh database of the attendance stand-in. The import windows' view
    /// models name WPF types, so their steps are taken here through the Helper members they call, in
    /// their order.
    /// </summary>
    public class ImportTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly TestDatabase attendance = new TestDatabase(attendance: true);

        public ImportTests()
        {
            Helper.ConnectionString = db.ConnectionString;
            Helper.SqlEngine = DBHelper.SQLEngine.MySQL;
            Helper.ConnectionStringThirdParty = attendance.ConnectionString;
            Helper.sqlEngineThirdParty = DBHelper.SQLEngine.MySQL;
            // A root, four departments under it (visitors are code 100, the building code 1) and one a level deeper.
            attendance.Execute(@"INSERT INTO DEPARTMENTS (DEPTID, DEPTNAME, SUPDEPTID, code) VALUES
                (1, 'Company', 0, '0'), (2, 'Sales', 1, 'S'), (3, 'Plant', 1, 'P'), (4, 'Visitors', 1, '100'), (5, 'Building', 1, '1'), (6, 'Team', 2, 'T');
                INSERT INTO USERINFO (USERID, BadgeNumber, Name, LastName, CardNo, DEFAULTDEPTID, OPHONE) VALUES
                (1, '101', 'Ana', 'Paz', 'C1', 2, '555-1'), (2, '102', 'Luis', 'Gil', 'C2', 2, '555-2'), (3, '103', 'Eva', 'Sol', 'C3', 3, '555-3'),
                (4, '104', 'Vic', 'Ro', 'C4', 4, NULL), (5, '105', 'Leo', 'Mar', 'C5', 6, NULL), (6, '106', 'Bea', 'Luz', 'C6', 5, NULL), (7, '107', 'Ivo', 'Paz', 'C7', 4, NULL);");
        }

        public void Dispose()
        {
            attendance.Dispose();
            db.Dispose();
        }

        // ThirdPartySyncHostViewModel for one selected department: loadUserInfo (users of it not yet a
        // host by name), syncData (each user as a host of that company), AddRecord (hosts not yet there).
        private static int ImportHosts(Departments department)
        {
            List<Host> hosts = getHostList();
            List<UserInfo> users = getUserInfoList().Where(t => !hosts.Any(x => x.FirstName == t.Name && x.LastName == t.LastName))
                .Where(t => t.DEFAULTDEPTID == department.DEPTID).ToList();
            foreach (UserInfo user in users)
            {
                var host = new Host { FirstName = user.Name, LastName = user.LastName, PhoneNumber = user.OPHONE, Company = department.DEPTNAME };
                Assert.True(InsertHost(ref host));
            }
            return users.Count;
        }

        [Fact]
        public void HostsAreImportedFromTheUsersOfEachDepartmentOnce()
        {
            List<Departments> departments = getDepartmentList();
            Assert.Equal(new[] { "Company", "Sales", "Plant", "Visitors", "Building" }, departments.Select(t => t.DEPTNAME));

            Assert.Equal(2, ImportHosts(departments[1]));
            Assert.Equal(1, ImportHosts(departments[2]));
            Assert.Equal(new[] { "Ana Paz Sales 555-1", "Luis Gil Sales 555-2", "Eva Sol Plant 555-3" },
                getHostList().Select(t => $"{t.FirstName} {t.LastName} {t.Company} {t.PhoneNumber}"));

            // A second import finds every user of the department already a host.
            Assert.Equal(0, ImportHosts(departments[1]));
            Assert.Equal(3, getHostList().Count);
        }

        [Fact]
        public void VisitorCardsAreImportedFromTheVisitorDepartmentOnce()
        {
            // ThirdPartySyncViewModel: users of the department coded 100 not yet on a card (by badge),
            // numbered from 1 with as many digits as the upper end (101) has.
            int ImportCards()
            {
                Departments visitors = getDepartmentList().First(t => t.code == "100");
                List<string> importedUser = getCardCodeList().Select(t => t.extUserId).ToList();
                List<UserInfo> users = getUserInfoList().Where(t => !importedUser.Any(x => x == t.BadgeNumber) && t.DEFAULTDEPTID == visitors.DEPTID).ToList();
                int num = 1;
                foreach (UserInfo user in users)
                {
                    var cardCode = new CardCode { CardCodeValue = "V" + num++.ToString().PadLeft(3, '0'), extUserId = user.BadgeNumber, FirstName = user.Name, LastName = user.LastName };
                    Assert.True(InsertCardCode(ref cardCode));
                }
                return users.Count;
            }

            Assert.Equal(2, ImportCards());
            Assert.Equal(new[] { "V001 104 Vic Ro", "V002 107 Ivo Paz" },
                getCardCodeList().Select(t => $"{t.CardCodeValue} {t.extUserId} {t.FirstName} {t.LastName}"));
            Assert.Equal(0, ImportCards());
        }

        [Fact]
        public void AttendanceSystemThatCannotBeReadAnswersNullOrEmptyAsEachReadSays()
        {
            Helper.ConnectionStringThirdParty = System.Text.RegularExpressions.Regex.Replace(TestDatabase.Server, @"Port=\d+", "Port=1") + "Database=tv_missing;";
            Assert.Null(getUserInfoList());
            Assert.Null(getDepartmentList());
            Assert.Empty(getThirdPartyUsers());
            Assert.Empty(getCheckinOutDoorList(new DateTime(2024, 5, 2)));

            // No connection set: nothing to read, which is not an error.
            Helper.ConnectionStringThirdParty = string.Empty;
            Assert.Empty(getUserInfoList());
            Assert.Empty(getDepartmentList());

            // Departments without a root: none to list.
            Helper.ConnectionStringThirdParty = attendance.ConnectionString;
            attendance.Execute("UPDATE DEPARTMENTS SET SUPDEPTID = 1 WHERE DEPTID = 1");
            Assert.Null(getDepartmentList());
        }

        [Fact]
        public void ThirdPartyUsersAreReadWithTheirColumns()
        {
            CardCode cardCode = getThirdPartyUser(3);
            Assert.Equal(("3", "Eva", "Sol"), (cardCode.extUserId, cardCode.FirstName, cardCode.LastName));

            List<ThirdParty> users = getThirdPartyUsers();
            Assert.Equal(7, users.Count);
            ThirdParty first = users[0];
            Assert.Equal(new[] { "extUserId", "USERID", "1", "FirstName", "Name", "Ana", "LastName", "lastname", "Paz", "CardNumber", "CardNo", "C1" },
                new[] { first.fieldName1, first.fieldName1Ext, first.fieldName1ExtValue, first.fieldName2, first.fieldName2Ext, first.fieldName2ExtValue,
                    first.fieldName3, first.fieldName3Ext, first.fieldName3ExtValue, first.fieldName4, first.fieldName4Ext, first.fieldName4ExtValue });
        }

        [Fact]
        public void SyncedAttendanceTakesTheVisitsWithPairedReadsAtTheirEntranceDoor()
        {
            db.Execute(@"INSERT INTO Entrance (EntranceName, IsRemoved) VALUES ('Main', 0), ('Side', 0);
                INSERT INTO EntranceMachineDoor (EntranceId, MachineAlias, door_name, IsEntrance, IsDropBox) VALUES (1, 'M1', 'Door 1', 1, 0);
                INSERT INTO Visitor (FirstName) VALUES ('Vic'), ('Ivo'), ('Noa'), ('Sid');
                INSERT INTO CardCode (CardCodeValue, extUserId) VALUES ('V001', '104'), ('V002', '107'), ('V003', '101');
                INSERT INTO Attendance (VisitorId, CardCodeId, EntranceId, CheckInDateKey, CheckInDateTime) VALUES
                (1, 1, 1, 202405020800, '2024-05-02 08:00'), (2, 2, 1, 202405020900, '2024-05-02 09:00'), (3, NULL, 1, 202405020830, '2024-05-02 08:30'),
                (4, 3, 2, 202405020810, '2024-05-02 08:10');");
            // Vic in and out at the entrance door; Ivo in only, his earlier read comes before the oldest open
            // visit; Noa has no card and Sid came in at an entrance with no door machine: both stay open.
            attendance.Execute(@"INSERT INTO Machines (ID, MachineNumber, MachineAlias) VALUES (1, 1, 'M1');
                INSERT INTO acc_monitor_log (id, device_id, device_name, event_point_name) VALUES (1, 1, 'M1', 'Door 1'), (2, 1, 'M1', 'Door 1'), (3, 1, 'M1', 'Door 1'), (4, 1, 'M1', 'Door 1');
                INSERT INTO CHECKINOUT (LOGID, USERID, CHECKTIME, CHECKTYPE) VALUES
                (1, 4, '2024-05-02 08:05', 'I'), (2, 4, '2024-05-02 10:30', 'O'), (3, 7, '2024-05-02 09:05', 'I'), (4, 7, '2024-05-02 07:00', 'I');");

            // The exit-door and drop-box passes read getCheckinOutDoorList, whose SQL Server join MariaDB
            // doesn't run; the entrance pass is the one returned. Closing needs the WPF language texts, so
            // the rows it is handed are the ones checked.
            Attendance closed = Assert.Single(SyncedAttendance());
            Assert.Equal((1, new DateTime(2024, 5, 2, 10, 30, 0), 202405021030L), (closed.AttendanceId, closed.CheckOutDateTime.Value, closed.CheckOutDateKey));
        }
    }
}
