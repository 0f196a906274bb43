/*
 * Manages ZKUser accounts together with a list of roles. Selecting a user makes NewZkUser the same
 * object and sets SelectedRole to that user's role, and EnablePassword follows whether NewZkUser
 * already has an id. Add takes the password from a PasswordBox passed as the command parameter and
 * stores it, along with a checksum built from the user's fields, through Rijndael.Instance.Encrypt
 * before inserting with Helper. Update rebuilds the checksum from the stored password and saves
 * only when it differs from the listed user's value. The view supplies DeletePwdAction and
 * CancelAction.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorlaVelDAL;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    class ABM_UserViewModel : BindableBase
    {
        /// <summary>
        /// Public field assigned from outside; nothing in this class reads it.
        /// </summary>
        public ZKUser zkUserLogged;

        public ICommand ShowCommand { get; private set; }

        /// <summary>
        /// Both lists are filled in the constructor from Helper and then kept in step by the
        /// commands rather than being reloaded.
        /// </summary>
        public ObservableCollection<ZKUser> cb_ABMUser_UserName { get; set; }
        public ObservableCollection<Role> cb_ABMUser_Role { get; set; }
        private ICommand _addCommand;
        private ICommand _updateCommand;
        private ICommand _deleteCommand;
        private ZKUser selectedZkUser;
        private Role selectedRole;
        private ZKUser newZkUser;
        private bool enablePassword;
        private bool _canExecute = true;

        public ABM_UserViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            cb_ABMUser_UserName = new ObservableCollection<ZKUser>();
            Helper.getZKUserList().ForEach(cb_ABMUser_UserName.Add);
            cb_ABMUser_Role = new ObservableCollection<Role>();
            Helper.getRoleList().ForEach(cb_ABMUser_Role.Add);
            // The default role is the first whose lower-cased name is "usuario"; if none matches,
            // SelectedRole stays null.
            SelectedRole = cb_ABMUser_Role.Where(t => t.RoleName.ToLower() == "usuario").FirstOrDefault();
            EnablePassword = true;
        }

        private void ShowMethod()
        {
            ABM_User userWindow = new ABM_User();
            userWindow.Show();
        }

        /// <summary>
        /// These RelayCommands pass the command parameter through to the methods; SaveRecord reads
        /// it as a PasswordBox.
        /// </summary>
        public ICommand AddCommand { get { return _addCommand ?? (_addCommand = new RelayCommand(SaveRecord)); } }
        public ICommand UpdateCommand { get { return _updateCommand ?? (_updateCommand = new RelayCommand(UpdateRecord)); } }
        public ICommand DeleteCommand { get { return _deleteCommand ?? (_deleteCommand = new RelayCommand(DeleteRecord)); } }

        public ZKUser SelectedZkUser
        {
            get { return selectedZkUser; }
            set
            {
                if (Equals(selectedZkUser, value))
                    return;
                selectedZkUser = value;
                OnPropertyChanged("SelectedZkUser");
                // NewZkUser becomes the very same instance as the selection, so edits bound to
                // NewZkUser change the listed user directly; this setter also updates
                // EnablePassword.
                NewZkUser = selectedZkUser;
                // When the selection is cleared, SelectedRole keeps its last value.
                if (selectedZkUser != null) SelectedRole = cb_ABMUser_Role.Where(t => t.RoleId == selectedZkUser.RoleId).FirstOrDefault();
            }
        }
        public Role SelectedRole
        {
            get { return selectedRole; }
            set
            {
                if (Equals(selectedRole, value))
                    return;
                selectedRole = value;
                OnPropertyChanged("SelectedRole");
            }
        }
        public ZKUser NewZkUser
        {
            get { return newZkUser ?? (newZkUser = new ZKUser()); }
            set
            {
                if (Equals(newZkUser, value))
                    return;
                newZkUser = value;
                // Password entry is enabled for a blank or unsaved user (ZKUserId 0) and disabled
                // for a stored one, so selecting a user with id 5 sets it to false.
                if (newZkUser == null || newZkUser.ZKUserId == 0)
                {
                    EnablePassword = true;
                }
                else
                {
                    EnablePassword = false;
                }
                OnPropertyChanged("NewZkUser");
            }
        }

        public bool EnablePassword
        {
            get { return enablePassword; }
            set
            {
                if (Equals(enablePassword, value))
                    return;
                enablePassword = value;
                OnPropertyChanged("EnablePassword");
            }
        }

        public void SaveRecord(object obj)
        {
            // The as cast gives null when the parameter is not a PasswordBox.
            PasswordBox pwd = obj as PasswordBox;
            if (SelectedZkUser == null)
            {
                ZKUser zkUser = NewZkUser;

                // Duplicate user names are checked against the loaded list with an exact,
                // case-sensitive comparison.
                if (!existeUsuario(zkUser))
                {
                    zkUser.EncryptedPassword = Rijndael.Instance.Encrypt(pwd.Password);
                    zkUser.RoleId = SelectedRole.RoleId;
                    // The checksum input joins RoleId, FirstName, LastName, UserName and the plain
                    // password in that order; role 2 with "F", "L", "u", "p" gives "2FLup" before
                    // it is encrypted.
                    zkUser.checksum = Rijndael.Instance.Encrypt(zkUser.RoleId + zkUser.FirstName + zkUser.LastName + zkUser.UserName + pwd.Password);

                    if (Helper.InsertZkUser(ref zkUser))
                    {
                        cb_ABMUser_UserName.Add(zkUser);
                        MessageBox.Show(Language.getString("addSuccesful"));
                        NewZkUser = null;
                        // DeletePwdAction is invoked only after a successful insert, so it has to
                        // be assigned before adding.
                        DeletePwdAction();
                    }
                    else
                        MessageBox.Show(Language.getString("insertRecordError"));
                }
                else
                    MessageBox.Show(Language.getString("userExistsABMUser"));
            }
        }

        public void UpdateRecord(object obj)
        {
            ZKUser ZkUser;
            // Update needs a selected user with a non-empty UserName; otherwise nothing happens.
            if (SelectedZkUser != null && !string.IsNullOrEmpty(SelectedZkUser.UserName))
            {
                ZkUser = NewZkUser;
                // The stored password is read from the listed user with the same UserName, because
                // this form does not edit passwords.
                ZkUser.EncryptedPassword = cb_ABMUser_UserName.Where(t => t.UserName == ZkUser.UserName).Select(x => x.EncryptedPassword).FirstOrDefault();
                ZkUser.RoleId = SelectedRole.RoleId;
                // The checksum fields are joined in the same order as in SaveRecord, using the
                // password returned by Decrypt; the save goes ahead only when the result differs
                // from the listed user's checksum, otherwise noChanges is shown.
                string checksum = Rijndael.Instance.Encrypt(ZkUser.RoleId + ZkUser.FirstName + ZkUser.LastName + ZkUser.UserName + Rijndael.Instance.Decrypt(ZkUser.EncryptedPassword));
                if (cb_ABMUser_UserName.Where(t => t.UserName == ZkUser.UserName).Select(x => x.checksum).FirstOrDefault() != checksum)
                {
                    ZkUser.checksum = checksum;
                    if (Helper.UpdateZkUser(ZkUser))
                    {
                        updateComboBox(ZkUser);
                        MessageBox.Show(Language.getString("modifiedSuccesful"));
                        NewZkUser = null;
                        // Clearing the selection also sets NewZkUser to null through the selection
                        // setter, which turns EnablePassword back on.
                        SelectedZkUser = null;
                    }
                    else
                        MessageBox.Show(Language.getString("modifiedError"));
                }
                else
                    MessageBox.Show(Language.getString("noChanges"));
            }
        }

        public void updateComboBox(ZKUser ZkUser)
        {
            ZKUser zkUser = cb_ABMUser_UserName.Where(t => t.UserName == ZkUser.UserName).FirstOrDefault();
            if (zkUser != null)
            {
                zkUser = ZkUser;
            }
        }

        public void DeleteRecord(object obj)
        {
            if (SelectedZkUser != null)
            {
                // Relies on the SelectedZkUser setter having made NewZkUser the selected instance,
                // so the object deleted and removed is the selection.
                ZKUser ZkUser = NewZkUser;

                if (Helper.DeleteZkUser(ZkUser))
                {
                    cb_ABMUser_UserName.Remove(ZkUser);
                    MessageBox.Show(Language.getString("deleteRecordSuccess"));
                    NewZkUser = null;
                }
                else
                    MessageBox.Show(Language.getString("deleteRecordError"));
            }
        }

        private bool existeUsuario(ZKUser ZkUser)
        {
            // True when any listed user has exactly the same UserName.
            return cb_ABMUser_UserName.Where(t => t.UserName == ZkUser.UserName).Any();
        }

        private RelayCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }
        /// <summary>
        /// Both actions are assigned by the view and invoked without a null check, so they have to
        /// be set before add or cancel runs.
        /// </summary>
        public System.Action DeletePwdAction { get; set; }
        public System.Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            CancelAction();
        }
    }
}
