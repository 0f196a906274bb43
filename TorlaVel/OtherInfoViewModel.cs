/*
 * Backs the dialog for extra visit details: the view binds the text fields, and Accept packs
 * phone, device and comment text into a new AttendanceData that the opener reads from
 * SelectedAttendanceData once the window is closed.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Mvvm;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// View model of the other-information dialog: phone, plate, devices and comments of the
    /// visit. Accept hands them back as SelectedAttendanceData; cancel leaves that null.
    /// </summary>
    class OtherInfoViewModel : BindableBase
    {
        private Visitor selectedVisitor;
        private AttendanceData selectedAttendanceData;
        private string phoneNumber, licensePlate, deviceInfo1, deviceInfo2, comments;
        private RelayCommand acceptCommand, cancelCommand;

        /// <summary>
        /// The only way the dialog closes itself; the view must set it before either command runs,
        /// since both call it directly.
        /// </summary>
        public Action CancelAction { get; set; }

        public Visitor SelectedVisitor { get { return selectedVisitor; } set { SetProperty(ref selectedVisitor, value); } }
        public AttendanceData SelectedAttendanceData { get { return selectedAttendanceData; } set { SetProperty(ref selectedAttendanceData, value); } }
        public string PhoneNumber { get { return phoneNumber; } set { SetProperty(ref phoneNumber, value); } }
        public string LicensePlate { get { return licensePlate; } set { SetProperty(ref licensePlate, value); } }
        public string DeviceInfo1 { get { return deviceInfo1; } set { SetProperty(ref deviceInfo1, value); } }
        public string DeviceInfo2 { get { return deviceInfo2; } set { SetProperty(ref deviceInfo2, value); } }
        public string Comments { get { return comments; } set { SetProperty(ref comments, value); } }

        public ICommand AcceptCommand => acceptCommand ?? (acceptCommand = new RelayCommand(Accept));
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new RelayCommand(o => CancelAction()));

        public void Accept(object obj)
        {
            // A new object on each accept replaces any earlier one rather than editing it.
            SelectedAttendanceData = new AttendanceData { PhoneNumber = PhoneNumber, DeviceInfo1 = DeviceInfo1, DeviceInfo2 = DeviceInfo2, Comments = Comments };
            // Accept closes through the same action as cancel; what tells the two apart afterwards
            // is that SelectedAttendanceData was set just before.
            CancelAction();
        }
    }
}
