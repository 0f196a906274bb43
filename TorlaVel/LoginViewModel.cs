using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Mvvm;
using log4net;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// View model of the login window: user name, password and entrance. The start reads zkUser
    /// and SelectedEntrance once the window is gone, and isExit to know whether the user left.
    /// </summary>
    public class LoginViewModel : BindableBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public LoginViewModel()
        {
            cb_Login_Entrance = new ObservableCollection<Entrance>();
            refreshEntrances();
        }

        #region Binding

        private string userName;
        private string password;
        private Entrance selectedEntrance;

        /// <summary>
        /// The accepted user; null until a login is accepted.
        /// </summary>
        public ZKUser zkUser;
        /// <summary>
        /// True when the window was left through cancel.
        /// </summary>
        public bool isExit = false;
        /// <summary>
        /// True while the login is shown again to change user.
        /// </summary>
        public bool isChangeUser = false;

        public ObservableCollection<Entrance> cb_Login_Entrance { get; private set; }

        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        public Entrance SelectedEntrance
        {
            get { return selectedEntrance; }
            set { SetProperty(ref selectedEntrance, value); }
        }

        /// <summary>
        /// Reloads the entrances to choose from.
        /// </summary>
        public void refreshEntrances()
        {
            cb_Login_Entrance.Clear();
            (Helper.getEntranceList() ?? new List<Entrance>()).ForEach(cb_Login_Entrance.Add);
        }

        #endregion

        #region Commands

        private RelayCommand acceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null) acceptCommand = new RelayCommand(Accept);
                return acceptCommand;
            }
        }

        private RelayCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null) cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }

        public Action AcceptAction { get; set; }
        public Action CancelAction { get; set; }

        /// <summary>
        /// The parameter is the password box, whose password can't be bound.
        /// </summary>
        public void Accept(object obj)
        {
            PasswordBox pwd = obj as PasswordBox;
            if (pwd != null) Password = pwd.Password;

            string message = checkLogin();
            if (message == null) AcceptAction();
            else MessageBox.Show(Language.getString(message));
        }

        public void CloseCancel(object obj)
        {
            CancelAction();
        }

        /// <summary>
        /// Accepts the typed user only when the stored encrypted password and the checksum (RoleId,
        /// names, user name and password) match what was typed; the login is then logged and zkUser
        /// set. Returns null when accepted, else the key of the text that says why not.
        /// </summary>
        public string checkLogin()
        {
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password) || SelectedEntrance == null)
                return "emptyField";

            ZKUser user = (Helper.getZKUserList() ?? new List<ZKUser>()).FirstOrDefault(t => t.UserName == UserName);
            if (user == null)
                return "userNotFoundLogin";

            if (user.EncryptedPassword != Rijndael.Instance.Encrypt(Password) ||
                user.checksum != Rijndael.Instance.Encrypt(user.RoleId + user.FirstName + user.LastName + user.UserName + Password))
            {
                log.Info("Login refused: " + UserName);
                return "wrongPassword";
            }

            zkUser = user;
            Helper.logUser(zkUser, SelectedEntrance);
            return null;
        }

        #endregion
    }
}
