/*
 * Drives LoginViewModel.checkLogin, ModifyPasswordViewModel.changePassword and HomeViewModel
 * against a fresh database. The constructor fills that database with one role, one entrance and
 * one user. checkLogin returns null on success, sets zkUser and writes a ZKUserLogin row;
 * otherwise it returns a text key naming the refusal. The tests read the login rows back through
 * their own DBHelper. The stored user is sealed by a checksum over its role, names and password,
 * so changing any of these in the table makes later logins fail.
 */
using System;
using System.Linq;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using Xunit;

namespace TorlaVel.Tests.Login
{
    /// <summary>
    /// The login and the password change as their view models run them, on a fresh database with
    /// one user stored the way the users screen stores it.
    /// </summary>
    public class LoginTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly DBHelper dbHelper;
        private readonly Entrance entrance = new Entrance { EntranceName = "Main", Language = "en" };
        private readonly ZKUser user;

        public LoginTests()
        {
            // Helper keeps its connection in static fields, so every test's constructor repoints
            // them at its own database before any view model reads them.
            Helper.ConnectionString = db.ConnectionString;
            Helper.SqlEngine = DBHelper.SQLEngine.MySQL;
            dbHelper = new DBHelper(db.ConnectionString, DBHelper.SQLEngine.MySQL);

            var role = new Role { RoleName = "Guard" };
            // Inserting by ref gives the role and entrance the ids that the user row and Login
            // read back later.
            Assert.True(Helper.InsertRole(ref role));
            Entrance main = entrance;
            Assert.True(Helper.InsertEntrance(ref main));
            user = new ZKUser { UserName = "ana", FirstName = "Ana", LastName = "Paz", RoleId = role.RoleId, EncryptedPassword = Rijndael.Instance.Encrypt("secret") };
            // The checksum encrypts role id, first name, last name, user name and plain password
            // joined in that order. With RoleId 1 it encrypts 1AnaPazanasecret. checkLogin is
            // expected to recompute it, which is why a changed RoleId is refused further down.
            user.checksum = Rijndael.Instance.Encrypt(user.RoleId + user.FirstName + user.LastName + user.UserName + "secret");
            Assert.True(Helper.InsertZkUser(ref user));
        }

        public void Dispose() => db.Dispose();

        /// <summary>
        /// Selects the constructor's entrance from the list the view model loads itself, unless
        /// withEntrance is false. A missing entrance is one of the empty-field cases.
        /// </summary>
        private LoginViewModel Login(string userName, string password, bool withEntrance = true)
        {
            var vm = new LoginViewModel { UserName = userName, Password = password };
            if (withEntrance) vm.SelectedEntrance = vm.cb_Login_Entrance.Single(t => t.EntranceId == entrance.EntranceId);
            return vm;
        }

        /// <summary>
        /// Every ZKUserLogin row, where a successful login leaves its record.
        /// </summary>
        private ZKUserLogin[] Logins() => dbHelper.getMultipleRecord(new ZKUserLogin()).ToArray();

        [Fact]
        public void LoginAcceptsTheStoredPasswordAndLogsIt()
        {
            LoginViewModel vm = Login("ana", "secret");

            // Null means accepted. The logged row must carry the user, its role, the entrance and
            // the Login event type.
            Assert.Null(vm.checkLogin());
            Assert.Equal(user.ZKUserId, vm.zkUser.ZKUserId);
            ZKUserLogin login = Assert.Single(Logins());
            Assert.Equal(new[] { user.ZKUserId, user.RoleId, entrance.EntranceId, (int)EventType.Login },
                new[] { login.ZKUserId, login.RoleId, login.EntranceId, login.EventTypeId });
        }

        [Fact]
        public void TheFirstDataLetsItsAdminLogIn()
        {
            // The firstData database holds a single entrance and an admin/admin user with the
            // Configuration privilege. Helper is pointed at it only for this block.
            using (var first = new TestDatabase(firstData: true))
            {
                Helper.ConnectionString = first.ConnectionString;
                var vm = new LoginViewModel { UserName = "admin", Password = "admin" };
                vm.SelectedEntrance = Assert.Single(vm.cb_Login_Entrance);
                Assert.Null(vm.checkLogin());
                Assert.True(Helper.userWithAccess(vm.zkUser, Helper.Privilege.Configuration));
                // The card statuses that a new visit and its close look up by their English names.
                Assert.NotNull(Helper.getCardStatus("In use"));
                Assert.NotNull(Helper.getCardStatus("Available"));
            }
        }

        [Fact]
        public void LoginRefusesAndSaysWhy()
        {
            // An empty name, a null password and no entrance all give the same emptyField key. An
            // unknown name gives userNotFoundLogin, and the password compare is case-sensitive.
            Assert.Equal("emptyField", Login("", "secret").checkLogin());
            Assert.Equal("emptyField", Login("ana", null).checkLogin());
            Assert.Equal("emptyField", Login("ana", "secret", withEntrance: false).checkLogin());
            Assert.Equal("userNotFoundLogin", Login("bob", "secret").checkLogin());
            Assert.Equal("wrongPassword", Login("ana", "Secret").checkLogin());

            // A stored user whose checksum no longer seals its row (here its role) is refused too.
            db.Execute("UPDATE ZKUser SET RoleId = RoleId + 1");
            // A checksum mismatch reads as a wrong password. It leaves zkUser null and writes no
            // login row.
            LoginViewModel vm = Login("ana", "secret");
            Assert.Equal("wrongPassword", vm.checkLogin());
            Assert.Null(vm.zkUser);
            Assert.Empty(Logins());
        }

        [Fact]
        public void PasswordChangeWantsTheOldOneAndStoresTheNewOneSealed()
        {
            LoginViewModel login = Login("ana", "secret");
            Assert.Null(login.checkLogin());
            // changePassword takes the old password, the new one and its repeat, and answers each
            // refusal with its own key. Null means the change was stored.
            var vm = new ModifyPasswordViewModel { zkUserLogged = login.zkUser };

            Assert.Equal("emptyField", vm.changePassword("secret", "", ""));
            Assert.Equal("wrongPassword", vm.changePassword("other", "new", "new"));
            Assert.Equal("passwordMismatchModifyPassword", vm.changePassword("secret", "new", "neu"));
            Assert.Null(vm.changePassword("secret", "new", "new"));

            // The old password is now refused and the new one accepted, so the checksum was
            // resealed with it. The stored password equals a fresh encryption of the new text,
            // which relies on Encrypt giving the same output for the same input.
            Assert.Equal("wrongPassword", Login("ana", "secret").checkLogin());
            Assert.Null(Login("ana", "new").checkLogin());
            Assert.Equal(Rijndael.Instance.Encrypt("new"), dbHelper.getMultipleRecord(new ZKUser()).Single().EncryptedPassword);
        }

        [Fact]
        public void HomeOpensOnlyThePagesTheRoleGrants()
        {
            var role = new Role { RoleName = "Reports", reportEnabled = true };
            Assert.True(Helper.InsertRole(ref role));
            user.RoleId = role.RoleId;
            // The role grants reports only, so the host and configuration flags are off and their
            // navigation commands are null. The new-visitor command is still set.
            var home = new Home.HomeViewModel(new ZKUserModel(user, entrance));

            Assert.Equal(new[] { false, false, true }, new[] { home.HostEnabled, home.ConfigurationEnabled, home.ReportEnabled });
            Assert.Null(home.gotoABM_HostView);
            Assert.Null(home.gotoConfigurationView);
            Assert.NotNull(home.gotoReportsView);
            Assert.NotNull(home.gotoNewVisitorView);

            // The third party needs its switch on and the user's sync privilege.
            Assert.True(Helper.SetThirdPartySW("AttendanceSystem", true));
            // The switch alone doesn't enable the third party. After the role also gets
            // thirdPartySyncEnabled and hostEnabled, a newly built view model turns on both the
            // sync and the host page.
            Assert.False(new Home.HomeViewModel(new ZKUserModel(user, entrance)).IsEnableThirdParty);
            role.thirdPartySyncEnabled = role.hostEnabled = true;
            Assert.True(Helper.UpdateRole(role));
            home = new Home.HomeViewModel(new ZKUserModel(user, entrance));
            Assert.True(home.IsEnableThirdParty);
            Assert.NotNull(home.gotoABM_HostView);
        }
    }
}
