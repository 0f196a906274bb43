using System;
using Microsoft.Practices.Prism.Mvvm;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    public static partial class Helper
    {
        public partial class PreRegistrationLoad
        {
            private PreRegistration _preRegistration;
            private Host selectedHost;
        }

        /// <summary>
        /// A host in a combo box; FullName is "First Last" of the host unless set.
        /// </summary>
        public class HostComboBox
        {
            private string fullName;
            public Host host { get; set; }
            public int HostId { get; set; }
            public string FullName
            {
                get { return fullName ?? (host == null ? null : host.FirstName + " " + host.LastName); }
                set { fullName = value; }
            }
        }

        /// <summary>
        /// A visitor in a combo box, shown as "First Last".
        /// </summary>
        public class VisitorComboBox
        {
            public Visitor visitor { get; set; }
            public string FullName => visitor == null ? null : visitor.FirstName + " " + visitor.LastName;
        }

        /// <summary>
        /// One row of the visit report (SearchReport).
        /// </summary>
        public class ReportList
        {
            public int AttendanceId { get; set; }
            public string VisitorFirstName { get; set; }
            public string VisitorLastName { get; set; }
            public string VisitorFullName { get; set; }
            public string HostFullName { get; set; }
            public DateTime CheckInDateTime { get; set; }
            public DateTime? CheckOutDateTime { get; set; }
            public string CardNumber { get; set; }
            public string Entrance { get; set; }
            public string VisitorReason { get; set; }
            public string Company { get; set; }
            public string CustomFieldHeader1 { get; set; }
            public string CustomFieldValue1 { get; set; }
            public string CustomFieldHeader2 { get; set; }
            public string CustomFieldValue2 { get; set; }
            public string CustomFieldHeader3 { get; set; }
            public string CustomFieldValue3 { get; set; }
        }

        /// <summary>
        /// One visit of today for the visit list: names and times as text, Status true once closed.
        /// </summary>
        public class AttendanceDay
        {
            public Attendance attendance { get; set; }
            public string HostName { get; set; }
            public string VisitorName { get; set; }
            public string CheckInDateTime { get; set; }
            public string CheckOutDateTime { get; set; }
            public bool Status { get; set; }
        }

        /// <summary>
        /// A third-party user offered for import, with its department's name and a check box.
        /// </summary>
        public class UserInfoDetail : BindableBase
        {
            private bool isChecked;
            public UserInfo userInfo { get; set; }
            public string DepartmentName { get; set; }
            public bool IsChecked { get { return isChecked; } set { SetProperty(ref isChecked, value); } }
        }

        /// <summary>
        /// An entrance with the controller door it is linked to (AccessDoor is that door as text),
        /// its door flags and a check box.
        /// </summary>
        public class EntranceDoorDetail : BindableBase
        {
            private bool isChecked, isDropBox, isEntrance;
            private MachineDoor _machineDoor;
            private string accessDoor;
            public Entrance entrance { get; set; }
            public MachineDoor machineDoor { get { return _machineDoor; } set { SetProperty(ref _machineDoor, value); } }
            public string AccessDoor { get { return accessDoor; } set { SetProperty(ref accessDoor, value); } }
            public bool IsDropBox { get { return isDropBox; } set { SetProperty(ref isDropBox, value); } }
            public bool IsEntrance { get { return isEntrance; } set { SetProperty(ref isEntrance, value); } }
            public bool IsChecked { get { return isChecked; } set { SetProperty(ref isChecked, value); } }
        }

        /// <summary>
        /// A user with its role for the user-role screen; like CardDetail, setting the user looks
        /// up its role.
        /// </summary>
        public class ZKUserRole : BindableBase
        {
            private ZKUser _zKUser;
            private Role _role;
            private string roleName;
            private bool isChecked;
            public ZKUser zKUser
            {
                get { return _zKUser; }
                set
                {
                    if (!SetProperty(ref _zKUser, value)) return;
                    role = value == null ? null : Helper.getRole(value.RoleId);
                    RoleName = role == null ? null : role.RoleName;
                }
            }
            public Role role { get { return _role; } set { SetProperty(ref _role, value); } }
            public string RoleName { get { return roleName; } set { SetProperty(ref roleName, value); } }
            public bool IsChecked { get { return isChecked; } set { SetProperty(ref isChecked, value); } }
        }
    }
}
