/*
 * Backs a role maintenance window. It loads the role list from Helper once at construction and
 * exposes add, update and delete commands that act on SelectedRole. Each command reports its
 * outcome in a localized message box. An add applies only when RoleId is 0, while update and
 * delete apply only when RoleId is positive. A delete also removes the row from the bound
 * collection and clears the selection. Cancel forwards to CancelAction, which the view has to
 * supply.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;
using TorlaVelDAL;
using System.Windows.Input;
using TorlaVelDAL.Entities;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using static TorlaVel.Helper;
using TorlaVel.View;
using System.Windows.Controls;

namespace TorlaVel
{
    class ABM_RoleViewModel : BindableBase
    {
        public ZKUser zkUserLogged;
        public ObservableCollection<Role> dg_ABMRole_Role { get; private set; }
        public ICommand ShowCommand { get; private set; }
        readonly bool _canExecute = true;

        private Role selectedRole;
        private ICommand addCommand;
        private ICommand updateCommand;
        private ICommand deleteCommand;
        private RelayCommand cancelCommand;
        public ABM_RoleViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            dg_ABMRole_Role = new ObservableCollection<Role>();
            // Filled once here; the only later change this class makes to the collection is the
            // removal in DeleteRecord.
            Helper.getRoleList().ForEach(dg_ABMRole_Role.Add);
        }
        private void ShowMethod()
        {
            // Each execution opens a new non-modal window with its own instance.
            ABM_Role roleWindow = new ABM_Role();
            roleWindow.Show();
        }

        /// <summary>
        /// Wraps the auto-property so that assignments raise change notification under this name;
        /// assigning dg_ABMRole_Role directly raises none.
        /// </summary>
        public ObservableCollection<Role> Dg_ABMRole_Role
        {
            get => dg_ABMRole_Role;
            set
            {
                dg_ABMRole_Role = value;
                OnPropertyChanged("Dg_ABMRole_Role");

            }
        }
        public Role SelectedRole
        {
            get => selectedRole;
            set
            {
                // Skips notification when the same role is set again.
                if (Equals(selectedRole, value)) return;
                selectedRole = value;
                OnPropertyChanged("SelectedRole");
            }
        }
        public ICommand AddCommand
        {
            get
            {
                // Created on first access and cached; _canExecute is always true here.
                return addCommand ?? (addCommand = new CommandHandler(() => AddRecord(), _canExecute));
            }

        }
        public void AddRecord()
        {
            if (selectedRole != null)
            {
                // RoleId 0 marks a role that is not stored yet; a selected role with any other id
                // falls through with no message.
                if (selectedRole.RoleId == 0)
                {
                    // Passed by ref so InsertRole can replace the field's reference; this writes
                    // the field directly, so no SelectedRole change notification is raised.
                    if (!Helper.InsertRole(ref selectedRole))
                        MessageBox.Show(Language.getString("insertRecordError"));
                    else
                    {
                        MessageBox.Show(Language.getString("addSuccesful"));

                    }
                }
            }
            else
            {
                MessageBox.Show(Language.getString("addrolename"));
            }
        }
        public ICommand UpdateCommand
        {
            get
            {
                return updateCommand ?? (updateCommand = new CommandHandler(() => UpdateRecord(), _canExecute));
            }

        }
        public void UpdateRecord()
        {
            if (selectedRole != null)
            {
                // Only stored roles (positive id) are updated; a zero id gets no message.
                if (selectedRole.RoleId > 0)
                {
                    if (!Helper.UpdateRole(selectedRole))
                        MessageBox.Show(Language.getString("modifiedError"));
                    else
                    {
                        MessageBox.Show(Language.getString("modifiedSuccesful"));

                    }
                }
            }
            else
            {
                MessageBox.Show(Language.getString("modifyABMEntrance"));
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                return deleteCommand ?? (deleteCommand = new CommandHandler(() => DeleteRecord(), _canExecute));
            }

        }
        public void DeleteRecord()
        {
            if (selectedRole != null)
            {
                if (selectedRole.RoleId > 0)
                {
                    if (!Helper.DeleteRole(selectedRole))
                        MessageBox.Show(Language.getString("deleteRecordError"));
                    else
                    {
                        // Removed while SelectedRole still holds the row; clearing the selection
                        // afterwards goes through the setter so the view is notified.
                        Dg_ABMRole_Role.Remove(SelectedRole);

                        MessageBox.Show(Language.getString("deleteRecordSuccess"));
                        SelectedRole = null;
                    }
                }
            }
            else
            {
                MessageBox.Show(Language.getString("rolename"));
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
    }
}
