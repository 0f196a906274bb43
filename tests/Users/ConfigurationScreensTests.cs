/*
 * Drives the ART, custom field, user, role, user-role and tools screens against a fresh MySQL
 * database. Each test repeats the Helper calls and view-model steps a screen's command makes, then
 * opens a new view model to check what it reads back. The constructor points Helper's static
 * connection at the test database; UseMissingDatabase points it at one that does not exist, to
 * check that list calls return null and saves return false. Users are stored with a
 * Rijndael-encrypted password and a checksum built by Checksum, so any change to role, name or
 * password needs a new checksum.
 */
using System;
using System.Linq;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;
using static TorlaVel.Helper;

namespace TorlaVel.Tests.Users
{
    /// <summary>
    /// The ART, custom field, user, role, user-role and tools screens: their view models where the code
    /// runs without WPF, otherwise the Helper calls their commands make, in the commands' order. Each
    /// test has a fresh database that Helper's static connection points at.
    /// </summary>
    public class ConfigurationScreensTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public ConfigurationScreensTests()
        {
            // Reset for every test, since a test that calls UseMissingDatabase or opens another
            // database leaves the static connection pointing elsewhere.
            ConnectionString = db.ConnectionString;
            SqlEngine = DBHelper.SQLEngine.MySQL;
        }

        public void Dispose() => db.Dispose();

        private static void UseMissingDatabase() => ConnectionString = TestDatabase.Server + "Database=tv_missing_database;";

        // The language the screens stamp and list by, cfg.ini's beside the program.
        private static readonly string Lang = Language.GetLanguage();

        /// <summary>
        /// Encrypts the role id, first name, last name, user name and plain password joined in that
        /// order: role 2, Ana, Paz, ana and pw1 encrypt "2AnaPazanapw1". So it must be computed
        /// after RoleId is set.
        /// </summary>
        private static string Checksum(ZKUser user, string password) => Rijndael.Instance.Encrypt(user.RoleId + user.FirstName + user.LastName + user.UserName + password);

        private Role[] SeedRoles()
        {
            // Two roles carry the current language and one carries another, giving the role
            // screens' language filter something to leave out.
            foreach (var (name, language) in new[] { ("Admin", Lang), ("Usuario", Lang), ("Administrador", "other") })
            {
                var role = new Role { RoleName = name, Language = language };
                // Inserts through its own DBHelper on the test database rather than a Helper call.
                new DBHelper(db.ConnectionString, DBHelper.SQLEngine.MySQL).insertRecord(ref role);
            }
            // Ordered by id, roles[0] is Admin and roles[1] is Usuario, the first two inserted.
            return getRoleList().OrderBy(t => t.RoleId).ToArray();
        }

        // ABM_ARTViewModel.AddRecord: the name upper-cased, the description shown beside it, insert, listed.
        private static void AddArt(ABM_ARTViewModel vm, string name, string description)
        {
            vm.NewART.ArtName = name;
            vm.ExtDescription = description;
            vm.NewART.ArtDescription = vm.ExtDescription;
            // The description is copied into the entry before the name is upper-cased, so "axa" is
            // stored as AXA.
            vm.NewART.ArtName = vm.NewART.ArtName.ToUpper();
            ART art = vm.NewART;
            // A name already in the list must not be inserted a second time.
            Assert.DoesNotContain(vm.cb_AMBART_ARTCombobox, t => t.ArtName == art.ArtName);
            Assert.True(InsertART(ref art));
            vm.cb_AMBART_ARTCombobox.Add(art);
            // The next AddArt writes through vm.NewART again, so it relies on the setter putting a
            // fresh entry in place of null.
            vm.NewART = null;
        }

        [Fact]
        public void ArtEntriesAreAddedEditedAndDeleted()
        {
            var vm = new ABM_ARTViewModel();
            Assert.Empty(vm.cb_AMBART_ARTCombobox);
            AddArt(vm, "axa", "Axa cover");
            AddArt(vm, "mapfre", "Mapfre cover");

            var screen = new ABM_ARTViewModel();
            // A new view model reads the stored entries back, names upper-cased, in insertion
            // order.
            Assert.Equal(new[] { "AXA", "MAPFRE" }, screen.cb_AMBART_ARTCombobox.Select(t => t.ArtName));
            // UpdateRecord: the entry in the name box takes the selection's id and the description shown.
            screen.SelectedART = screen.cb_AMBART_ARTCombobox[0];
            // Selecting an entry shows its stored description.
            Assert.Equal("Axa cover", screen.ExtDescription);
            screen.NewART.ArtName = screen.SelectedART.ArtName;
            screen.NewART.ARTId = screen.SelectedART.ARTId;
            screen.ExtDescription = "Axa full";
            screen.NewART.ArtDescription = screen.ExtDescription;
            // The update is keyed by the ARTId copied from the selection.
            Assert.True(UpdateART(screen.NewART));
            // A name typed in the box that no entry has clears the selection and the description.
            screen.SelectedART = null;
            Assert.Null(screen.ExtDescription);
            // DeleteRecord: the selected entry.
            Assert.True(DeleteART(screen.cb_AMBART_ARTCombobox[1]));

            // Only AXA remains, with the edited description and the current language, although no
            // step here set Language.
            ART left = Assert.Single(new ABM_ARTViewModel().cb_AMBART_ARTCombobox);
            Assert.Equal(("AXA", "Axa full", Lang), (left.ArtName, left.ArtDescription, left.Language));
        }

        [Fact]
        public void ArtScreenListsOnlyTheCurrentLanguageAndFailedSavesReportFalse()
        {
            // A row in another language must not reach the screen's list.
            db.Execute("INSERT INTO ART (ArtName, Language) VALUES ('OTRA', 'other')");
            Assert.Empty(new ABM_ARTViewModel().cb_AMBART_ARTCombobox);

            var art = new ART { ARTId = 1, ArtName = "AXA" };
            UseMissingDatabase();
            // With the database missing, the list call gives null rather than an empty list, and
            // each save gives false.
            Assert.Null(getARTList());
            Assert.False(InsertART(ref art));
            Assert.False(UpdateART(art));
            Assert.False(DeleteART(art));
        }

        /// <summary>
        /// Five CF rows: three visitor and two host fields, with Visitor_3 and Host_2 hidden.
        /// </summary>
        private void SeedCustomFields() => db.Execute("INSERT INTO SystemParameter (ParameterGroup, ParameterName, ParameterValue, IsDisplayed) VALUES " +
            "('CF', 'Visitor_1', 'Company', 1), ('CF', 'Visitor_2', 'Badge', 1), ('CF', 'Visitor_3', 'Car', 0), ('CF', 'Host_1', 'Floor', 1), ('CF', 'Host_2', 'Phone', 0)");

        // CustomizableFieldsViewModel.Save hands each field's stored parameter, as its constructor read
        // it, to SaveSystemParameter.
        private static bool SaveField(CustomizableFieldsViewModel vm, string personType, int number, string value, bool isDisplayed)
        {
            // The stored parameter is read fresh, so the view model compares the new value and
            // visibility against what the database holds.
            SystemParameter stored = GetCustomField(personType, number);
            // The returned bool is true when nothing was written; result is expected to stay empty
            // on every save these tests make.
            bool noChange = vm.SaveSystemParameter(ref stored, value, isDisplayed, out string result);
            Assert.Equal("", result);
            return noChange;
        }

        [Fact]
        public void CustomFieldsSaveANewValueAsANewRowAndAVisibilityInPlace()
        {
            SeedCustomFields();
            var vm = new CustomizableFieldsViewModel();
            // The constructor loads each field's value and visibility from its CF row.
            Assert.Equal(("Badge", true, "Floor", true), (vm.CF_Visitor_2, vm.IsChecked_Visitor_2, vm.CF_Host_1, vm.IsChecked_Host_1));
            int host1Id = GetCustomField("Host", 1).SystemParameterId;

            vm.CF_Visitor_2 = "Vehicle";
            vm.IsChecked_Host_1 = false;
            // Only the visibility changes, so Host_1's row is updated in place; its id is checked
            // below to be unchanged.
            Assert.False(SaveField(vm, "Host", 1, vm.CF_Host_1, vm.IsChecked_Host_1));
            // A new value for Visitor_2 is saved as a new row instead of an update.
            Assert.False(SaveField(vm, "Visitor", 2, vm.CF_Visitor_2, vm.IsChecked_Visitor_2));

            var screen = new CustomizableFieldsViewModel();
            Assert.Equal(("Vehicle", true, "Floor", false), (screen.CF_Visitor_2, screen.IsChecked_Visitor_2, screen.CF_Host_1, screen.IsChecked_Host_1));
            Assert.Equal(host1Id, GetCustomField("Host", 1).SystemParameterId);
            // Five seeded rows plus the new Visitor_2 row make six, and the screen shows the newer
            // value, Vehicle.
            Assert.Equal(6, GetSystemParameterList().Count(t => t.ParameterGroup == "CF"));
        }

        [Fact]
        public void CustomFieldsWriteNothingUnchangedStoreAnEmptyValueAsASpaceAndShowAMissingOneEmptyTillSaved()
        {
            var empty = new CustomizableFieldsViewModel();
            // With no CF rows, the screen shows a null value and an unchecked box.
            Assert.Equal((null, false), (empty.CF_Visitor_1, empty.IsChecked_Visitor_1));
            // Save hands the screen's parameter of the missing field over; a value makes its row.
            var missing = (SystemParameter)typeof(CustomizableFieldsViewModel).GetField("sysParam_Visitor_1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(empty);
            Assert.False(empty.SaveSystemParameter(ref missing, "Company", true, out string result));
            Assert.Equal(("", "Company", true), (result, GetCustomField("Visitor", 1).ParameterValue, GetCustomField("Visitor", 1).IsDisplayed));
            // Removes the row just made so the seed below starts from the five known fields.
            db.Execute("DELETE FROM SystemParameter WHERE ParameterGroup = 'CF'");

            SeedCustomFields();
            var vm = new CustomizableFieldsViewModel();
            // Saving Visitor_1 with its own value and visibility writes nothing and returns true,
            // so the count stays at five.
            Assert.True(SaveField(vm, "Visitor", 1, vm.CF_Visitor_1, vm.IsChecked_Visitor_1));
            Assert.Equal(5, GetSystemParameterList().Count(t => t.ParameterGroup == "CF"));

            // An empty value still differs from Car; it is stored as a single space, which the
            // screen then reads back.
            Assert.False(SaveField(vm, "Visitor", 3, "", false));
            Assert.Equal(" ", new CustomizableFieldsViewModel().CF_Visitor_3);
        }

        [Fact]
        public void TheFirstDataOpensTheUsersCustomFieldsAndDatabaseSettings()
        {
            // A second database built with the first data; its using block drops it, while the
            // class's own database is dropped later by Dispose.
            using (var first = new TestDatabase(firstData: true))
            {
                ConnectionString = first.ConnectionString;
                // The first data holds exactly one user, and that user's role must be among those
                // the user screen offers.
                ZKUser admin = Assert.Single(getZKUserList());
                Assert.Contains(new ABM_UserViewModel().cb_ABMUser_Role, t => t.RoleId == admin.RoleId);

                var vm = new CustomizableFieldsViewModel();
                // Host_2 reads as empty and unchecked here; saving a value then makes it readable
                // with its visibility.
                Assert.Equal(("", false), (vm.CF_Host_2, vm.IsChecked_Host_2));
                Assert.False(SaveField(vm, "Host", 2, "Floor", true));
                var saved = new CustomizableFieldsViewModel();
                Assert.Equal(("Floor", true), (saved.CF_Host_2, saved.IsChecked_Host_2));

                // The third-party software setting is hidden in the first data.
                Assert.False(GetThirdPartySW().IsDisplayed);
            }
        }

        // ABM_UserViewModel.SaveRecord: password and checksum through Rijndael, the role selected, insert.
        private static void AddUser(ABM_UserViewModel vm, string userName, string password)
        {
            ZKUser user = vm.NewZkUser;
            user.UserName = userName;
            user.FirstName = "Ana";
            user.LastName = "Paz";
            Assert.DoesNotContain(vm.cb_ABMUser_UserName, t => t.UserName == user.UserName);
            user.EncryptedPassword = Rijndael.Instance.Encrypt(password);
            // RoleId is set before the checksum because Checksum includes it.
            user.RoleId = vm.SelectedRole.RoleId;
            user.checksum = Checksum(user, password);
            Assert.True(InsertZkUser(ref user));
            vm.cb_ABMUser_UserName.Add(user);
            // As with ART, the next AddUser relies on NewZkUser becoming a fresh user after null.
            vm.NewZkUser = null;
        }

        [Fact]
        public void UsersAreAddedWithTheirPasswordAndChecksumEditedAndDeleted()
        {
            Role[] roles = SeedRoles();
            var vm = new ABM_UserViewModel();
            // The user screen preselects the Usuario role from the seeded list.
            Assert.Equal("Usuario", vm.SelectedRole.RoleName);
            AddUser(vm, "ana", "pw1");
            AddUser(vm, "luis", "pw2");

            var screen = new ABM_UserViewModel();
            Assert.Equal(new[] { "ana", "luis" }, screen.cb_ABMUser_UserName.Select(t => t.UserName));
            foreach (ZKUser stored in screen.cb_ABMUser_UserName)
                Assert.Equal(Checksum(stored, Rijndael.Instance.Decrypt(stored.EncryptedPassword)), stored.checksum);
            Assert.Equal("pw1", Rijndael.Instance.Decrypt(screen.cb_ABMUser_UserName[0].EncryptedPassword));

            // UpdateRecord: the selected user with its stored password, the role chosen and a new checksum.
            screen.SelectedZkUser = screen.cb_ABMUser_UserName[0];
            // Selecting a stored user disables the password box, so the update keeps the stored
            // encrypted password.
            Assert.False(screen.EnablePassword);
            string oldChecksum = screen.NewZkUser.checksum;
            screen.NewZkUser.LastName = "Rey";
            screen.SelectedRole = roles[0];
            ZKUser edited = screen.NewZkUser;
            edited.RoleId = screen.SelectedRole.RoleId;
            edited.checksum = Checksum(edited, Rijndael.Instance.Decrypt(edited.EncryptedPassword));
            // The checksum changes because both the last name and the role id it includes changed.
            Assert.NotEqual(oldChecksum, edited.checksum);
            Assert.True(UpdateZkUser(edited));
            screen.SelectedZkUser = null;
            // DeleteRecord: the selected user.
            Assert.True(DeleteZkUser(screen.cb_ABMUser_UserName[1]));

            ZKUser left = Assert.Single(getZKUserList());
            Assert.Equal(("Rey", roles[0].RoleId), (left.LastName, left.RoleId));
            // Recomputing with pw1 shows the edit kept the original password.
            Assert.Equal(Checksum(left, "pw1"), left.checksum);
        }

        [Fact]
        public void UserScreenKeepsTheRoleWhenTheSelectionClearsAndFailedSavesReportFalse()
        {
            Role[] roles = SeedRoles();
            var vm = new ABM_UserViewModel();
            AddUser(vm, "ana", "pw");
            vm.SelectedZkUser = vm.cb_ABMUser_UserName[0];
            vm.SelectedRole = roles[0];
            vm.SelectedZkUser = null;
            // Clearing the user selection must not reset the role picked while that user was
            // selected.
            Assert.Equal(roles[0], vm.SelectedRole);

            ZKUser user = vm.cb_ABMUser_UserName[0];
            UseMissingDatabase();
            // With the database missing, getZKUserList gives null and each save gives false.
            Assert.Null(getZKUserList());
            Assert.False(InsertZkUser(ref user));
            Assert.False(UpdateZkUser(user));
            Assert.False(DeleteZkUser(user));
        }

        [Fact]
        public void RolesAreAddedEditedAndDeleted()
        {
            var vm = new ABM_RoleViewModel();
            Assert.Empty(vm.Dg_ABMRole_Role);
            // AddRecord: a row of the grid not stored yet (RoleId 0).
            foreach (string name in new[] { "Guard", "Manager" })
            {
                // A new grid row has RoleId 0, which marks it as not yet stored, so AddRecord
                // inserts it.
                vm.SelectedRole = new Role { RoleName = name, hostEnabled = true };
                vm.Dg_ABMRole_Role.Add(vm.SelectedRole);
                Role role = vm.SelectedRole;
                Assert.Equal(0, role.RoleId);
                Assert.True(InsertRole(ref role));
            }

            var screen = new ABM_RoleViewModel();
            Assert.Equal(new[] { "Guard", "Manager" }, screen.Dg_ABMRole_Role.Select(t => t.RoleName));
            // Stored roles come back with hostEnabled kept and the current language stamped on
            // them.
            Assert.All(screen.Dg_ABMRole_Role, t => Assert.True(t.hostEnabled && t.Language == Lang));
            // UpdateRecord: a stored row edited in the grid.
            screen.SelectedRole = screen.Dg_ABMRole_Role[0];
            screen.SelectedRole.reportEnabled = true;
            // A positive id marks a stored row, which takes the update path.
            Assert.True(screen.SelectedRole.RoleId > 0);
            Assert.True(UpdateRole(screen.SelectedRole));
            // DeleteRecord: the selected row, dropped from the grid.
            screen.SelectedRole = screen.Dg_ABMRole_Role[1];
            Assert.True(DeleteRole(screen.SelectedRole));
            // The grid drops the row itself after the delete; a new view model below confirms that
            // only Guard remains, with its report flag saved.
            screen.Dg_ABMRole_Role.Remove(screen.SelectedRole);

            Role left = Assert.Single(new ABM_RoleViewModel().Dg_ABMRole_Role);
            Assert.Equal(("Guard", true), (left.RoleName, left.reportEnabled));
        }

        [Fact]
        public void RoleScreenListsOnlyTheCurrentLanguageAndFailedSavesReportFalse()
        {
            SeedRoles();
            // Administrador is seeded in another language, so the role grid must leave it out.
            Assert.DoesNotContain(new ABM_RoleViewModel().Dg_ABMRole_Role, t => t.RoleName == "Administrador");

            var role = new Role { RoleId = 1, RoleName = "Guard" };
            UseMissingDatabase();
            Assert.Null(getRoleList());
            Assert.False(InsertRole(ref role));
            Assert.False(UpdateRole(role));
            Assert.False(DeleteRole(role));
        }

        private ABM_UserRoleViewModel UserRoleScreenWithTwoUsers(out Role[] roles)
        {
            roles = SeedRoles();
            foreach (string name in new[] { "ana", "luis" })
            {
                // Each user's password equals the user name, so the checksum can later be
                // recomputed as Checksum(user, UserName); both users start on roles[1], Usuario.
                var user = new ZKUser { UserName = name, FirstName = "F", LastName = "L", RoleId = roles[1].RoleId, EncryptedPassword = Rijndael.Instance.Encrypt(name) };
                user.checksum = Checksum(user, name);
                Assert.True(InsertZkUser(ref user));
            }
            return new ABM_UserRoleViewModel();
        }

        [Fact]
        public void UserRolesChangeTheCheckedUsersRoleAndChecksum()
        {
            ABM_UserRoleViewModel vm = UserRoleScreenWithTwoUsers(out Role[] roles);
            Assert.Equal(new[] { "Usuario", "Usuario" }, vm.cb_ABMUser_UserDetail.Select(t => t.RoleName));
            vm.SelectedRole = roles[0];
            vm.IsSelectAll = true;
            // Select-all together with a chosen role enables the Accept button.
            Assert.True(vm.IsButtonEnabled);

            // Accept: the checked users not on the role take it and a new checksum, then the rows are relabelled.
            var changed = vm.cb_ABMUser_UserDetail.Where(t => t.IsChecked && t.role.RoleId != vm.SelectedRole.RoleId).Select(t => t.zKUser).ToList();
            foreach (ZKUser user in changed)
            {
                user.RoleId = vm.SelectedRole.RoleId;
                user.checksum = Checksum(user, Rijndael.Instance.Decrypt(user.EncryptedPassword));
            }
            Assert.True(UpdateUserRole(changed));
            vm.updateCollection();
            Assert.Equal(new[] { "Admin", "Admin" }, vm.cb_ABMUser_UserDetail.Select(t => t.RoleName));

            var screen = new ABM_UserRoleViewModel();
            Assert.Equal(new[] { "Admin", "Admin" }, screen.cb_ABMUser_UserDetail.Select(t => t.RoleName));
            // Every stored checksum must match one recomputed with the new role and the password
            // that equals the user name.
            Assert.All(getZKUserList(), t => Assert.Equal(Checksum(t, t.UserName), t.checksum));
        }

        [Fact]
        public void UserRoleAcceptWantsACheckedUserAndARoleAndRelabelsOnlyCheckedRows()
        {
            ABM_UserRoleViewModel vm = UserRoleScreenWithTwoUsers(out Role[] roles);
            vm.IsSelectAll = true;
            // Checked users with no role chosen keep the button disabled, and so does a chosen
            // role with nobody checked.
            Assert.False(vm.IsButtonEnabled);
            vm.IsSelectAll = false;
            vm.SelectedRole = roles[0];
            Assert.False(vm.IsButtonEnabled);

            // Picking a row checks it; clearing the grid's selection leaves the checks.
            vm.SelectedUser = vm.cb_ABMUser_UserDetail[1];
            vm.SelectedUser = null;
            // The second row stays checked after the selection is cleared, which is enough to
            // enable the button.
            Assert.Equal(new[] { false, true }, vm.cb_ABMUser_UserDetail.Select(t => t.IsChecked));
            Assert.True(vm.IsButtonEnabled);
            vm.updateCollection();
            // updateCollection relabels only the checked row with the selected role, with no save
            // to the database in between.
            Assert.Equal(new[] { "Usuario", "Admin" }, vm.cb_ABMUser_UserDetail.Select(t => t.RoleName));
        }

        [Fact]
        public void ToolsSaveCompanyNamePrinterAndBackgroundImageAsTheScreenReadsThem()
        {
            // ToolsViewModel.CloseAccept: company name, printer IP and port, then the background image's
            // file name; the screen reads them back on opening.
            Assert.True(SetCompanyName("ACME", true));
            Assert.True(SetPrinterIP("127.0.0.1", true));
            // The port is parsed from its text into an int and later reads back as the text 9100.
            Assert.True(SetPrinterPort(int.Parse("9100"), true));
            // Only the image's file name is stored, without its folder.
            Assert.True(SetImageName(System.IO.Path.GetFileName("/tmp/pictures/lobby.png"), true));

            // The true passed to each setter comes back as IsDisplayed.
            Assert.Equal(("ACME", true), (GetCompanyName().ParameterValue, GetCompanyName().IsDisplayed));
            Assert.Equal(("127.0.0.1", "9100", true), (GetPrinterIP().ParameterValue, GetPrinterPort().ParameterValue, GetPrinterIP().IsDisplayed));
            Assert.Equal(("lobby.png", true), (GetImageName().ParameterValue, GetImageName().IsDisplayed));
        }
    }
}
