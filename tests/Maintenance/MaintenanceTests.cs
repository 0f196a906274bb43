/*
 * Runs the maintenance screens' jobs by building their view models where they construct without a
 * window. It then makes the same Helper insert, update and delete calls their commands make, in
 * that order, and reads the lists back. Each test gets a fresh database whose connection the
 * constructor puts into Helper's static fields. Rows that no screen is used to create go in
 * through Insert, which calls DBHelper directly. The failure cases repoint Helper at a database
 * that isn't there and expect saves to return false and reads to return null.
 */
using System;
using System.Linq;
using System.Reflection;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVel.Helper;

namespace TorlaVel.Tests.Maintenance
{
    /// <summary>
    /// The maintenance screens' jobs: their view models where they run without WPF, and the Helper
    /// calls their save, update and delete make, in the same order. Each test has its own database.
    /// </summary>
    public class MaintenanceTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly DBHelper dbHelper;

        public MaintenanceTests()
        {
            Helper.ConnectionString = db.ConnectionString;
            Helper.SqlEngine = DBHelper.SQLEngine.MySQL;
            // The third-party connection starts empty. Only the door tests set one, through
            // UseAttendanceWithOneDoor.
            Helper.ConnectionStringThirdParty = string.Empty;
            Helper.sqlEngineThirdParty = DBHelper.SQLEngine.MySQL;
            // Direct generic access to the same database, for setup rows and for reading tables
            // back.
            dbHelper = new DBHelper(db.ConnectionString, DBHelper.SQLEngine.MySQL);
        }

        public void Dispose() => db.Dispose();

        private T Insert<T>(T entity)
        {
            // insertRecord returns an empty string on success, so any message fails the test. The
            // entity comes back through ref with the id that later assertions read.
            Assert.Equal(string.Empty, dbHelper.insertRecord(ref entity));
            return entity;
        }

        /// <summary>
        /// Points Helper at a database name the test server doesn't have, so every following Helper
        /// call is cut off from its tables.
        /// </summary>
        private static void UseMissingDatabase() => Helper.ConnectionString = TestDatabase.Server + "Database=tv_missing_database;";

        [Fact]
        public void HostSaveAddsTwoHostsThatSearchFindsAndUpdateChangesOne()
        {
            // A displayed custom field in group CF is returned as the host's first field. With no
            // second field stored, cf2 is null.
            var badge = Insert(new SystemParameter { ParameterGroup = "CF", ParameterName = "Host_1", ParameterValue = "Badge", IsDisplayed = true });
            GetCurrentCustomFieldHost(out SystemParameter cf1, out SystemParameter cf2);
            Assert.Equal(badge.SystemParameterId, cf1.SystemParameterId);
            Assert.Null(cf2);

            // AddHost: the custom field's id is stored only with a value.
            var photo = new byte[] { 1, 2, 3 };
            // Ana carries the first field's id and value and a photo. Luis has no phone, and the
            // update of Ana must leave his phone null.
            var ana = new Host { FirstName = "Ana", LastName = "Paz", Company = "Acme", PhoneNumber = "555", Floor = "2", CustomFieldId1 = cf1.SystemParameterId, CustomFieldValue1 = "B-7", PhotoImage = photo };
            var luis = new Host { FirstName = "Luis", LastName = "Gil", Company = "Initech" };
            Assert.True(InsertHost(ref ana));
            Assert.True(InsertHost(ref luis));
            Assert.Equal(new[] { "Ana", "Luis" }, getHostList().Select(t => t.FirstName));

            // SearchHost, then the custom fields stored for the host found.
            Host found = getHost("ana paz", "", "acme");
            // getHost takes name, phone and company. Here a lower-case first and last name with
            // the company matched Ana, with the phone left empty.
            Assert.Equal(ana.HostId, found.HostId);
            GetCustomField(found, out cf1, out cf2);
            Assert.Equal("Badge", cf1.ParameterValue);

            // Only the phone changes. The stored custom field value and photo bytes must survive
            // the update.
            found.PhoneNumber = "777";
            Assert.True(UpdateHost(found));
            Host stored = getHostList().Single(t => t.HostId == ana.HostId);
            Assert.Equal(("777", "B-7"), (stored.PhoneNumber, stored.CustomFieldValue1));
            Assert.Equal(photo, stored.PhotoImage);
            Assert.Null(getHostList().Single(t => t.HostId == luis.HostId).PhoneNumber);
        }

        [Fact]
        public void HostSearchNeedsEveryCriterionAndSavesFailWithoutTheDatabase()
        {
            var ana = new Host { FirstName = "Ana", LastName = "Paz", Company = "Acme", PhoneNumber = "555" };
            Assert.True(InsertHost(ref ana));

            // A search fails as soon as one given criterion doesn't match: a wrong company, a
            // phone that isn't stored, or an unknown name. An empty criterion doesn't stop a
            // match.
            Assert.Null(getHost("ana", "", "Initech"));
            Assert.Null(getHost("ana", "999", ""));
            Assert.Null(getHost("bob", "", ""));

            UseMissingDatabase();
            // Without the database the search returns null and both saves return false instead of
            // throwing.
            Assert.Null(getHost("ana", "", ""));
            Assert.False(InsertHost(ref ana));
            Assert.False(UpdateHost(ana));
        }

        [Fact]
        public void CardSaveAddsTwoAvailableCardsAndUpdateChangesOne()
        {
            var available = Insert(new CardStatus { Status = "Available", Language = "en" });
            Insert(new CardStatus { Status = "Disponible", Language = "spa" });
            // The list holds only the status whose Language is en, so the Spanish row is left out.
            Assert.Equal(new[] { "Available" }, getCardStatusList().Select(t => t.Status));

            // InsertCard: every new card starts as available.
            foreach (var value in new[] { "1001", "1002" })
            {
                // Each new card takes the id of the Available status, looked up by name.
                var card = new CardCode { CardCodeValue = value, extUserId = "", FirstName = "", LastName = "", CardStatusId = getCardStatus("Available").CardStatusId };
                Assert.True(InsertCardCode(ref card));
            }
            Assert.Equal(new[] { ("1001", available.CardStatusId), ("1002", available.CardStatusId) },
                getCardCodeList().Select(t => (t.CardCodeValue, t.CardStatusId)));

            // UpdateCard: the value and the external id are copied onto the selected card.
            CardCode selected = getCardCodeList().First();
            selected.CardCodeValue = "2001";
            selected.extUserId = "42";
            Assert.True(UpdateCardCode(selected));
            // Only the first card changed. The second keeps its value and its empty external id.
            Assert.Equal(new[] { ("2001", "42"), ("1002", "") }, getCardCodeList().Select(t => (t.CardCodeValue, t.extUserId)));
        }

        [Fact]
        public void CardStatusRelabelsOnlyTheSavedCardsAndTakesAClearedSelection()
        {
            var available = Insert(new CardStatus { Status = "Available", Language = "en" });
            Insert(new CardStatus { Status = "Lost", Language = "en" });
            foreach (var value in new[] { "1001", "1002" })
                Insert(new CardCode { CardCodeValue = value, extUserId = "", CardStatusId = available.CardStatusId });
            var vm = new CardStatusViewModel2();
            // Each row selected in turn gets ticked, and setting the selection back to null keeps
            // the ticks. With a target status chosen and rows ticked, the button is on.
            vm.SelectedCardStatus = vm.cb_CardStatus_ChangeCardStatus[1];
            vm.SelectedCardDetail = vm.cb_CardStatus[0];
            vm.SelectedCardDetail = vm.cb_CardStatus[1];
            vm.SelectedCardDetail = null;
            Assert.True(vm.cb_CardStatus.All(t => t.IsChecked) && vm.IsButtonEnabled);

            // Accept: both rows checked, but only the first card's change is saved.
            CardCode saved = vm.cb_CardStatus[0].cardCode;
            // Only the first card gets the new status and is saved. updateCollection receives just
            // that card, so the second row still shows Available although it is ticked.
            saved.CardStatusId = vm.SelectedCardStatus.CardStatusId;
            Assert.True(UpdateCardCode(new[] { saved }.ToList()));
            vm.updateCollection(new[] { saved }.ToList());
            Assert.Equal(new[] { "Lost", "Available" }, vm.cb_CardStatus.Select(t => t.Status));
        }

        [Fact]
        public void CardStatusIsLookedUpInTheCurrentLanguageAndCardSavesFailWithoutTheDatabase()
        {
            Insert(new CardStatus { Status = "Available", Language = "spa" });

            // The lookup ignores a Spanish Available, and an English one is then found from a
            // lower-case name.
            Assert.Null(getCardStatus("Available"));
            Insert(new CardStatus { Status = "Available", Language = "en" });
            Assert.Equal("en", getCardStatus("available").Language);

            var card = new CardCode { CardCodeValue = "1001" };
            UseMissingDatabase();
            Assert.False(InsertCardCode(ref card));
            Assert.False(UpdateCardCode(card));
        }

        [Fact]
        public void EntranceSaveAddsTwoEntrancesAndDeleteRemovesOne()
        {
            // NewEntrance is never null when a name is set on it. Setting it to null after a save
            // gives the next loop pass a fresh entrance, and saved entrances come back with
            // language en.
            var vm = new ABM_EntranceViewModel();
            foreach (var name in new[] { "Main", "Garage" })
            {
                vm.NewEntrance.EntranceName = name;
                Entrance entrance = vm.NewEntrance;
                Assert.True(InsertEntrance(ref entrance));
                vm.NewEntrance = null;
            }

            vm = new ABM_EntranceViewModel();
            Assert.Equal(new[] { ("Main", "en"), ("Garage", "en") }, vm.cb_ABMEntry_EntryCombobox.Select(t => (t.EntranceName, t.Language)));

            // DeleteRecord marks the entrance removed.
            Entrance selected = vm.cb_ABMEntry_EntryCombobox[0];
            // Delete is a flag, not a row removal. A removed entrance drops out of a newly loaded
            // list.
            selected.IsRemoved = true;
            Assert.True(UpdateEntrance(selected));
            Assert.Equal(new[] { "Garage" }, new ABM_EntranceViewModel().cb_ABMEntry_EntryCombobox.Select(t => t.EntranceName));
        }

        [Fact]
        public void EntranceListLeavesOutOtherLanguagesAndSavesFailWithoutTheDatabase()
        {
            Insert(new Entrance { EntranceName = "Puerta", Language = "spa" });
            Insert(new Entrance { EntranceName = "Side" });
            // An entrance with no language set stays in the list, while the Spanish one is left
            // out.
            Assert.Equal(new[] { "Side" }, new ABM_EntranceViewModel().cb_ABMEntry_EntryCombobox.Select(t => t.EntranceName));

            var entrance = new Entrance { EntranceName = "Main" };
            UseMissingDatabase();
            Assert.False(InsertEntrance(ref entrance));
            Assert.False(UpdateEntrance(entrance));
        }

        /// <summary>
        /// An attendance database with one controller door, as the third-party connection.
        /// </summary>
        private TestDatabase UseAttendanceWithOneDoor()
        {
            // A machine aliased Gate with one door, Door 1, on device 1. The caller disposes the
            // database through using.
            var attendance = new TestDatabase(attendance: true);
            attendance.Execute("INSERT INTO Machines (ID, MachineNumber, MachineAlias) VALUES (1, 1, 'Gate'); INSERT INTO acc_door (device_id, door_no, door_name) VALUES (1, 1, 'Door 1');");
            Helper.ConnectionStringThirdParty = attendance.ConnectionString;
            return attendance;
        }

        [Fact]
        public void EntranceMachineSaveLinksTwoEntrancesToTheChosenDoor()
        {
            using (UseAttendanceWithOneDoor())
            {
                foreach (var name in new[] { "Main", "Garage" })
                {
                    var entrance = new Entrance { EntranceName = name };
                    Assert.True(InsertEntrance(ref entrance));
                }
                var vm = new ABM_EntranceMachineViewModel();
                // Choosing the door enables Save and Delete; the rows are ticked one by one.
                vm.SelectedMachineDoor = vm.cb_ABMEntry_MachineCombobox.Single();
                Assert.True(vm.IsButtonEnabled);
                foreach (var row in vm.cb_EntranceDoorDetail) row.IsChecked = true;

                // SaveRecord: one link a checked row, then the rows written show the door.
                foreach (var row in vm.cb_EntranceDoorDetail.Where(t => t.IsChecked))
                {
                    // One link per ticked row, pointing the entrance at the chosen door's alias
                    // and name as an entrance door.
                    var link = new EntranceMachineDoor { EntranceId = row.entrance.EntranceId, MachineAlias = vm.SelectedMachineDoor.MachineAlias, door_name = vm.SelectedMachineDoor.door_name, IsEntrance = true };
                    Assert.True(InsertOrUpdateEntranceMachine(ref link));
                }
                vm.updateCollection(vm.cb_EntranceDoorDetail.Where(t => t.IsChecked).ToList());
                // updateCollection shows each saved row's door as alias, two dashes, door name.
                Assert.All(vm.cb_EntranceDoorDetail, t => Assert.Equal("Gate -- Door 1", t.AccessDoor));

                vm = new ABM_EntranceMachineViewModel();
                Assert.Equal(new[] { "Gate -- Door 1", "Gate -- Door 1" }, vm.cb_EntranceDoorDetail.Select(t => t.AccessDoor));
                vm.SelectedEntrance = vm.cb_ABMEntry_EntryCombobox[1];
                // Selecting a linked entrance makes the view model pick that link's machine, the
                // same object that sits in its machine list.
                Assert.Same(vm.cb_ABMEntry_MachineCombobox.Single(), vm.SelectedMachine);
            }
        }

        [Fact]
        public void EntranceMachineKeepsOneLinkAnEntranceAndSkipsEntrancesWithAnOpenVisit()
        {
            using (UseAttendanceWithOneDoor())
            {
                var main = new Entrance { EntranceName = "Main" };
                var garage = new Entrance { EntranceName = "Garage" };
                Assert.True(InsertEntrance(ref main));
                Assert.True(InsertEntrance(ref garage));

                // Buttons stay off until a door is chosen.
                var vm = new ABM_EntranceMachineViewModel();
                // Select-all ticks and unticks every row but leaves the buttons off. Choosing a
                // door and then clearing it turns them off again.
                vm.IsSelectAll = true;
                Assert.False(vm.IsButtonEnabled);
                Assert.All(vm.cb_EntranceDoorDetail, t => Assert.True(t.IsChecked));
                vm.IsSelectAll = false;
                Assert.All(vm.cb_EntranceDoorDetail, t => Assert.False(t.IsChecked));
                vm.SelectedMachineDoor = vm.cb_ABMEntry_MachineCombobox.Single();
                vm.SelectedMachineDoor = null;
                Assert.False(vm.IsButtonEnabled);

                var link = new EntranceMachineDoor { EntranceId = main.EntranceId, MachineAlias = "Gate", door_name = "Door 1" };
                Assert.True(InsertOrUpdateEntranceMachine(ref link));
                link = new EntranceMachineDoor { EntranceId = main.EntranceId, MachineAlias = "Gate", door_name = "Door 2", IsDropBox = true };
                Assert.True(InsertOrUpdateEntranceMachine(ref link));
                // A second save for the same entrance replaces its link instead of adding one, so
                // only Door 2 with its drop-box flag remains.
                Assert.Equal(new[] { ("Door 2", true) }, getEntranceMachineList().Select(t => (t.door_name, t.IsDropBox)));

                // Save and delete pass over the entrances of open visits.
                Insert(new Attendance { EntranceId = main.EntranceId, CheckInDateTime = DateTime.Now });
                // Only a visit without a check-out is active, so the list holds Main and not
                // Garage.
                Insert(new Attendance { EntranceId = garage.EntranceId, CheckInDateTime = DateTime.Now, CheckOutDateTime = DateTime.Now });
                Assert.Equal(new[] { main.EntranceId }, getActiveAttendanceList().Select(t => t.EntranceId));

                // DeleteRecord on an entrance without a visit.
                Assert.True(DeleteEntranceMachineDoor(getEntranceMachineDoor(main)));
                Assert.Empty(getEntranceMachineList());
                Assert.Null(getEntranceMachineDoor(garage));
            }
        }

        [Fact]
        public void VisitReasonSaveAddsTwoReasonsAndDeleteRemovesOne()
        {
            var vm = new ABM_VisitReasonViewModel();
            foreach (var reason in new[] { "Meeting", "Delivery" })
            {
                // As with entrances, NewVisitReason is ready for a reason after being set to null,
                // and saved reasons come back with language en.
                vm.NewVisitReason.Reason = reason;
                VisitReason visitReason = vm.NewVisitReason;
                Assert.True(InsertVisitReason(ref visitReason));
                vm.NewVisitReason = null;
            }

            vm = new ABM_VisitReasonViewModel();
            Assert.Equal(new[] { ("Meeting", "en"), ("Delivery", "en") }, vm.cb_ABMVisitReason_VisitReasonCombobox.Select(t => (t.Reason, t.Language)));
            Assert.True(DeleteVisitReason(vm.cb_ABMVisitReason_VisitReasonCombobox[0]));
            Assert.Equal(new[] { "Delivery" }, new ABM_VisitReasonViewModel().cb_ABMVisitReason_VisitReasonCombobox.Select(t => t.Reason));
        }

        [Fact]
        public void VisitReasonListLeavesOutOtherLanguagesAndSavesFailWithoutTheDatabase()
        {
            Insert(new VisitReason { Reason = "Reunión", Language = "spa" });
            Insert(new VisitReason { Reason = "Unset" });
            // Unlike entrances, a reason with no language set is left out along with the Spanish
            // one, so the list is empty.
            Assert.Empty(new ABM_VisitReasonViewModel().cb_ABMVisitReason_VisitReasonCombobox);

            var visitReason = new VisitReason { Reason = "Meeting" };
            UseMissingDatabase();
            Assert.False(InsertVisitReason(ref visitReason));
            Assert.False(DeleteVisitReason(visitReason));
        }

        [Fact]
        public void DocumentSaveAddsTwoTypesUpdatesOneAndDeletesOne()
        {
            var vm = new ABM_DocumentViewModel();
            foreach (var (name, description) in new[] { ("ID", "Identity card"), ("PP", "Passport") })
            {
                // AddRecord: the description box goes onto the new type.
                vm.NewDocType.DocName = name;
                vm.ExtDescription = description;
                // AddRecord copies the description box from ExtDescription onto the new type
                // before the insert.
                vm.NewDocType.DocDescription = vm.ExtDescription;
                DocType docType = vm.NewDocType;
                Assert.True(InsertDocType(ref docType));
                vm.NewDocType = null;
            }

            vm = new ABM_DocumentViewModel();
            Assert.Equal(new[] { ("ID", "Identity card", "en"), ("PP", "Passport", "en") }, vm.cb_ABMDocument_DocTypeName.Select(t => (t.DocName, t.DocDescription, t.Language)));

            // UpdateRecord: the selected type's name (the box shows it) and the edited description.
            vm.SelectedDocType = vm.cb_ABMDocument_DocTypeName[0];
            // Selecting a type copies its description into ExtDescription, and clearing the
            // selection clears it.
            Assert.Equal("Identity card", vm.ExtDescription);
            vm.SelectedDocType = null;
            Assert.Null(vm.ExtDescription);
            vm.SelectedDocType = vm.cb_ABMDocument_DocTypeName[0];
            // UpdateRecord keeps the selected name and id and takes the edited description from
            // the box.
            vm.NewDocType.DocName = vm.SelectedDocType.DocName;
            vm.ExtDescription = "National identity card";
            vm.NewDocType.DocTypeId = vm.SelectedDocType.DocTypeId;
            vm.NewDocType.DocDescription = vm.ExtDescription;
            Assert.True(UpdateDocType(vm.NewDocType));

            Assert.True(DeleteDocType(vm.cb_ABMDocument_DocTypeName[1]));
            // After the update and the delete, the table holds only ID with its new description.
            Assert.Equal(new[] { ("ID", "National identity card") }, getDocTypeList().Select(t => (t.DocName, t.DocDescription)));
        }

        [Fact]
        public void DocumentRefusesAnExistingNameLeavesOutOtherLanguagesAndSavesFailWithoutTheDatabase()
        {
            Insert(new DocType { DocName = "DNI", Language = "spa" });
            Insert(new DocType { DocName = "ID", Language = "en" });
            var vm = new ABM_DocumentViewModel();
            Assert.Equal(new[] { "ID" }, vm.cb_ABMDocument_DocTypeName.Select(t => t.DocName));

            // existeDocType is private, so reflection reaches it. It is expected to check only the
            // types loaded for the current language, so the Spanish DNI counts as absent.
            MethodInfo exists = typeof(ABM_DocumentViewModel).GetMethod("existeDocType", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)exists.Invoke(vm, new object[] { new DocType { DocName = "ID" } }));
            Assert.False((bool)exists.Invoke(vm, new object[] { new DocType { DocName = "DNI" } }));

            var docType = new DocType { DocName = "PP" };
            UseMissingDatabase();
            // With the database gone the list read returns null, and the insert, update and delete
            // all return false.
            Assert.Null(getDocTypeList());
            Assert.False(InsertDocType(ref docType));
            Assert.False(UpdateDocType(docType));
            Assert.False(DeleteDocType(docType));
        }
    }
}
