using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Mvvm;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// View model of the password change of the signed-in user (zkUserLogged, set by the window
    /// that opens it).
    /// </summary>
    public class ModifyPasswordViewModel : BindableBase
    {
        public ZKUser zkUserLogged;

        private RelayCommand acceptCommand;
        /// <summary>
        /// The parameter holds the old, new and confirmed password boxes (PasswordConverter).
        /// </summary>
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

        public Action CancelAction { get; set; }

        public void CloseCancel(object obj)
        {
            CancelAction();
        }

        public void Accept(object obj)
        {
            object[] pwd = (object[])obj;
            string message = changePassword((pwd[0] as PasswordBox).Password, (pwd[1] as PasswordBox).Password, (pwd[2] as PasswordBox).Password);
            MessageBox.Show(Language.getString(message ?? "modifiedSuccesful"));
            if (message == null) CancelAction();
        }

        /// <summary>
        /// Stores the new password encrypted, with the user's checksum rebuilt on it, once the old
        /// one matches and the new one is confirmed. Returns null when changed, else the key of the
        /// text that says why not.
        /// </summary>
        public string changePassword(string oldPassword, string newPassword, string confirmNewPassword)
        {
            if (string.IsNullOrEmpty(oldPassword) || string.IsNullOrEmpty(newPassword))
                return "emptyField";
            if (zkUserLogged.EncryptedPassword != Rijndael.Instance.Encrypt(oldPassword))
                return "wrongPassword";
            if (newPassword != confirmNewPassword)
                return "passwordMismatchModifyPassword";

            string encryptedPassword = zkUserLogged.EncryptedPassword, checksum = zkUserLogged.checksum;
            zkUserLogged.EncryptedPassword = Rijndael.Instance.Encrypt(newPassword);
            zkUserLogged.checksum = Rijndael.Instance.Encrypt(zkUserLogged.RoleId + zkUserLogged.FirstName + zkUserLogged.LastName + zkUserLogged.UserName + newPassword);
            if (Helper.UpdateUser(zkUserLogged))
                return null;

            // The user in memory keeps the stored password when the update fails.
            zkUserLogged.EncryptedPassword = encryptedPassword;
            zkUserLogged.checksum = checksum;
            return "modifiedError";
        }
    }
}
