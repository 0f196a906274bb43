/*
 * Assigns one role to many users at once. Roles and user rows (ZKUserRole) are loaded at
 * construction. Users are checked by selecting rows, where SelectedUser toggles IsChecked, or all
 * at once through IsSelectAll. IsButtonEnabled is recomputed on each of these changes. Accept
 * takes the checked rows whose role differs from SelectedRole and writes the new RoleId onto their
 * ZKUser objects. It then recomputes each checksum, saves through Helper.UpdateUserRole, and
 * relabels the rows in the grid.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;
using TorlaVelDAL;
using System.Windows.Input;
using System.Linq;
using TorlaVelDAL.Entities;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using static TorlaVel.Helper;
using TorlaVel.View;
using System.Windows.Controls;

namespace TorlaVel
{
    class ABM_UserRoleViewModel : BindableBase
    {
        public ZKUser zkUserLogged;
        public ICommand ShowCommand { get; private set; }
        public ObservableCollection<Role> cb_ABMUserRole { get; private set; }
        public ObservableCollection<ZKUserRole> cb_ABMUser_UserDetail { get; set; }
        private ICommand acceptCommand;

        readonly bool _canExecute = true;

        private bool isButtonEnabled;
        private bool isSelectAll = false;
        private RelayCommand cancelCommand;
        private ZKUserRole selectedUser;
        private Role selectedRole;
        private ZKUser selectedNewRole;
        public ABM_UserRoleViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            cb_ABMUserRole = new ObservableCollection<Role>();
            Helper.getRoleList().ForEach(cb_ABMUserRole.Add);
            cb_ABMUser_UserDetail = new ObservableCollection<ZKUserRole>();
            Helper.getZKUserDetailList().ForEach(cb_ABMUser_UserDetail.Add);
        }
       
        private void ShowMethod()
        {
            ABM_UserRole userRoleWindow = new ABM_UserRole();
            userRoleWindow.Show();
        }
      
        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new CommandHandler(() => Accept(), _canExecute));
            }

        }
        public void Accept()
        {
            // SelectedRole must be set whenever a row is checked, or the filter throws. Example:
            // checked rows with role ids 1, 2 and 2 and SelectedRole id 2 yield only the first
            // row's ZKUser. The Select sets RoleId on that shared object before saving, and the
            // value stays set whatever the save returns.
            List<ZKUser> updateZkUserList = cb_ABMUser_UserDetail.Where(t => t.IsChecked == true && t.role.RoleId != SelectedRole.RoleId).ToList().Select(x => x.zKUser).ToList().Select(c => { c.RoleId = SelectedRole.RoleId; return c; }).ToList();
            // Must follow the RoleId change, because RoleId is part of the checksum input.
            updateZkUserList = updateChecksum(updateZkUserList);
            if (!Helper.UpdateUserRole(updateZkUserList))
                MessageBox.Show("Error al modificar los roles de los usuarios");
            else
            {
                // Runs before the rows are relabeled, so they still carry their old role and its
                // filter matches the same rows Accept saved.
                updateCollection();
                MessageBox.Show(Language.getString("modifiedSuccesful"));
            }
        }
        
        public bool IsSelectAll
        {
            get { return isSelectAll; }
            set
            {
                isSelectAll = value;
                if (isSelectAll)
                {
                    SelectAll();
                    // Checking every row enables the button only if a role is also chosen.
                    IsButtonEnabled = SelectedRole != null;
                }                
                else
                {
                    DeselectAll();
                    IsButtonEnabled = false;
                }
                    
                
                OnPropertyChanged("IsSelectAll");
            }
        }
        private void SelectAll()
        {
            foreach (ZKUserRole item in cb_ABMUser_UserDetail)
            {
                item.IsChecked = true;

            }
        }
        private void DeselectAll()
        {
            foreach (ZKUserRole item in cb_ABMUser_UserDetail)
            {
                item.IsChecked = false;

            }
        }
        
        public void updateCollection()
        {
            // Depends on rows still holding their old role; once relabeled, this filter matches
            // none of them.
            var updatedUsers = cb_ABMUser_UserDetail.Where(t => t.IsChecked == true && t.role.RoleId != SelectedRole.RoleId);
            foreach (var item in updatedUsers)
            {
                item.role = SelectedRole;
                item.RoleName = SelectedRole.RoleName;
            }               
        }

        private List<ZKUser> updateChecksum(List<ZKUser> zkUserList)
        {
            foreach (ZKUser item in zkUserList)
            {
                // The input is RoleId as text, the first, last and user names, and the decrypted
                // password, concatenated in that order and then encrypted.
                item.checksum = Rijndael.Instance.Encrypt(item.RoleId + item.FirstName + item.LastName + item.UserName + Rijndael.Instance.Decrypt(item.EncryptedPassword));
            }
            return zkUserList;
        }


        public bool IsButtonEnabled
        {
            get => isButtonEnabled;
            set
            {
                if (Equals(isButtonEnabled, value)) return;
                isButtonEnabled = value;
                OnPropertyChanged("IsButtonEnabled");
            }
        }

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
            // CancelAction must be assigned before this runs, or Invoke throws
            // NullReferenceException.
            CancelAction.Invoke();
        }
        public ZKUserRole SelectedUser
        {
            get => selectedUser;
            set
            {
                if (Equals(selectedUser, value)) return;
                selectedUser = value;
                // Selecting a row toggles its check. Selecting the already selected row again
                // changes nothing, because the Equals guard returns first.
                if (selectedUser != null) selectedUser.IsChecked = !selectedUser.IsChecked;
                // Needs at least one checked row and a chosen role.
                IsButtonEnabled = (cb_ABMUser_UserDetail.Where(t => t.IsChecked == true).Any()) && (SelectedRole != null);
                OnPropertyChanged("SelectedUser");
            }
        }
        public Role SelectedRole
        {
            get => selectedRole;
            set
            {
                if (Equals(selectedRole, value)) return;
                selectedRole = value;
                // Enables when any row is checked; the new role value itself is not tested here.
                IsButtonEnabled = cb_ABMUser_UserDetail.Where(t => t.IsChecked == true).Any();
                OnPropertyChanged("SelectedRole");
            }
        }
        public ZKUser SelectedNewRole
        {
            get => selectedNewRole;
            set
            {
                if (Equals(selectedNewRole, value)) return;
                selectedNewRole = value;
                OnPropertyChanged("SelectedNewRole");
            }
        }
    }
}
