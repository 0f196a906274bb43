/*
 * Exposes ten boolean flags that a configuration view can bind to in order to enable its options.
 * Each getter recomputes its result on every read by passing the stored user and one
 * Helper.Privilege value to Helper.userWithAccess, and all but ReportEnabled also AND in an
 * application switch from Helper. The user model arrives once through the constructor and is
 * shared by every getter through the public zkUserModel field. Setters only store a backing field
 * and raise a change notification, after which a bound view reads the getter again.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows;
using static TorlaVel.Helper;

namespace TorlaVel.Configuration
{
    /// <summary>
    /// Settings page whose option flags combine the current user's role privileges with the
    /// application level switches in Helper.
    /// </summary>
    class ConfigurationViewModel : ObservableObject, IPageViewModel
    {
        /// <summary>
        /// The user model is set in the constructor; a null model makes every Enabled getter throw.
        /// </summary>
        public ZKUserModel zkUserModel;

        /// <summary>
        /// Part of IPageViewModel; the page label is a fixed string.
        /// </summary>
        public string Name
        {
            get { return "Configuration"; }
        }

        /// <summary>
        /// The body is empty, so a call through IPageViewModel has no effect on this page.
        /// </summary>
        public void refreshCardStatus() 
        {

        }

        /// <summary>
        /// The model is stored as given, with no check. Because zkUserModel is a public field read
        /// on every get, replacing it later changes what all the flags report.
        /// </summary>
        public ConfigurationViewModel(ZKUserModel userModel)
        {
            this.zkUserModel = userModel;
        }

        #region ConfigurationView visibility

        /// <summary>
        /// These fields are used only by the equality guard in each setter, which skips the
        /// notification when the same value is set twice in a row.
        /// </summary>
        private bool entranceEnabled;
        private bool visitReasonEnabled;
        private bool documentEnabled;
        private bool artEnabled;
        private bool customFieldEnabled;
        private bool reportEnabled;
        private bool databaseEnabled;
        private bool userEnabled;
        private bool roleEnabled;
        private bool userRoleEnabled;

        /// <summary>
        /// The getter is computed on every read and ignores entranceEnabled, so setting the
        /// property only raises a notification. The sibling properties below follow the same
        /// pattern.
        /// </summary>
        public bool EntranceEnabled
        {
            // Because && short-circuits, the application switch is read only after userWithAccess
            // has returned true.
            get
            {
                // The option is enabled only when the user holds the privilege and the entrance
                // setting is on.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Entrance) && Helper.abmEntrances;
            }
            set
            {
                // The guard compares against the last value set, not the computed one. For
                // example, if the getter yields false and the field still holds its default false,
                // setting true stores it and notifies, and the getter still returns false.
                if (Equals(entranceEnabled, value)) return;
                entranceEnabled = value;
                OnPropertyChanged("EntranceEnabled");
            }
        }
        
        public bool VisitReasonEnabled
        {
            get
            {
                // Same two-part check, using the VisitReason privilege and the abmVisitReason
                // switch; either one being false turns the option off.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.VisitReason) && Helper.abmVisitReason;
            }
            set
            {
                if (Equals(visitReasonEnabled, value)) return;
                visitReasonEnabled = value;
                OnPropertyChanged("VisitReasonEnabled");
            }
        }
        
        public bool DocumentEnabled
        {
            get
            {
                // The Document privilege is paired with the abmDocumentType switch.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Document) && Helper.abmDocumentType;
            }
            set
            {
                if (Equals(documentEnabled, value)) return;
                documentEnabled = value;
                OnPropertyChanged("DocumentEnabled");
            }
        }
        
        public bool ArtEnabled
        {
            get
            {
                // The Art privilege is paired with the abmART switch.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Art) && Helper.abmART;
            }
            set
            {
                if (Equals(artEnabled, value)) return;
                artEnabled = value;
                OnPropertyChanged("ArtEnabled");
            }
        }
        
        public bool CustomFieldEnabled
        {
            get
            {
                // The CustomFields privilege is paired with the abmCustomFields switch.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.CustomFields) && Helper.abmCustomFields;
            }
            set
            {
                if (Equals(customFieldEnabled, value)) return;
                customFieldEnabled = value;
                OnPropertyChanged("CustomFieldEnabled");
            }
        }
        
        public bool ReportEnabled
        {
            get
            {
                // Reports depend only on the user's privilege; there is no application switch for
                // them.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Report);
            }
            set
            {
                if (Equals(reportEnabled, value)) return;
                reportEnabled = value;
                OnPropertyChanged("ReportEnabled");
            }
        }
        
        public bool DatabaseEnabled
        {
            get
            {
                // The database setting needs both the privilege and the databaseSetting switch.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Database) && Helper.databaseSetting;
            }
            set
            {
                if (Equals(databaseEnabled, value)) return;
                databaseEnabled = value;
                OnPropertyChanged("DatabaseEnabled");
            }
        }
        
        public bool UserEnabled
        {
            get
            {
                // The User privilege is paired with the abmUsers switch.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.User) && Helper.abmUsers;
            }
            set
            {
                if (Equals(userEnabled, value)) return;
                userEnabled = value;
                OnPropertyChanged("UserEnabled");
            }
        }
        
        public bool RoleEnabled
        {
            get
            {
                // The Role privilege is paired with the abmRole switch.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.Role) && Helper.abmRole;
            }
            set
            {
                if (Equals(roleEnabled, value)) return;
                roleEnabled = value;
                OnPropertyChanged("RoleEnabled");
            }
        }
        
        public bool UserRoleEnabled
        {
            get
            {
                // The UserRole privilege is paired with the abmUserRole switch, separate from the
                // Role and User flags above.
                return Helper.userWithAccess(zkUserModel.zkUser, Helper.Privilege.UserRole) && Helper.abmUserRole;
            }
            set
            {
                if (Equals(userRoleEnabled, value)) return;
                userRoleEnabled = value;
                OnPropertyChanged("UserRoleEnabled");
            }
        }

        #endregion
    }
}
