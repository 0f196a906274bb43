/*
 * Backs a WPF form that checks a visitor in. It loads hosts, companies, free cards, visit reasons,
 * document types and the configured custom fields through Helper, and holds the form inputs in
 * bindable properties. Setters cascade: choosing a visitor or a host copies its data into the form
 * fields, and most setters also set an IsChecked flag that marks which part of the visit has data.
 * SaveVisit stores, in order, a new visitor with its document when none is selected, then
 * insurance coverage, attendance data, the attendance and the card status; most steps run only
 * while the earlier ones succeeded. The view must assign the Action hooks, such as TakeSnapshot
 * and SetDefaultPhoto, because the commands and several setters call them with no null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static TorlaVel.Helper;
using TorlaVelDAL.Entities;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;

namespace TorlaVel.NewVisitor
{
    public class NewVisitorViewModel : ObservableObject, IPageViewModel
    {
        #region Constructor

        /// <summary>
        /// Item sources for the form's combo boxes, filled in InitViewModel. Only the card list has
        /// a public setter, and refreshCardStatus may replace it with a new collection.
        /// </summary>
        public ObservableCollection<Host> cb_NewVistitor_Company { get; private set; }
        public ObservableCollection<CardCode> cb_NewVisitor_Card { get; set; }
        public ObservableCollection<VisitReason> cb_NewVisitor_VisitReason { get; private set; }
        public ObservableCollection<DocType> cb_DocType { get; private set; }
        public ObservableCollection<string> cb_HostCompany { get; private set; }
        public ObservableCollection<HostComboBox> cb_NewVisitor_HostFullName { get; private set; }

        int _attendanceId = 0;

        public NewVisitorViewModel (ZKUserModel zkUserModel) {

            // Loads every list from the database before uiFactory exists, so nothing reached from
            // InitViewModel during construction may use uiFactory.
            InitViewModel (zkUserModel);

            // FromCurrentSynchronizationContext throws InvalidOperationException when the current
            // thread has no synchronization context, so the view model has to be built on the UI
            // thread. Tasks started through this factory then run on that thread.
            uiFactory = new TaskFactory (TaskScheduler.FromCurrentSynchronizationContext ());
        }

        #endregion

        #region IPageViewModel Members

        ZKUserModel zkUserModel;
        public Document photoImage = new Document ();
        Microsoft.Practices.Prism.Commands.DelegateCommand < object > _showpopup;
        public ZKUserModel userModel;
        /// <summary>
        /// Starts as an empty Entrance. InitViewModel replaces it with the application's entrance
        /// or the user model's entrance, and SaveVisit writes its EntranceId onto each attendance.
        /// </summary>
        public Entrance SelectedEntrance = new Entrance ();
        public TaskFactory uiFactory;
        /// <summary>
        /// Optional replacement for reloading the card list. When it is assigned, refreshCardStatus
        /// calls it instead of querying Helper.
        /// </summary>
        public Action RefreshCardStatus;

        public void InitViewModel (ZKUserModel zkUserModel) {
            userModel = zkUserModel;
            // The application-wide entrance is used only when no user model is given, and a
            // supplied user model takes precedence. If both are null, SelectedEntrance keeps its
            // current value.
            if (ApplicationViewModel.Instance != null && zkUserModel == null)
                SelectedEntrance = ApplicationViewModel.Instance.entrance;
            else
            if (zkUserModel != null)
                SelectedEntrance = zkUserModel.entrance;

            cb_NewVistitor_Company = new ObservableCollection<Host> ();
            // Hosts are fetched here for the company list, and fetched again below for the
            // host-name combo.
            Helper.getHostList ().ForEach (cb_NewVistitor_Company.Add);

            cb_HostCompany = new ObservableCollection<string> ();
            cb_HostCompany.Add ("");
            // The leading empty string lets the company filter be left blank. Companies follow
            // with duplicates removed; hosts at companies A, B and A give three entries: empty, A
            // and B.
            cb_NewVistitor_Company.Select (t => t.Company).Distinct ().ToList ().ForEach (cb_HostCompany.Add);

            // When this runs from the constructor, RefreshCardStatus is still null, so the card
            // list is loaded straight from Helper.
            refreshCardStatus ();

            cb_NewVisitor_VisitReason = new ObservableCollection<VisitReason> ();
            Helper.getVisitReasonList ().ForEach (cb_NewVisitor_VisitReason.Add);

            cb_DocType = new ObservableCollection<DocType> ();
            Helper.getDocTypeList ().ForEach (cb_DocType.Add);

            cb_NewVisitor_HostFullName = new ObservableCollection<HostComboBox> ();
            // Each host is wrapped in a HostComboBox for the name combo. Choosing one sets
            // SelectedHost through SelectedHostComboBox.
            Helper.getHostList ().Select (t => new HostComboBox () { host = t }).ToList ().ForEach (cb_NewVisitor_HostFullName.Add);

            // Setting IsMale to true also sets IsFemale to false through the paired setters below.
            IsMale = true;

            // Loads the labels, ids and visibility of the three custom fields from the current
            // settings and empties their values.
            updateCustomFields (true);
            // Fills lastAttendance so the print command can print the latest visit even before
            // this form saves one.
            updateLastAttendance ();
            // The print control is enabled only when the printer parameter exists and is flagged
            // as displayed.
            SetTPrinterSWEnable ();
        }

        /// <summary>
        /// Either delegates to the RefreshCardStatus hook or rebuilds cb_NewVisitor_Card from
        /// Helper's list of available cards.
        /// </summary>
        public void refreshCardStatus () {
            if (RefreshCardStatus != null)
                RefreshCardStatus ();
            else {
                cb_NewVisitor_Card = new ObservableCollection<CardCode> ();
                // After a save, the card that was used is removed from this collection, not
                // reloaded.
                Helper.getAvailableCardList ().ForEach (cb_NewVisitor_Card.Add);
            }
        }

        /// <summary>
        /// Flags that mark which parts of the visit hold data: visitor, host, reason, card, ART,
        /// document, plate and device. They are set by the setters of the matching fields, and
        /// SaveVisit does not read them.
        /// </summary>
        bool isCheckedVisitor = false;
        public bool IsCheckedVisitor {
            get {
                return isCheckedVisitor;
            }
            set
            {
                // Each setter in this class returns early when the value is unchanged. No change
                // notice is raised in that case, and setters that set each other, such as IsMale
                // and IsFemale, stop after one round instead of looping.
                if (object.Equals(isCheckedVisitor, value))
                    return;
                isCheckedVisitor = value;
                OnPropertyChanged("IsCheckedVisitor");
            }
        }

        bool isCheckedHost = false;

        public bool IsCheckedHost {
            get {
                return isCheckedHost;
            }
            set
            {
                if (object.Equals(isCheckedHost, value))
                    return;
                isCheckedHost = value;
                OnPropertyChanged("IsCheckedHost");
            }
        }

        bool isCheckedVisitReason = false;

        public bool IsCheckedVisitReason {
            get {
                return isCheckedVisitReason;
            }
            set
            {
                if (object.Equals(isCheckedVisitReason, value))
                    return;
                isCheckedVisitReason = value;
                OnPropertyChanged("IsCheckedVisitReason");
            }
        }

        bool isCheckedCard = false;

        public bool IsCheckedCard {
            get {
                return isCheckedCard;
            }
            set
            {
                if (object.Equals(isCheckedCard, value))
                    return;
                isCheckedCard = value;
                OnPropertyChanged("IsCheckedCard");
            }
        }

        bool isCheckedART = false;

        public bool IsCheckedART {
            get {
                return isCheckedART;
            }
            set
            {
                if (object.Equals(isCheckedART, value))
                    return;
                isCheckedART = value;
                OnPropertyChanged("IsCheckedART");
            }
        }

        bool isCheckedDocument = false;

        public bool IsCheckedDocument {
            get {
                return isCheckedDocument;
            }
            set
            {
                if (object.Equals(isCheckedDocument, value))
                    return;
                isCheckedDocument = value;
                OnPropertyChanged("IsCheckedDocument");
            }
        }

        bool isCheckedInfoPlate = false;

        public bool IsCheckedInfoPlate {
            get {
                return isCheckedInfoPlate;
            }
            set
            {
                if (object.Equals(isCheckedInfoPlate, value))
                    return;
                isCheckedInfoPlate = value;
                OnPropertyChanged("IsCheckedInfoPlate");
            }
        }

        bool isCheckedDevice = false;

        public bool IsCheckedDevice {
            get {
                return isCheckedDevice;
            }
            set
            {
                if (object.Equals(isCheckedDevice, value))
                    return;
                isCheckedDevice = value;
                OnPropertyChanged("IsCheckedDevice");
            }
        }

        string fullFileName;

        public string FullFileName {
            get {
                return fullFileName;
            }
            set
            {
                if (object.Equals(fullFileName, value))
                    return;
                fullFileName = value;
                OnPropertyChanged("FullFileName");
                // Any non-empty path counts as an attached document, and SaveVisit reads the file
                // at this path when it creates a new visitor. IsCheckedDocument is shared with
                // SelectedDocument, so whichever was set last decides the flag: choosing a
                // document and then clearing the path leaves the flag false.
                if (!string.IsNullOrEmpty(fullFileName))
                    IsCheckedDocument = true;
                else
                    IsCheckedDocument = false;
            }
        }
        ART selectedART;

        public ART SelectedART {
            get {
                return selectedART;
            }
            set
            {
                if (object.Equals(selectedART, value))
                    return;
                selectedART = value;
                OnPropertyChanged("SelectedART");

                // A non-null selection sets IsCheckedART; null clears it.
                if (selectedART != null)
                    IsCheckedART = true;
                else
                    IsCheckedART = false;
            }
        }

        InsuranceCoverage selectedInsuranceCoverage;

        /// <summary>
        /// An InsuranceCoverageId of 0 marks a coverage that is not yet stored. SaveVisit inserts
        /// such a coverage through the backing field before linking its id to the attendance.
        /// </summary>
        public InsuranceCoverage SelectedInsuranceCoverage {
            get {
                return selectedInsuranceCoverage;
            }
            set
            {
                if (object.Equals(selectedInsuranceCoverage, value))
                    return;
                selectedInsuranceCoverage = value;
                OnPropertyChanged("SelectedInsuranceCoverage");
            }
        }

        Document selectedDocument;

        /// <summary>
        /// SaveVisit fills this with the file bytes and name from FullFileName, then passes the
        /// backing field by reference to Helper.InsertDocument. If Helper replaces the instance
        /// there, the new one is stored without passing through this setter.
        /// </summary>
        public Document SelectedDocument {
            get {
                return selectedDocument;
            }
            set
            {
                if (object.Equals(selectedDocument, value))
                    return;
                selectedDocument = value;
                OnPropertyChanged("SelectedDocument");

                if (selectedDocument != null)
                    IsCheckedDocument = true;
                else
                    IsCheckedDocument = false;
            }
        }

        /// <summary>
        /// The visit that printLastAttendance prints. updateLastAttendance sets it after
        /// InitViewModel and after each successful save.
        /// </summary>
        Attendance lastAttendance;

        Attendance selectedAttendance;
        public Attendance SelectedAttendance {
            get {
                // Never returns null: the first read creates an empty Attendance without a change
                // notice. SaveVisit fills this object and inserts it by reference to the backing
                // field.
                return selectedAttendance ?? (selectedAttendance = new Attendance ());
            }
            set
            {
                if (object.Equals(selectedAttendance, value))
                    return;
                selectedAttendance = value;
                OnPropertyChanged("SelectedAttendance");
            }
        }

        AttendanceData selectedAttendanceData;

        public AttendanceData SelectedAttendanceData {
            get {
                return selectedAttendanceData;
            }
            set
            {
                if (object.Equals(selectedAttendanceData, value))
                    return;
                selectedAttendanceData = value;
                OnPropertyChanged("SelectedAttendanceData");

                // Setting null leaves IsCheckedDevice unchanged. A non-null record sets the flag
                // when either of its device texts is non-empty, and clears it otherwise.
                if (selectedAttendanceData != null)
                {
                    if (!string.IsNullOrEmpty(selectedAttendanceData.DeviceInfo1) || !string.IsNullOrEmpty(selectedAttendanceData.DeviceInfo2))
                        IsCheckedDevice = true;
                    else
                        IsCheckedDevice = false;
                }
            }
        }

        string deviceInfo1;

        public string DeviceInfo1 {
            get {
                return deviceInfo1;
            }
            set
            {
                if (object.Equals(deviceInfo1, value))
                    return;
                deviceInfo1 = value;
                OnPropertyChanged("DeviceInfo1");

                // Any non-null value, including an empty string, sets the device flag. Null clears
                // the flag only when DeviceInfo2 is also null or empty.
                if (deviceInfo1 != null)
                    IsCheckedDevice = true;
                else 
                if (string.IsNullOrEmpty(DeviceInfo2))
                    IsCheckedDevice = false;
            }
        }

        string deviceInfo2;

        public string DeviceInfo2 {
            get {
                return deviceInfo2;
            }
            set
            {
                if (object.Equals(deviceInfo2, value))
                    return;
                deviceInfo2 = value;
                OnPropertyChanged("DeviceInfo2");

                // Same rule as DeviceInfo1: null clears the flag only when DeviceInfo1 is null or
                // empty.
                if (deviceInfo2 != null)
                    IsCheckedDevice = true;
                else
                    if (string.IsNullOrEmpty(DeviceInfo1))
                    IsCheckedDevice = false;
            }
        }

        string comments;

        public string Comments {
            get {
                return comments;
            }
            set
            {
                if (object.Equals(comments, value))
                    return;
                comments = value;
                OnPropertyChanged("Comments");
            }
        }

        string licensePlate;

        public string LicensePlate {
            get {
                return licensePlate;
            }
            set
            {
                if (object.Equals(licensePlate, value))
                    return;
                licensePlate = value;
                OnPropertyChanged("LicensePlate");

                // A non-empty plate sets IsCheckedInfoPlate. SaveVisit copies the plate onto the
                // attendance.
                if (!string.IsNullOrEmpty(licensePlate))
                    IsCheckedInfoPlate = true;
                else
                    IsCheckedInfoPlate = false;
            }
        }

        string _PhoneNumber = string.Empty;

        public string PhoneNumber {
            get {
                // Reading never yields null: a null stored by the setter becomes an empty string
                // on the next read, with no change notice. The number is saved in the attendance
                // data, not on the visitor.
                return _PhoneNumber ?? (_PhoneNumber = string.Empty);
            }
            set
            {
                if (object.Equals(_PhoneNumber, value))
                    return;
                _PhoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// The SelectedVisitor setter sets this to false when an existing visitor is chosen and
        /// back to true when the visitor is cleared.
        /// </summary>
        bool isVisitorEditable = true;
        public bool IsVisitorEditable {
            get {
                return isVisitorEditable;
            }
            set
            {
                if (object.Equals(isVisitorEditable, value))
                    return;
                isVisitorEditable = value;
                OnPropertyChanged("IsVisitorEditable");
            }
        }
        #region TakePhoto
        /// <summary>
        /// Assigned by the view to capture a photo. TakeSnapshotAction calls it with no null check,
        /// so an unassigned hook throws NullReferenceException.
        /// </summary>
        public Action TakeSnapshot {
            get;
            set;
        }

        /// <summary>
        /// Assigned by the view to show the placeholder photo. It is called when the visitor is
        /// cleared, and through setDefaultImage whenever SourceImage is read while empty, so it
        /// must be set before the view reads SourceImage.
        /// </summary>
        public Action SetDefaultPhoto {
            get;
            set;
        }

        ICommand takePhotoCommand;
        public ICommand TakePhotoCommand {
            get {
                // Created on first read and reused after that; running it calls
                // TakeSnapshotAction.
                return takePhotoCommand??(takePhotoCommand = new CommandHandler(()=>TakeSnapshotAction(),true));
            }
        }

        public void TakeSnapshotAction()
        {
            TakeSnapshot();
        }
        #endregion

        /// <summary>
        /// Fixed page name required by IPageViewModel.
        /// </summary>
        public string Name
        {
            get { return "Attendance"; }

        }

        #endregion

        #region SelectedHostComboBox

        byte[] byteImage;

        /// <summary>
        /// Raw photo bytes for the current visit. SaveVisit stores them on a new visitor. For an
        /// existing visitor, it stores them and updates the visitor when this array is not the same
        /// object as the visitor's PhotoImage.
        /// </summary>
        public byte[] ByteImage
        {
            get
            {
                return byteImage;
            }
            set
            {
                if (object.Equals(byteImage, value))
                    return;
                byteImage = value;
                OnPropertyChanged("ByteImage");
            }
        }

        HostComboBox selectedHostComboBox;

        public HostComboBox SelectedHostComboBox {
            get
            {
                return selectedHostComboBox;
            }
            set
            {
                if (object.Equals(selectedHostComboBox, value))
                    return;
                selectedHostComboBox = value;
                OnPropertyChanged("SelectedHostComboBox");

                // Unwraps the combo item into SelectedHost, whose setter fills or clears the host
                // query fields.
                if (selectedHostComboBox != null)
                    SelectedHost = selectedHostComboBox.host;
                else
                    SelectedHost = null;
            }
        }

        string _qFullName = string.Empty;

        /// <summary>
        /// The host query fields hold either the chosen host's data or search terms typed for
        /// SearchHost. Their getters return an empty string instead of null.
        /// </summary>
        public string qFullName {
            get {
                return _qFullName ?? (_qFullName = string.Empty);
            }
            set
            {
                if (object.Equals(_qFullName, value))
                    return;
                _qFullName = value;
                OnPropertyChanged("qFullName");
            }
        }

        string _qFloor2 = string.Empty;
        public string qFloor2 {
            get {
                return _qFloor2 ?? (_qFloor2 = string.Empty);
            }
            set
            {
                if (object.Equals(_qFloor2, value))
                    return;
                _qFloor2 = value;
                OnPropertyChanged("qFloor2");
            }
        }

        string _qFloor = string.Empty;
        string qFloor {
            get {
                return _qFloor ?? (_qFloor = string.Empty);
            }
            set
            {
                if (object.Equals(_qFloor, value))
                    return;
                _qFloor = value;
                OnPropertyChanged("qFloor");
            }
        }

        string _qPhoneNumber = string.Empty;

        public string qPhoneNumber {
            get {
                return _qPhoneNumber ?? (_qPhoneNumber = string.Empty);
            }
            set
            {
                if (object.Equals(_qPhoneNumber, value))
                    return;
                _qPhoneNumber = value;
                OnPropertyChanged("qPhoneNumber");
            }
        }

        string _qSelectedCompany = string.Empty;

        public string qSelectedCompany {
            get {
                return _qSelectedCompany ?? (_qSelectedCompany = string.Empty);
            }
            set
            {
                if (object.Equals(_qSelectedCompany, value))
                    return;
                _qSelectedCompany = value;
                OnPropertyChanged("qSelectedCompany");
            }
        }

        RelayCommand searchHostCommand;

        public ICommand SearchHostCommand {
            get
            {
                return searchHostCommand ?? (searchHostCommand = new RelayCommand(SearchHost));
            }
        }

        /// <summary>
        /// Does nothing while a host is selected. Otherwise it looks a host up from the query
        /// fields, wraps the result, and assigns it; that sets SelectedHost, which copies the
        /// host's name, phone, company and floor back into the query fields. If the lookup returns
        /// null, SelectedHost is already null and its setter returns early, so the typed search
        /// terms stay in place.
        /// </summary>
        public void SearchHost(object obj)
        {
            if (SelectedHost == null)
            {
                SelectedHostComboBox = new HostComboBox () { host = Helper.getHost(qFullName, qPhoneNumber, qSelectedCompany, qFloor2) };
            }
        }

        bool isEnablePrinter;

        /// <summary>
        /// Reads the printer parameter once. A missing parameter, or one not flagged as displayed,
        /// disables printing from the form.
        /// </summary>
        private void SetTPrinterSWEnable()
        {
            SystemParameter ip = Helper.GetPrinterIP ();
            if (ip != null && ip.IsDisplayed)
                IsEnablePrinter = true;
            else
                IsEnablePrinter = false;
        }

        public bool IsEnablePrinter {
            get
            {
                return isEnablePrinter;
            }
            set
            {
                if (object.Equals(isEnablePrinter, value))
                    return;
                isEnablePrinter = value;
                OnPropertyChanged("IsEnablePrinter");
            }
        }

        Host selectedHost;

        public Host SelectedHost
        {
            get
            {
                return selectedHost;
            }
            set
            {
                if (object.Equals(selectedHost, value))
                    return;
                selectedHost = value;
                OnPropertyChanged("SelectedHost");

                if (selectedHost != null)
                {
                    // The full name is the first and last name joined by one space; first name A
                    // and last name B give "A B".
                    qFullName = selectedHost.FirstName + " " + selectedHost.LastName;
                    qPhoneNumber = selectedHost.PhoneNumber;
                    qSelectedCompany = selectedHost.Company;
                    qFloor2 = selectedHost.Floor;

                    IsCheckedHost = true;
                }
                else
                {
                    qFullName = string.Empty;
                    qPhoneNumber = string.Empty;
                    qSelectedCompany = string.Empty;
                    qFloor2 = string.Empty;

                    IsCheckedHost = false;
                }
            }
        }

        /// <summary>
        /// Resets the three custom fields. With true, Helper replaces the three new SystemParameter
        /// objects through the out arguments; with false they stay as new, blank objects. Field
        /// values are emptied in both cases.
        /// </summary>
        void updateCustomFields (bool isCurrentCustomField) {
            SystemParameter CF1 = new SystemParameter ();
            SystemParameter CF2 = new SystemParameter ();
            SystemParameter CF3 = new SystemParameter ();

            if (isCurrentCustomField)
                Helper.GetCurrentCustomFieldAttendance (out CF1, out CF2, out CF3);

            CustomField1 = string.Empty;
            // A null setting is read as a new SystemParameter, so the code never dereferences
            // null. Visibility is written to the backing fields; the labels and ids go through
            // their properties.
            cFVisibility_1 = (CF1 ?? new SystemParameter ()).IsDisplayed ? Visibility.Visible : Visibility.Hidden;
            CustomFieldLabel_1 = (CF1 ?? new SystemParameter ()).ParameterValue;
            CustomFieldId1 = (CF1 ?? new SystemParameter ()).SystemParameterId;

            CustomField2 = string.Empty;
            cFVisibility_2 = (CF2 ?? new SystemParameter ()).IsDisplayed ? Visibility.Visible : Visibility.Hidden;
            CustomFieldLabel_2 = (CF2 ?? new SystemParameter ()).ParameterValue;
            CustomFieldId2 = (CF2 ?? new SystemParameter ()).SystemParameterId;

            CustomField3 = string.Empty;
            cFVisibility_3 = (CF3 ?? new SystemParameter ()).IsDisplayed ? Visibility.Visible : Visibility.Hidden;
            CustomFieldLabel_3 = (CF3 ?? new SystemParameter ()).ParameterValue;
            CustomFieldId3 = (CF3 ?? new SystemParameter ()).SystemParameterId;
        }
        Visitor selectedVisitor;
        Visitor newVisitor;
        public Visitor SelectedVisitor {
            get {
                return selectedVisitor;
            }
            set
            {
                if (object.Equals(selectedVisitor, value))
                    return;
                // Photo bytes that are none, or still those of the visitor left, are no new
                // snapshot, so they follow the visitor now chosen.
                if (ByteImage == null || (selectedVisitor != null && ByteImage == selectedVisitor.PhotoImage))
                    ByteImage = value?.PhotoImage;
                selectedVisitor = value;
                OnPropertyChanged("SelectedVisitor");

                if (selectedVisitor != null)
                {
                    FirstName = selectedVisitor.FirstName;
                    LastName = selectedVisitor.LastName;
                    // Only "M" counts as male. Any other stored value, including null, selects
                    // female.
                    IsMale = (selectedVisitor.Gender == "M");
                    // The document type is matched by id in cb_DocType, which gives null when the
                    // id is not in the list.
                    SelectedDocType = cb_DocType.FirstOrDefault (t => t.DocTypeId == selectedVisitor.DocTypeId);
                    DocNumber = selectedVisitor.DocNumber.ToString ();
                    Company = selectedVisitor.Company;
                    SourceImage = Helper.LoadImage (selectedVisitor.PhotoImage);

                    IsCheckedVisitor = true;
                    IsVisitorEditable = false;
                }
                else
                {
                    FirstName = string.Empty;
                    LastName = string.Empty;
                    IsMale = true;
                    SelectedDocType = null;
                    DocNumber = string.Empty;
                    Company = null;
                    // Needs the SetDefaultPhoto hook; clearing the visitor throws
                    // NullReferenceException if the hook is unassigned.
                    SetDefaultPhoto();

                    IsCheckedVisitor = false;
                    IsVisitorEditable = true;
                }
            }
        }
        /// <summary>
        /// Holds the visitor SaveVisit builds. It is inserted by reference to its backing field, so
        /// Helper may replace the instance.
        /// </summary>
        public Visitor NewVisitor {
            get {
                return newVisitor;
            }
            set
            {
                if (object.Equals(newVisitor, value))
                    return;
                newVisitor = value;
                OnPropertyChanged("NewVisitor");
            }
        }

        RelayCommand cleanCommand;

        public ICommand CleanCommand {
            get
            {
                return cleanCommand ?? (cleanCommand = new RelayCommand(CleanFields));
            }
        }

        /// <summary>
        /// Resets every form input and selection so the next visit starts empty, then reloads the
        /// custom field settings. The argument is ignored.
        /// </summary>
        public void CleanFields(object obj)
        {
            qFullName = string.Empty;
            qPhoneNumber = string.Empty;
            qSelectedCompany = null;
            qFloor2 = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            SelectedDocType = null;
            Company = string.Empty;
            DocNumber = string.Empty;
            SelectedDocType = null;
            IsMale = true;
            SelectedCardCode = null;
            SelectedVisitReason = null;
            // Clearing the visitor also calls SetDefaultPhoto and sets IsVisitorEditable back to
            // true.
            SelectedVisitor = null;
            SelectedART = null;
            SelectedInsuranceCoverage = null;
            FullFileName = string.Empty;
            LicensePlate = null;
            PhoneNumber = string.Empty;
            DeviceInfo1 = null;
            DeviceInfo2 = null;
            Comments = null;
            ByteImage = null;
            SelectedHost = null;
            SelectedDocument = null;
            // Calls the SetDefaultPhoto hook, so the hook must be assigned before the form is
            // cleared.
            setDefaultImage();
            SelectedDocType = null;
            updateCustomFields (true);
        }

        /// <summary>
        /// Hooks the view assigns to open dialogs. Each command below invokes its hook with no null
        /// check.
        /// </summary>
        public Action AddDocument {
            get;
            set;
        }

        RelayCommand addDocumentCommand;
        public ICommand AddDocumentCommand {
            get {
                return addDocumentCommand ?? (addDocumentCommand = new RelayCommand (AddDocumentAction));
            }
        }

        public void AddDocumentAction(object obj)
        {
            this.AddDocument();
        }

        public Action AddART {
            get;
            set;
        }

        RelayCommand artCommand;

        public ICommand ARTCommand {
            get
            {
                return artCommand ?? (artCommand = new RelayCommand(AddARTAction));
            }
        }

        public void AddARTAction(object obj)
        {
            AddART();
        }

        public Action SearchVisitor {
            get;
            set;
        }
       
        RelayCommand searchVisitorCommand;
        public ICommand SearchVisitorCommand {
            get
            {
                return searchVisitorCommand ?? (searchVisitorCommand = new RelayCommand(searchVisitorAction));
            }
        }

        public void searchVisitorAction(object obj)
        {
            this.SearchVisitor();
        }

        public Action MoreInfo {
            get;
            set;
        }
       
        RelayCommand moreInfoCommand;
        public ICommand MoreInfoCommand {
            get
            {
                return moreInfoCommand ?? (moreInfoCommand = new RelayCommand(MoreInfoAction));
            }
        }

        public void MoreInfoAction(object obj)
        {
            MoreInfo();
        }

        RelayCommand saveVisitCommand;

        public ICommand SaveVisitCommand {
            get
            {
                return saveVisitCommand ?? (saveVisitCommand = new RelayCommand(SaveVisit));
            }
        }

        /// <summary>
        /// Saves one check-in from the form. Every outcome ends in a message box: missing data
        /// names what is absent, a failed step shows the visit error, and exceptions, such as an
        /// unreadable document file, show their own message. On success the visit is printed and
        /// the form is cleared.
        /// </summary>
        public void SaveVisit(object obj)
        {
            try
            {
                bool executionSucceed = true;

                long docNumber;

                // A new visitor is created only when none is selected, the document type, number,
                // first name and last name are filled, and the number parses as a long. For
                // example, "00123" is stored as "123", while "12A" skips creation and leads to the
                // no-visitor message.
                if (SelectedVisitor == null
                     && SelectedDocType != null
                     && !string.IsNullOrEmpty(DocNumber)
                     && !string.IsNullOrEmpty(FirstName)
                     && !string.IsNullOrEmpty(LastName)
                     && long.TryParse(DocNumber, out docNumber))
                {
                    this.NewVisitor = new Visitor();
                    this.NewVisitor.FirstName = FirstName;
                    this.NewVisitor.LastName = LastName;
                    this.NewVisitor.DocNumber = docNumber.ToString();
                    this.NewVisitor.DocTypeId = SelectedDocType.DocTypeId;
                    this.NewVisitor.Company = Company;
                    this.NewVisitor.PhotoImage = ByteImage;
                    this.NewVisitor.Gender = IsMale?"M":"F";

                    // The document is stored before the visitor so its DocumentId can be put on
                    // the visitor. If the document insert fails, the visitor insert is skipped.
                    if (!string.IsNullOrEmpty(FullFileName))
                    {
                        if (SelectedDocument == null)
                            SelectedDocument = new Document();
                        // ReadAllBytes throws if the file is missing or locked, and the catch
                        // below shows that error.
                        SelectedDocument.DocImage1 = System.IO.File.ReadAllBytes(FullFileName);
                        SelectedDocument.DocName1 = System.IO.Path.GetFileName(FullFileName);
                        // Passed by reference to the backing field, so the instance Helper leaves
                        // there is the one whose DocumentId is read next.
                        executionSucceed = Helper.InsertDocument(ref selectedDocument);
                        this.NewVisitor.DocumentId = SelectedDocument.DocumentId;
                    }

                    if (executionSucceed)
                    {
                        // Passed by reference to newVisitor, so any instance Helper puts there is
                        // what NewVisitor returns afterward.
                        executionSucceed = Helper.InsertVisitor(ref newVisitor);
                        // Goes through the setter, which reloads the form fields and photo from
                        // the new visitor and marks it as selected. A visitor that failed to
                        // insert is not selected, so the next save creates it again.
                        if (executionSucceed)
                            SelectedVisitor = this.NewVisitor;
                    }
                }

                // A host, a visit reason and a visitor are required. When no visitor exists,
                // including after a failed insert, the no-visitor message is shown; any other gap
                // shows the minimum-data message.
                if (SelectedHost == null
                    || SelectedVisitReason == null
                    || SelectedVisitor == null
                    || !executionSucceed)
                {
                    if (SelectedVisitor == null)
                        MessageBox.Show(Language.getString("noVisitorLoadedNewVisitor"));
                    else
                        MessageBox.Show(Language.getString("minimumDataNewVisitor"));
                    executionSucceed = false;
                }
                else
                {
                    // Byte arrays are compared by reference, so a new snapshot counts as changed
                    // even when its bytes match the stored ones.
                    if(SelectedVisitor.PhotoImage != ByteImage)
                    {
                        SelectedVisitor.PhotoImage = ByteImage;
                        executionSucceed = Helper.UpdateVisitor(SelectedVisitor);
                    }

                    SelectedAttendance.VisitorId = SelectedVisitor.VisitorId;
                    // Host, visitor and reason were checked above. Only the card and the entrance
                    // fall back to blank objects, whose ids are stored when nothing is selected.
                    SelectedAttendance.HostId = SelectedHost.HostId;
                    SelectedAttendance.VisitReasonId = SelectedVisitReason.VisitReasonId;
                    SelectedAttendance.CardCodeId = (SelectedCardCode ?? new CardCode()).CardCodeId;
                    SelectedAttendance.EntranceId = (SelectedEntrance ?? new Entrance()).EntranceId;
                    SelectedAttendance.LicensePlate = LicensePlate;
                    SelectedAttendance.CheckInDateTime = DateTime.Now;
                    // The key holds the check-in time to the minute as a twelve-digit number, year
                    // first, so keys sort in time order. Seconds are dropped, so two visits in the
                    // same minute share a key.
                    SelectedAttendance.CheckInDateKey = long.Parse(SelectedAttendance.CheckInDateTime.ToString("yyyyMMddHHmm"));
                    // An id of 0 marks a coverage created in the form. It is inserted through its
                    // backing field so that its stored id can be linked on the next line.
                    if(SelectedInsuranceCoverage != null && SelectedInsuranceCoverage.InsuranceCoverageId == 0)
                        executionSucceed = Helper.InsertInsuranceCoverage(ref selectedInsuranceCoverage);
                    SelectedAttendance.InsuranceCoverageId = (SelectedInsuranceCoverage ?? new InsuranceCoverage()).InsuranceCoverageId;

                    // Copies the comments, device texts, phone number and custom field values into
                    // SelectedAttendanceData, creating the record first if needed.
                    LoadAttendanceData();
                    if (executionSucceed)
                        executionSucceed = Helper.InsertAttendanceData(ref selectedAttendanceData);

                    if (executionSucceed)
                    {
                        // The attendance data is stored first because the attendance carries its
                        // id.
                        SelectedAttendance.AttendanceDataId = SelectedAttendanceData.AttendanceDataId;
                        executionSucceed = Helper.InsertAttendance(ref selectedAttendance);
                    }

                    if (executionSucceed && SelectedCardCode != null)
                    {
                        // The card gets the status whose name matches the localized in-use text.
                        // It leaves the available list only after its update succeeds.
                        SelectedCardCode.CardStatusId = Helper.getCardStatus(Language.getString("cardStatusInUse")).CardStatusId;
                        executionSucceed = Helper.UpdateCardCode(SelectedCardCode);
                        if (executionSucceed)
                            cb_NewVisitor_Card.Remove(SelectedCardCode);
                    }

                    if (executionSucceed)
                    {
                        // Uses the attendance just inserted when it now has an id above zero;
                        // otherwise asks Helper for the latest one.
                        updateLastAttendance ();

                        // Prints only if the printer is enabled; the argument is ignored.
                        printLastAttendance (1);
                        MessageBox.Show(Language.getString("visitSuccesful"));
                        // Clears the form, including the custom fields, for the next visitor.
                        CleanFields(1);
                    }
                    else
                        MessageBox.Show(Language.getString("visitError"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        RelayCommand printLastAttendanceCommand;

        public ICommand PrintLastAttendanceCommand {
            get
            {
                return printLastAttendanceCommand ?? (printLastAttendanceCommand = new RelayCommand(printLastAttendance));
            }
        }

        /// <summary>
        /// Prints only when the printer parameter exists and is flagged as displayed, and a visit
        /// has been saved. The argument is ignored.
        /// </summary>
        public void printLastAttendance(object obj)
        {
            SystemParameter ip = Helper.GetPrinterIP ();
            if (ip != null && ip.IsDisplayed && lastAttendance != null)
            {
                // The related card, entrance, visitor, host and reason are looked up for the
                // attendance being printed.
                CardCode cardCode = Helper.getCardCode (lastAttendance);
                Entrance entrance = Helper.getEntrance (lastAttendance);
                Visitor visitor = Helper.getVisitor (lastAttendance);
                Host host = Helper.getHost (lastAttendance);
                VisitReason visitReason = Helper.getVisitReason (lastAttendance);

                // The company name heads the ticket. Without that setting, the value of a blank
                // parameter is used.
                string company = (Helper.GetCompanyName () ?? new SystemParameter ()).ParameterValue;
                StringBuilder sb = new StringBuilder (company);
                sb.AppendLine ();
                sb.AppendLine ("=====================");
                sb.AppendLine ($"Ticket Id: {lastAttendance.AttendanceId}");
                // The hh specifier prints the hour on a 12-hour clock.
                sb.AppendLine ($"Fecha y Hora: {lastAttendance.CheckInDateTime.ToString("dd/MM/yyyy hh:mm:ss")}");
                sb.AppendLine ($"Entrada: {entrance.EntranceName}");
                sb.AppendLine ($"Visitante: {visitor.FirstName} {visitor.LastName}");
                sb.AppendLine ($"Recibe/Responsable: {host.FirstName} {host.LastName}");
                sb.AppendLine ($"Motivo: {visitReason.Reason}");
                sb.AppendLine ("=====================");

                // The whole ticket is sent to the printer as one block of text.
                Helper.sendToPrinter (sb.ToString ());
            }
        }

        /// <summary>
        /// Uses the attendance this form has stored, recognized by an id above zero, and otherwise
        /// asks Helper for the latest one. Reading SelectedAttendance here creates an empty one if
        /// none exists.
        /// </summary>
        public void updateLastAttendance () {
            if (SelectedAttendance != null && SelectedAttendance.AttendanceId > 0)
                lastAttendance = SelectedAttendance;
            else {
                lastAttendance = Helper.GetLastAttendance ();
            }
        }

        /// <summary>
        /// Creates the record through the property setter when it is missing, then copies the
        /// form's values and the three custom field ids into it. An existing record is overwritten,
        /// not replaced.
        /// </summary>
        void LoadAttendanceData () {
            if (SelectedAttendanceData == null)
                SelectedAttendanceData = new AttendanceData ();

            SelectedAttendanceData.Comments = Comments;
            SelectedAttendanceData.DeviceInfo1 = DeviceInfo1;
            SelectedAttendanceData.DeviceInfo2 = DeviceInfo2;
            SelectedAttendanceData.PhoneNumber = PhoneNumber;
            SelectedAttendanceData.CustomFieldValue1 = CustomField1;
            SelectedAttendanceData.CustomFieldId1 = CustomFieldId1;
            SelectedAttendanceData.CustomFieldValue2 = CustomField2;
            SelectedAttendanceData.CustomFieldId2 = CustomFieldId2;
            SelectedAttendanceData.CustomFieldValue3 = CustomField3;
            SelectedAttendanceData.CustomFieldId3 = CustomFieldId3;
        }
        #endregion

        #region props

        public int AttendanceId {
            get
            {
                return _attendanceId;
            }
            set
            {
                if (value != _attendanceId)
                {
                    _attendanceId = value;
                    OnPropertyChanged ("AttendanceId");
                }
            }
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);
        Attendance currentAttendance;
        public Attendance CurrentAttendance {
            get
            {
                return currentAttendance;
            }
            set
            {
                if (value != currentAttendance) {
                    currentAttendance = value;
                    OnPropertyChanged ("CurrentAttendance");
                }
            }
        }

        string firstName;
        public string FirstName {
            get {
                return firstName;
            }
            set
            {
                if (object.Equals(firstName, value))
                    return;
                firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        string lastName;
        public string LastName {
            get {
                return lastName;
            }
            set
            {
                if (object.Equals(lastName, value))
                    return;
                lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        DocType selectedDocType;
        public DocType SelectedDocType {
            get {
                return selectedDocType;
            }
            set
            {
                if (object.Equals(selectedDocType, value))
                    return;
                selectedDocType = value;
                OnPropertyChanged("SelectedDocType");
            }
        }

        string docNumber;
        public string DocNumber {
            get {
                return docNumber;
            }
            set
            {
                if (object.Equals(docNumber, value))
                    return;
                docNumber = value;
                OnPropertyChanged("DocNumber");
            }
        }

        string validationVisitorError;

        public string ValidationVisitorError {
            get {
                return validationVisitorError;
            }
            set
            {
                if (object.Equals(validationVisitorError, value))
                    return;
                validationVisitorError = value;
                OnPropertyChanged("ValidationVisitorError");
            }
        }

        bool isMale;

        public bool IsMale {
            get {
                return isMale;
            }
            set
            {
                if (object.Equals(isMale, value))
                    return;
                isMale = value;
                OnPropertyChanged("IsMale");

                // IsMale and IsFemale keep each other opposite. Setting IsMale to false sets
                // IsFemale to true, whose setter assigns IsMale = false; the equality guard stops
                // that call, so the pair settles after one round.
                IsFemale = !IsMale;
            }
        }

        bool isFemale;

        public bool IsFemale {
            get {
                return isFemale;
            }
            set
            {
                if (object.Equals(isFemale, value))
                    return;
                isFemale = value;
                OnPropertyChanged("IsFemale");

                IsMale = !IsFemale;
            }
        }

        string company;

        public string Company {
            get {
                return company;
            }
            set
            {
                if (object.Equals(company, value))
                    return;
                company = value;
                OnPropertyChanged("Company");
            }
        }


        string customField1;

        /// <summary>
        /// Value typed into the first custom field. LoadAttendanceData saves it in the attendance
        /// data together with CustomFieldId1.
        /// </summary>
        public string CustomField1 {
            get {
                return customField1;
            }
            set
            {
                if (object.Equals(customField1, value))
                    return;
                customField1 = value;
                OnPropertyChanged("CustomField1");
            }
        }

        Visibility cFVisibility_1;

        /// <summary>
        /// Visible when the first custom field's setting is flagged as displayed, otherwise Hidden.
        /// In WPF, Hidden keeps the field's layout space.
        /// </summary>
        public Visibility CFVisibility_1
        {
            get
            {
                return cFVisibility_1;
            }
            set
            {
                if (object.Equals(cFVisibility_1, value))
                    return;
                cFVisibility_1 = value;
                OnPropertyChanged("CFVisibility_1");
            }
        }

        int customFieldId1;

        /// <summary>
        /// Id of the setting that defines the first field, stored next to its value.
        /// </summary>
        public int CustomFieldId1
        {
            get
            {
                return customFieldId1;
            }
            set
            {
                if (object.Equals(customFieldId1, value))
                    return;
                customFieldId1 = value;
                OnPropertyChanged("CustomFieldId1");
            }
        }

        string customFieldLabel_1;

        /// <summary>
        /// Caption for the first field, taken from the setting's ParameterValue.
        /// </summary>
        public string CustomFieldLabel_1
        {
            get
            {
                return customFieldLabel_1;
            }
            set
            {
                if (object.Equals(customFieldLabel_1, value))
                    return;
                customFieldLabel_1 = value;
                OnPropertyChanged("CustomFieldLabel_1");
            }
        }

        /// <summary>
        /// Custom fields 2 and 3 follow the same rules as field 1, with their own settings.
        /// </summary>
        string customField2;

        public string CustomField2
        {
            get
            {
                return customField2;
            }
            set
            {
                if (object.Equals(customField2, value))
                    return;
                customField2 = value;
                OnPropertyChanged("CustomField2");
            }
        }

        Visibility cFVisibility_2;

        public Visibility CFVisibility_2
        {
            get
            {
                return cFVisibility_2;
            }
            set
            {
                if (object.Equals(cFVisibility_2, value))
                    return;
                cFVisibility_2 = value;
                OnPropertyChanged("CFVisibility_2");
            }
        }

        int customFieldId2;

        public int CustomFieldId2
        {
            get
            {
                return customFieldId2;
            }
            set
            {
                if (object.Equals(customFieldId2, value))
                    return;
                customFieldId2 = value;
                OnPropertyChanged("CustomFieldId2");
            }
        }

        string customFieldLabel_2;

        public string CustomFieldLabel_2
        {
            get
            {
                return customFieldLabel_2;
            }
            set
            {
                if (object.Equals(customFieldLabel_2, value))
                    return;
                customFieldLabel_2 = value;
                OnPropertyChanged("CustomFieldLabel_2");
            }
        }

        string customField3;

        public string CustomField3
        {
            get
            {
                return customField3;
            }
            set
            {
                if (object.Equals(customField3, value))
                    return;
                customField3 = value;
                OnPropertyChanged("CustomField3");
            }
        }

        Visibility cFVisibility_3;

        public Visibility CFVisibility_3
        {
            get
            {
                return cFVisibility_3;
            }
            set
            {
                if (object.Equals(cFVisibility_3, value))
                    return;
                cFVisibility_3 = value;
                OnPropertyChanged("CFVisibility_3");
            }
        }

        int customFieldId3;

        public int CustomFieldId3
        {
            get
            {
                return customFieldId3;
            }
            set
            {
                if (object.Equals(customFieldId3, value))
                    return;
                customFieldId3 = value;
                OnPropertyChanged("CustomFieldId3");
            }
        }

        string customFieldLabel_3;

        public string CustomFieldLabel_3
        {
            get
            {
                return customFieldLabel_3;
            }
            set
            {
                if (object.Equals(customFieldLabel_3, value))
                    return;
                customFieldLabel_3 = value;
                OnPropertyChanged("CustomFieldLabel_3");
            }
        }

        CardCode selectedCardCode;

        /// <summary>
        /// Optional. Without a card, the attendance stores the id of a blank CardCode. After a
        /// successful save, the card's status is updated and it is removed from cb_NewVisitor_Card.
        /// </summary>
        public CardCode SelectedCardCode {
            get {
                return selectedCardCode;
            }
            set
            {
                if (object.Equals(selectedCardCode, value))
                    return;
                selectedCardCode = value;
                OnPropertyChanged("SelectedCardCode");

                if (selectedCardCode != null)
                {
                    IsCheckedCard = true;
                }
                else
                    IsCheckedCard = false;
            }
        }

        VisitReason selectedVisitReason;

        /// <summary>
        /// Required for saving; SaveVisit stores its VisitReasonId on the attendance.
        /// </summary>
        public VisitReason SelectedVisitReason {
            get
            {
                return selectedVisitReason;
            }
            set
            {
                if (object.Equals(selectedVisitReason, value))
                    return;
                selectedVisitReason = value;
                OnPropertyChanged("SelectedVisitReason");

                if (selectedVisitReason != null)
                    IsCheckedVisitReason = true;
                else
                    IsCheckedVisitReason = false;
            }
        }

        private void DisplayPopup (object param) {
            MessageBox.Show ("Pop up need to be open Here");
        }

        public Microsoft.Practices.Prism.Commands.DelegateCommand < object > ShowPopup
        {
            get
            {
                if ( _showpopup == null)
                {
                    _showpopup = new Microsoft.Practices.Prism.Commands.DelegateCommand<object> (DisplayPopup);
                }
                return _showpopup;
            }
        }

        ImageSource sourceImage;

        public ImageSource SourceImage
        {
            get
            {
                // An empty image makes the getter run the SetDefaultPhoto hook through
                // setDefaultImage. It then returns whatever that hook left in SourceImage, which
                // is null if the hook set nothing.
                if (sourceImage == null)
                    setDefaultImage();
                return sourceImage;
            }
            set
            {
                if (object.Equals(sourceImage, value))
                    return;
                sourceImage = value;
                OnPropertyChanged("SourceImage");
            }
        }

        void setDefaultImage()
        {
            SetDefaultPhoto();
        }
        #endregion
    }
}
