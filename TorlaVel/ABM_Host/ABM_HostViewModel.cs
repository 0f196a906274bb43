/*
 * Backs the page for finding, adding and editing hosts. The constructor fills the host list and a
 * company list that starts with a blank entry, then loads the custom field definitions a new host
 * would get. Setting SelectedHost, from SearchHost or from the binding, switches between modes: a
 * host copies its values into the editable properties and turns on update mode, while null clears
 * them and returns to add mode. On success, AddHost and UpdateHost build or change a Host from
 * those editable properties, hand it to Helper and then clear the form. The photo is kept twice:
 * as an ImageSource for display and as a byte array for saving.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Linq;
using TorlaVelDAL.Entities;
using log4net;

using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace TorlaVel.ABM_Host {
    internal class ABM_HostViewModel : ObservableObject, IPageViewModel {

        #region Properties
        private ICommand takePhotoCommand;
        /// <summary>
        /// Raw photo bytes saved with the host. It is null when no photo is set, and CleanHost and
        /// clearing the selection both reset it to null.
        /// </summary>
        private byte[] byteImage;

        /// <summary>
        /// Search criteria bound to the search fields. Their getters turn null into an empty
        /// string, so Helper.getHost never receives null from them.
        /// </summary>
        private string _qFullName;
        private string _qFloor;
        private string _qPhoneNumber;
        private string _qSelectedCompany;

        #endregion Properties
        public string Name {
            get {
                return "ABM Host";
            }
        }

        public void refreshCardStatus() { }

        public ObservableCollection<Host> cb_Host { get; private set; }
        public ObservableCollection<string> cb_HostCompany { get; set; }

        public Document photoImage = new Document();

        /// <summary>
        /// The blank first entry gives the company combo box a no-company choice. The rest are the
        /// distinct companies of the loaded hosts, so two hosts at one company give one entry.
        /// updateCustomFields(true) loads the definitions for a new host, since no host is selected
        /// yet.
        /// </summary>
        public ABM_HostViewModel() {
            cb_Host = new ObservableCollection<Host>();
            cb_HostCompany = new ObservableCollection<string>();

            Helper.getHostList().ForEach(cb_Host.Add);
            cb_HostCompany.Add("");
            cb_Host.Select(t => t.Company).Distinct().ToList().ForEach(cb_HostCompany.Add);

            updateCustomFields(true);
        }

        /// <summary>
        /// Passed to each CommandHandler here, and nothing in this class changes it. Add and update
        /// availability is exposed separately through CanExecuteAdd and CanExecuteUpdate.
        /// </summary>
        private bool _canExecute = true;

        /// <summary>
        /// Property to toggle the visibility of the button based if the host already has a host selected or not. 
        /// </summary>
        private bool canExecuteAdd = true;

        /// <summary>
        /// Property to toggle the visibility of the button based if the host already has a host selected or not. 
        /// </summary>
        private bool canExecuteUpdate = false;

        #region "Snapshot"
        /// <summary>
        /// Assigned from outside to the routine that captures a photo. TakeSnapshotAction invokes
        /// it directly, so it has to be set before TakePhotoCommand runs.
        /// </summary>
        public Action TakeSnapshot { get; set; }

        public void TakeSnapshotAction() {
            TakeSnapshot();
        }

        public ICommand TakePhotoCommand {
            get {
                return takePhotoCommand ?? (takePhotoCommand = new CommandHandler(() => TakeSnapshotAction(), _canExecute));
            }
        }

        public byte[] ByteImage {
            get {
                return byteImage;
            }
            set {
                // Equals on two arrays compares references. Assigning a different array with the
                // same bytes therefore still raises a change notification.
                if (Equals(byteImage, value))
                    return;
                byteImage = value;
                OnPropertyChanged();
            }
        }
        #endregion "Snapshot"
        #region "Search"
        public string qFullName {
            get { return _qFullName ?? (_qFullName = string.Empty); }
            set {
                if (Equals(_qFullName, value)) return;
                _qFullName = value;
                this.OnPropertyChanged();
            }
        }

        private string qFloor {
            get { return _qFloor ?? (_qFloor = string.Empty); }
            set {
                if (Equals(_qFloor, value)) return;
                _qFloor = value;
                this.OnPropertyChanged();
            }
        }

        public string qPhoneNumber {
            get { return _qPhoneNumber ?? (_qPhoneNumber = string.Empty); }
            set {
                if (Equals(_qPhoneNumber, value)) return;
                _qPhoneNumber = value;
                this.OnPropertyChanged();
            }
        }

        public string qSelectedCompany {
            get { return _qSelectedCompany ?? (_qSelectedCompany = string.Empty); }
            set {
                if (Equals(_qSelectedCompany, value)) return;
                _qSelectedCompany = value;
                this.OnPropertyChanged();
            }
        }

        private ICommand searchCommand;
        public ICommand SearchCommand {
            get {
                return searchCommand ?? (searchCommand = new CommandHandler(() => SearchHost(), _canExecute));
            }
        }

        /// <summary>
        /// The three criteria go to Helper.getHost as they are. A null result shows a localized
        /// message and also passes through the SelectedHost setter. If a host was selected, the
        /// form is cleared and returns to add mode; if none was, the setter returns early and
        /// nothing changes.
        /// </summary>
        public void SearchHost() {
            SelectedHost = Helper.getHost(qFullName, qPhoneNumber, qSelectedCompany);
            if (SelectedHost == null) MessageBox.Show(Language.getString("searchfailABMHost"));
        }

        private Host selectedHost;

        public Host SelectedHost {
            get {
                return selectedHost;
            }
            set {
                if (Equals(selectedHost, value)) return;
                selectedHost = value;
                OnPropertyChanged();

                // selectedHost is already assigned at this point. The CustomField setters rely on
                // that when updateCustomFields(false) runs, because they read SelectedHost for the
                // new host's stored values.
                if (selectedHost != null) {
                    FirstName = selectedHost.FirstName;
                    LastName = selectedHost.LastName;
                    PhoneNumber = selectedHost.PhoneNumber;
                    // Saves read NewCompany. SelectedCompany only follows the loaded host and is
                    // cleared with it.
                    SelectedCompany = selectedHost.Company;
                    NewCompany = selectedHost.Company;
                    Floor = selectedHost.Floor;
                    // The photo is kept as bytes too, so an update without a new snapshot keeps it.
                    Image = Helper.LoadImage(selectedHost.PhotoImage);
                    ByteImage = selectedHost.PhotoImage;
                    updateCustomFields(false);
                    // Update mode. CanExecuteUpdate is always set to the opposite of
                    // CanExecuteAdd, so exactly one of the two is true.
                    CanExecuteAdd = false;
                    CanExecuteUpdate = !CanExecuteAdd;
                }
                else {
                    FirstName = string.Empty;
                    LastName = string.Empty;
                    PhoneNumber = string.Empty;
                    SelectedCompany = string.Empty;
                    NewCompany = string.Empty;
                    Floor = string.Empty;
                    // Resets the form to the bundled default image with no bytes, then loads the
                    // custom field definitions for a new host again.
                    Image = setDefaultImage();
                    ByteImage = null;
                    updateCustomFields(true);
                    CanExecuteAdd = true;
                    CanExecuteUpdate = !CanExecuteAdd;
                }

            }
        }
        #endregion "Search"
        #region "CustomFields"
        private SystemParameter customField1;
        /// <summary>
        /// The getter never returns null: it creates an empty SystemParameter on demand. That lets
        /// AddHost read CustomField1.SystemParameterId even after null was assigned.
        /// </summary>
        public SystemParameter CustomField1 {
            get { return customField1 ?? (customField1 = new SystemParameter()); }
            set {
                if (Equals(customField1, value)) return;
                customField1 = value;
                OnPropertyChanged();

                // A displayed field shows its label from ParameterValue and, when a host is
                // selected, that host's stored value. Otherwise the field is Hidden, which keeps
                // its layout space, and its label and value are emptied, so AddHost stores no id
                // for it.
                if (customField1 != null && customField1.IsDisplayed) {
                    IsVisibleCF_1 = Visibility.Visible;
                    CustomFieldLabel_1 = customField1.ParameterValue;
                    CustomField_1 = SelectedHost == null ? string.Empty : SelectedHost.CustomFieldValue1;
                }
                else {
                    IsVisibleCF_1 = Visibility.Hidden;
                    CustomFieldLabel_1 = string.Empty;
                    CustomField_1 = string.Empty;
                }
            }
        }

        private SystemParameter customField2;
        /// <summary>
        /// Same pattern as CustomField1, applied to the second custom field and its own label,
        /// value and visibility properties.
        /// </summary>
        public SystemParameter CustomField2 {
            get { return customField2 ?? (customField2 = new SystemParameter()); }
            set {
                if (Equals(customField2, value)) return;
                customField2 = value;
                OnPropertyChanged();

                if (customField2 != null && customField2.IsDisplayed) {
                    IsVisibleCF_2 = Visibility.Visible;
                    CustomFieldLabel_2 = customField2.ParameterValue;
                    CustomField_2 = SelectedHost == null ? string.Empty : SelectedHost.CustomFieldValue2;
                }
                else {
                    IsVisibleCF_2 = Visibility.Hidden;
                    CustomFieldLabel_2 = string.Empty;
                    CustomField_2 = string.Empty;
                }
            }
        }

        /// <summary>
        /// true asks Helper for the definitions in effect now, as for a new host; false asks for
        /// those tied to SelectedHost. Both results are assigned through the setters, so labels,
        /// values and visibility follow.
        /// </summary>
        private void updateCustomFields(bool isCurrentCustomField) {
            SystemParameter s1, s2;

            if (isCurrentCustomField)
                Helper.GetCurrentCustomFieldHost(out s1, out s2);
            else
                Helper.GetCustomField(SelectedHost, out s1, out s2);

            CustomField1 = s1;
            CustomField2 = s2;
        }
        #endregion "CustomFields"
        #region "Generic Buttons"
        /// <summary>
        /// Builds a new DelegateCommand on every read. It switches the main window to the first
        /// page view model without saving anything on this page.
        /// </summary>
        public ICommand CancelCommand {
            get {
                return new DelegateCommand(() => {
                    ApplicationViewModel.Instance.CurrentPageViewModel = ApplicationViewModel.Instance.PageViewModels[0];
                });
            }
        }
        public bool CanExecuteAdd {
            get {
                return canExecuteAdd;
            }
            set {
                if (Equals(canExecuteAdd, value)) return;
                canExecuteAdd = value;
                OnPropertyChanged();
            }
        }

        private ICommand addCommand;
        public ICommand AddCommand {
            get {
                return addCommand ?? (addCommand = new CommandHandler(() => AddHost(), _canExecute));
            }
        }

        public void AddHost() {
            // With a host selected this returns at once, so AddHost never creates a second record
            // from a loaded host.
            if (SelectedHost != null) return;
            Host h = new Host();
            h.FirstName = FirstName;
            h.LastName = LastName;
            h.Company = NewCompany;
            h.PhoneNumber = PhoneNumber;
            h.Floor = Floor;
            // A custom field id is stored only together with a non-empty value. An empty field
            // leaves both its id and value unset on the new host.
            if (!string.IsNullOrEmpty(CustomField_1)) {
                h.CustomFieldId1 = CustomField1.SystemParameterId;
                h.CustomFieldValue1 = CustomField_1;
            }
            if (!string.IsNullOrEmpty(CustomField_2)) {
                h.CustomFieldId2 = CustomField2.SystemParameterId;
                h.CustomFieldValue2 = CustomField_2;
            }
            h.PhotoImage = ByteImage;
            // InsertHost takes the host by reference. On success, the company is appended to
            // cb_HostCompany and the form is cleared. On failure, the entered values stay in
            // place.
            if (!Helper.InsertHost(ref h)) MessageBox.Show(Language.getString("insertRecordError"));
            else {
                MessageBox.Show(Language.getString("addSuccesful"));
                cb_HostCompany.Add(h.Company);
                CleanHost();
            }
        }

        public bool CanExecuteUpdate {
            get {
                return canExecuteUpdate;
            }
            set {
                if (Equals(canExecuteUpdate, value)) return;
                canExecuteUpdate = value;
                OnPropertyChanged();
            }
        }

        private ICommand updateCommand;
        public ICommand UpdateCommand {
            get {
                return updateCommand ?? (updateCommand = new CommandHandler(() => UpdateHost(), _canExecute));
            }
        }

        /// <summary>
        /// Does nothing unless checkChanges finds a difference, so pressing update with no edits
        /// shows no message. The edits are written onto the SelectedHost object itself before
        /// Helper.UpdateHost saves it; if the save fails, that object keeps the edited values.
        /// </summary>
        public void UpdateHost() {
            if (checkChanges()) {
                SelectedHost.Company = NewCompany;
                SelectedHost.CustomFieldValue1 = CustomField_1;
                SelectedHost.CustomFieldValue2 = CustomField_2;
                SelectedHost.FirstName = FirstName;
                SelectedHost.LastName = LastName;
                SelectedHost.Floor = Floor;
                SelectedHost.PhoneNumber = PhoneNumber;
                SelectedHost.PhotoImage = ByteImage;
                if (!Helper.UpdateHost(SelectedHost)) MessageBox.Show(Language.getString("modifiedError"));
                else {
                    MessageBox.Show(Language.getString("modifiedSuccesful"));
                    // CleanHost first sets the fields to null. Clearing SelectedHost then runs the
                    // null branch of its setter, which leaves them as empty strings, reloads the
                    // new-host custom fields and switches back to add mode.
                    CleanHost();
                    SelectedHost = null;
                }
            }
        }

        /// <summary>
        /// Any single difference makes the result true. Strings compare by value, but the photo
        /// compares by array reference: the bytes loaded with the host count as unchanged, while
        /// any new snapshot array counts as a change even if its bytes are identical.
        /// </summary>
        private bool checkChanges() {
            if (
                (selectedHost.Company != NewCompany) ||
                (selectedHost.CustomFieldValue1 != CustomField_1) ||
                (selectedHost.CustomFieldValue2 != CustomField_2) ||
                (selectedHost.FirstName != FirstName) ||
                (selectedHost.LastName != LastName) ||
                (selectedHost.PhoneNumber != PhoneNumber) ||
                (selectedHost.PhotoImage != ByteImage) ||
                (selectedHost.Floor != Floor)
              ) return true;
            return false;
        }

        #endregion "Generic Buttons"
        #region "Setter"
        private string firstName;
        public string FirstName {
            get {
                return firstName;
            }
            set {
                if (Equals(firstName, value)) return;
                firstName = value;
                OnPropertyChanged();
            }
        }

        private string lastName;
        public string LastName {
            get {
                return lastName;
            }
            set {
                if (Equals(lastName, value)) return;
                lastName = value;
                OnPropertyChanged();
            }
        }

        private string floor;
        public string Floor {
            get {
                return floor;
            }
            set {
                if (Equals(floor, value)) return;
                floor = value;
                OnPropertyChanged();
            }
        }

        private string selectedCompany;
        public string SelectedCompany {
            get {
                return selectedCompany;
            }
            set {
                if (Equals(selectedCompany, value)) return;
                selectedCompany = value;
                OnPropertyChanged();
            }
        }


        private string newCompany;
        public string NewCompany {
            get {
                return newCompany;
            }
            set {
                if (Equals(newCompany, value)) return;
                newCompany = value;
                OnPropertyChanged();
            }
        }

        private string phoneNumber;

        public string PhoneNumber {
            get {
                return phoneNumber;
            }
            set {
                if (Equals(phoneNumber, value)) return;
                phoneNumber = value;
                OnPropertyChanged();
            }
        }

        private string customField_1;
        public string CustomField_1 {
            get {
                return customField_1;
            }
            set {
                if (Equals(customField_1, value)) return;
                customField_1 = value;
                OnPropertyChanged();
            }
        }

        private string customFieldLabel_1;
        public string CustomFieldLabel_1 {
            get { return customFieldLabel_1; }
            set {
                if (Equals(customFieldLabel_1, value))
                    return;
                customFieldLabel_1 = value;
                OnPropertyChanged();
            }
        }

        private Visibility isVisibleCF_1;
        public Visibility IsVisibleCF_1 {
            get {
                return isVisibleCF_1;
            }
            set {
                if (Equals(isVisibleCF_1, value)) return;
                isVisibleCF_1 = value;
                OnPropertyChanged();
            }
        }

        private string customField_2;
        public string CustomField_2 {
            get {
                return customField_2;
            }
            set {
                if (Equals(customField_2, value)) return;
                customField_2 = value;
                OnPropertyChanged();
            }
        }

        private string customFieldLabel_2;
        public string CustomFieldLabel_2 {
            get { return customFieldLabel_2; }
            set {
                if (Equals(customFieldLabel_2, value))
                    return;
                customFieldLabel_2 = value;
                OnPropertyChanged();
            }
        }

        private Visibility isVisibleCF_2;
        public Visibility IsVisibleCF_2 {
            get {
                return isVisibleCF_2;
            }
            set {
                if (Equals(isVisibleCF_2, value)) return;
                isVisibleCF_2 = value;
                OnPropertyChanged();
            }
        }

        private ImageSource image;
        /// <summary>
        /// Falls back to the default image when nothing is set, so the view always has a picture to
        /// bind to.
        /// </summary>
        public ImageSource Image {
            get {
                if (image == null) image = setDefaultImage();
                return image;
            }
            set {
                if (Equals(image, value)) return;
                image = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// UriSource is assigned between BeginInit and EndInit, so the image is set up from the
        /// pack URI, a resource built into the application, when EndInit runs. Each call builds a
        /// new instance, so the Image setter always treats it as a change.
        /// </summary>
        private BitmapImage setDefaultImage() {
            //Se carga una imagen default (silueta)
            BitmapImage defaultImage = new BitmapImage();

            defaultImage.BeginInit();
            defaultImage.UriSource = new Uri("pack://application:,,,/Resources/silueta.png", UriKind.Absolute);
            defaultImage.EndInit();

            return defaultImage;
        }

        public Action SetDefaultPhoto { get; set; }
        #endregion "Setter"
        // Clean Values
        public void CleanHost() {
            // Sets the editable values to null rather than empty strings and puts the default
            // photo back. SelectedHost, SelectedCompany and the custom field labels and visibility
            // are not touched.
            FirstName = null;
            LastName = null;
            NewCompany = null;
            PhoneNumber = null;
            Floor = null;
            CustomField_1 = null;
            CustomField_2 = null;
            Image = setDefaultImage();
            ByteImage = null;
        }
    }
}
