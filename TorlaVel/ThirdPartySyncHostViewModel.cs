/*
 * Lists third-party users from the selected department who have no card code yet (no card code's
 * extUserId equals their badge number), have no host with the same first and last name, and are
 * not in the visitor or building departments. The user checks entries, and syncData turns the
 * checked ones into preview Host objects in cb_TorlaVelHost. AddRecord then inserts each preview
 * host whose name pair is not already stored, reloads the source list and reports how many were
 * saved. Changing the department or the CodeSource prefix reloads the source list, and TotalSource
 * and TotalTorlaVel follow the two lists' sizes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DM = TorlaVel.Helper;
using System.Windows.Markup;
using TorlaVelDAL;
using TorlaVelDAL.Entities;
using System.Windows;
using TorlaVel.Security;
using System.Xml.Serialization;
using TorlaVel;
using static TorlaVel.Security.SecurityList;
using System.Net.NetworkInformation;
namespace TorlaVel
{
    class ThirdPartySyncHostViewModel : BindableBase
    {
        public ZKUser zkUserLogged;
        /// <summary>
        /// DEPTID of the department whose code equals the Visitors type id as text; when no
        /// department matches it is the DEPTID of a fresh Departments.
        /// </summary>
        public int visitorDeptId;
        public int buildingDeptId;
        public ICommand ShowCommand { get; private set; }
        /// <summary>
        /// Replaced on every loadUserInfo call; its extUserId values decide which users count as
        /// already imported.
        /// </summary>
        public List<CardCode> cardCodeList = new List<CardCode>();
        /// <summary>
        /// Source list bound to the view; each entry wraps a user, its check state and its
        /// department's name.
        /// </summary>
        public ObservableCollection<Helper.UserInfoDetail> cb_ThirdPartyUserInfo { get; private set; }
        /// <summary>
        /// Preview built by syncData and read by AddRecord; it is only replaced on the next sync.
        /// </summary>
        public ObservableCollection<Host> cb_TorlaVelHost { get; private set; }
        public ObservableCollection<Departments> cb_departments { get; set; }
        public Departments ancestorDepartment = new Departments();

        Departments selectedDepartments;
        CardCode selectedCardCode;
        Host newHost;
        string codeSource;
        string codeTorlaVel;
        Helper.UserInfoDetail selectedUserInfoDetail;
        private ICommand addCommand;
        private RelayCommand cancelCommand;
        private bool _canExecute = true;
        bool isSelectAll = false;
        int totalSource;
        int totalTorlaVel;
        /// <summary>
        /// Order matters here: the department ids and cb_ThirdPartyUserInfo must exist before
        /// SelectedDepartments is set, because that setter calls loadUserInfo, which clears the
        /// list and filters by those ids.
        /// </summary>
        public ThirdPartySyncHostViewModel()
        {
            cb_ThirdPartyUserInfo = new ObservableCollection<Helper.UserInfoDetail>();
            cb_departments = new ObservableCollection<Departments>();
            Helper.getDepartmentList().ForEach(cb_departments.Add);

            visitorDeptId = (cb_departments.FirstOrDefault(t => t.code == ((int)Helper.deparmentTypeId.Visitors).ToString()) ?? new Departments()).DEPTID;
            buildingDeptId = (cb_departments.FirstOrDefault(t => t.code == ((int)Helper.deparmentTypeId.BuildingName).ToString()) ?? new Departments()).DEPTID;

            // Selecting the first department triggers the initial load; with no departments it
            // stays null and nothing is loaded.
            SelectedDepartments = cb_departments.FirstOrDefault();

            cb_TorlaVelHost = new ObservableCollection<Host>();
        }

        private void ShowMethod()
        {
            ABM_ART window = new ABM_ART();
            window.Show();
        }

        /// <summary>
        /// Builds the strings "1" to "1000" in order; for a range of 3 the join gives "1,2,3" and
        /// the split gives ["1","2","3"].
        /// </summary>
        public List<string> getNumbers()
        {
            return string.Join(",", Enumerable.Range(1, 1000)).Split(',').ToList();
        }

        /// <summary>
        /// A null prefix becomes empty so StartsWith matches every name; for the prefix "Jo",
        /// "John" passes and "Mary" does not.
        /// </summary>
        private void loadUserInfo(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                strValue = String.Empty;

            cardCodeList = Helper.getCardCodeList();
            List<string> importedUser = cardCodeList.Select(t => t.extUserId).ToList();
            List<Host> importedHost = Helper.getHostList();

            cb_ThirdPartyUserInfo.Clear();
            // SelectedDepartments is dereferenced inside the filter, so this expects a department
            // to be selected. Department names are looked up in cb_departments for display.
            Helper.getUserInfoList()
                .Where(t => !importedUser.Any(x => x == t.BadgeNumber))
                .Where(t => !importedHost.Any(x => x.FirstName == t.Name && x.LastName == t.LastName))
                .Where(t => t.Name.StartsWith(strValue) && t.DEFAULTDEPTID != visitorDeptId && t.DEFAULTDEPTID != buildingDeptId)
                .Where(t => t.DEFAULTDEPTID == SelectedDepartments.DEPTID)
                .Select(t => new Helper.UserInfoDetail
                {
                    userInfo = t,
                    IsChecked = false,
                    DepartmentName = cb_departments.FirstOrDefault(x => x.DEPTID == t.DEFAULTDEPTID).DEPTNAME

                }).ToList().ForEach(cb_ThirdPartyUserInfo.Add);

            // Keeps TotalSource equal to the number of listed users.
            loadSourceCount();
        }
        public Departments SelectedDepartments
        {
            get { return selectedDepartments; }
            set
            {
                // Unchanged selections return early, so the list is not reloaded for them.
                if (Equals(selectedDepartments, value)) return;
                selectedDepartments = value;
                if (selectedDepartments != null)
                    loadUserInfo(string.Empty);
                OnPropertyChanged("SelectedDepartments");
            }
        }
        public CardCode SelectedCardCode
        {
            get { return selectedCardCode; }
            set
            {
                if (Equals(selectedCardCode, value)) return;
                selectedCardCode = value;
                OnPropertyChanged("SelectedCardCode");
            }
        }
        /// <summary>
        /// Created on first read, so bindings never see null.
        /// </summary>
        public Host NewHost
        {
            get
            {
                if (newHost == null)
                    newHost = new Host();
                return newHost;
            }
            set
            {
                if (Equals(newHost, value)) return;
                newHost = value;
                OnPropertyChanged("NewHost");
            }
        }
        public string CodeSource
        {
            get { return codeSource; }
            set
            {
                if (Equals(codeSource, value)) return;
                codeSource = value;
                OnPropertyChanged("CodeSource");
                // Each edit of the prefix reloads the list, after the change notification has been
                // raised.
                loadUserInfo(codeSource);
            }
        }
        public string CodeTorlaVel
        {
            get { return codeTorlaVel; }
            set
            {
                if (Equals(codeTorlaVel, value)) return;
                codeTorlaVel = value;
                OnPropertyChanged("CodeTorlaVel");
            }
        }
        public Helper.UserInfoDetail SelectedUserInfoDetail
        {
            get { return selectedUserInfoDetail; }
            set
            {
                if (Equals(selectedUserInfoDetail, value)) return;
                selectedUserInfoDetail = value;
                OnPropertyChanged("SelectedUserInfoDetail");
            }
        }

        /// <summary>
        /// Returns a new command object on every read.
        /// </summary>
        public ICommand SyncCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    syncData();
                });
            }
        }

        /// <summary>
        /// Only checked entries are converted. The previous preview is discarded, so with nothing
        /// checked the preview becomes empty and TotalTorlaVel becomes 0.
        /// </summary>
        public void syncData()
        {
            var itemsToSync = cb_ThirdPartyUserInfo.Where(t => t.IsChecked).Select(t => t.userInfo).ToList();

            cb_TorlaVelHost.Clear();
            foreach (var item in itemsToSync)
            {
                cb_TorlaVelHost.Add(convertUserInfoToHost(item));
            }
            loadZKVisitiorCount();
        }

        /// <summary>
        /// Copies the name, last name and OPHONE, and uses the department name as Company.
        /// </summary>
        private Host convertUserInfoToHost(UserInfo userInfo)
        {
            var host = new Host();

            host.FirstName = userInfo.Name;
            host.LastName = userInfo.LastName;
            host.FirstName = userInfo.Name;
            host.PhoneNumber = userInfo.OPHONE;
            host.Company = cb_departments.FirstOrDefault(t => t.DEPTID == userInfo.DEFAULTDEPTID).DEPTNAME;

            return host;
        }

        public ICommand AddCommand
        {
            get
            {
                // Created once and cached in addCommand.
                return addCommand ?? (addCommand = new CommandHandler(() => AddRecord(), _canExecute));
            }
        }

        /// <summary>
        /// Does nothing and shows no message when the preview is empty.
        /// </summary>
        public void AddRecord()
        {
            int countSaved = 0;
            int countUnsaved = 0;

            if (cb_TorlaVelHost.Count > 0)
            {
                List<Host> hostList = new List<Host>();
                // Read once before the loop, so each name check compares against the hosts stored
                // before this call.
                hostList = Helper.getHostList();

                Host newHost = new Host();

                foreach (var host in cb_TorlaVelHost)
                {
                    newHost = host;
                    // A host counts as a duplicate when both FirstName and LastName match an
                    // existing host; duplicates go to countUnsaved.
                    if (!hostList.Any(t => t.FirstName == newHost.FirstName && t.LastName == newHost.LastName))
                    {
                        // Whether the insert succeeded is decided by Helper.InsertHost's return
                        // value.
                        if (Helper.InsertHost(ref newHost))
                            countSaved++;
                        else
                            countUnsaved++;
                    }
                    else
                        countUnsaved++;
                    // Only the local variable is replaced; the preview entry itself is untouched.
                    newHost = new Host();
                }
                // Reloading with the current prefix drops newly inserted users, since their name
                // pair now matches a stored host.
                loadUserInfo(codeSource);
                // Only the saved count is shown to the user.
                MessageBox.Show(string.Format(Language.getString("nSavedRecords"), countSaved));
            }

        }
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }
        public Action CancelAction { get; set; }
        /// <summary>
        /// Runs whatever CancelAction the view assigned.
        /// </summary>
        public void CloseCancel(object obj)
        {
            CancelAction();
        }
        public bool IsSelectAll
        {
            get { return isSelectAll; }
            // Always applies, with no equality check, so setting the same value again re-checks or
            // re-unchecks every entry.
            set
            {
                isSelectAll = value;
                if (isSelectAll)
                {
                    SelectAll();
                }
                else
                {
                    DeselectAll();
                }
                OnPropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// Touches only the entries loaded now; a later reload brings entries back unchecked.
        /// </summary>
        private void SelectAll()
        {
            foreach (var item in cb_ThirdPartyUserInfo)
            {
                item.IsChecked = true;
            }
        }

        private void DeselectAll()
        {
            foreach (var item in cb_ThirdPartyUserInfo)
            {
                item.IsChecked = false;
            }
        }

        public int TotalSource
        {
            get { return totalSource; }
            set
            {
                if (Equals(totalSource, value)) return;
                totalSource = value;
                OnPropertyChanged("TotalSource");
            }
        }
        private void loadSourceCount()
        {
            TotalSource = cb_ThirdPartyUserInfo.Count();
        }
        public int TotalTorlaVel
        {
            get { return totalTorlaVel; }
            set
            {
                if (Equals(totalTorlaVel, value)) return;
                totalTorlaVel = value;
                OnPropertyChanged("TotalTorlaVel");
            }
        }
        /// <summary>
        /// Keeps TotalTorlaVel equal to the preview size.
        /// </summary>
        private void loadZKVisitiorCount()
        {
            TotalTorlaVel = cb_TorlaVelHost.Count();
        }

    }
}
