/*
 * Lists users in the visitor department who have no card code yet (no card code's extUserId equals
 * their badge number), filtered by a name prefix. On sync, the checked users get consecutive card
 * code values, each made of the CodeTorlaVel prefix and a zero-padded number. The numbers start at
 * SelectedNumFrom, and the pad width is the length of the SelectedNumTo text. The range is checked
 * first: From must be below To, a code prefix must be given, and the range must hold every checked
 * user. AddRecord inserts each previewed card code whose value is not already stored, reloads the
 * source list and reports the saved count. The From and To lists offer the numbers "1" to "1000".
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
    class ThirdPartySyncViewModel : BindableBase
    {
        public ZKUser zkUserLogged;
        /// <summary>
        /// DEPTID of the department whose code equals the Visitors type id as text; it decides
        /// which users are listed.
        /// </summary>
        public int visitorDeptId;
        public int buildingDeptId;
        public ICommand ShowCommand { get; private set; }
        public List<CardCode> cardCodeList = new List<CardCode>();
        public ObservableCollection<Helper.UserInfoDetail> cb_ThirdPartyUserInfo { get; private set; }
        /// <summary>
        /// Preview of generated card codes, built by syncData and read by AddRecord.
        /// </summary>
        public ObservableCollection<CardCode> cb_TorlaVelCardCode { get; private set; }

        public ObservableCollection<string> cb_CodeNumFrom { get; private set; }
        public ObservableCollection<string> cb_CodeNumTo { get; private set; }

        public ObservableCollection<Departments> cb_departments { get; set; }


        CardCode selectedCardCode;
        CardCode newCardCode;
        string codeSource;
        string codeTorlaVel;
        string selectedNumFrom;
        string newNumFrom;
        string selectedNumTo;
        string newNumTo;
        Helper.UserInfoDetail selectedUserInfoDetail;
        private ICommand addCommand;
        private RelayCommand cancelCommand;
        private bool _canExecute = true;
        bool isSelectAll = false;
        int totalSource;
        int totalTorlaVel;
        /// <summary>
        /// visitorDeptId must be computed before loadUserInfo runs, because the filter keeps only
        /// that department. The source list must exist before that call, because it is cleared
        /// there.
        /// </summary>
        public ThirdPartySyncViewModel()
        {
            cb_departments = new ObservableCollection<Departments>();
            Helper.getDepartmentList().ForEach(cb_departments.Add);

            visitorDeptId = (cb_departments.FirstOrDefault(t => t.code == ((int)Helper.deparmentTypeId.Visitors).ToString()) ?? new Departments()).DEPTID;
            buildingDeptId = (cb_departments.FirstOrDefault(t => t.code == ((int)Helper.deparmentTypeId.BuildingName).ToString()) ?? new Departments()).DEPTID;

            cb_ThirdPartyUserInfo = new ObservableCollection<Helper.UserInfoDetail>();
            loadUserInfo(String.Empty);

            cb_TorlaVelCardCode = new ObservableCollection<CardCode>();

            cb_CodeNumFrom = new ObservableCollection<string>();
            getNumbers().ForEach(cb_CodeNumFrom.Add);
            // Starts at "1", the first number.
            SelectedNumFrom = cb_CodeNumFrom.FirstOrDefault();

            cb_CodeNumTo = new ObservableCollection<string>();
            getNumbers().ForEach(cb_CodeNumTo.Add);
            // Index 100 of the list "1" to "1000" is "101", so the default range is 1 to 101.
            SelectedNumTo = cb_CodeNumTo.ElementAt(100);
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
        /// A null prefix becomes empty so StartsWith matches every name.
        /// </summary>
        private void loadUserInfo(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                strValue = String.Empty;

            // Refreshes cardCodeList; any user whose badge number equals a stored extUserId is
            // left out.
            cardCodeList = Helper.getCardCodeList();
            List<string> importedUser = cardCodeList.Select(t => t.extUserId).ToList();

            cb_ThirdPartyUserInfo.Clear();
            // Unlike the host screen, no department name is filled in, because every listed user
            // is in the visitor department.
            Helper.getUserInfoList().Where(t => !importedUser.Any(x => x == t.BadgeNumber))
                .Where(t => t.Name.StartsWith(strValue) && t.DEFAULTDEPTID == visitorDeptId).Select(t => new Helper.UserInfoDetail
                {
                    userInfo = t,
                    IsChecked = false
                }).ToList().ForEach(cb_ThirdPartyUserInfo.Add);

            // Keeps TotalSource equal to the number of listed users.
            loadSourceCount();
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
        public CardCode NewCardCode
        {
            get
            {
                // Created on first read, so bindings never see null.
                if (newCardCode == null)
                    newCardCode = new CardCode();
                return newCardCode;
            }
            set
            {
                if (Equals(newCardCode, value)) return;
                newCardCode = value;
                OnPropertyChanged("NewCardCode");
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

        public string SelectedNumFrom
        {
            get { return selectedNumFrom; }
            set
            {
                if (Equals(selectedNumFrom, value)) return;
                selectedNumFrom = value;
                OnPropertyChanged("SelectedNumFrom");
            }
        }
        public string NewNumFrom
        {
            get { return newNumFrom; }
            set
            {
                if (Equals(newNumFrom, value)) return;
                newNumFrom = value;
                OnPropertyChanged("NewNumFrom");
            }
        }
        public string SelectedNumTo
        {
            get { return selectedNumTo; }
            set
            {
                if (Equals(selectedNumTo, value)) return;
                selectedNumTo = value;
                OnPropertyChanged("SelectedNumTo");
            }
        }
        public string NewNumTo
        {
            get { return newNumTo; }
            set
            {
                if (Equals(newNumTo, value)) return;
                newNumTo = value;
                OnPropertyChanged("NewNumTo");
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

        public void syncData()
        {
            // The checks run in order and only the first failure is shown. An equal From and To,
            // for example 5 and 5, is rejected here.
            if (int.Parse(SelectedNumFrom) >= int.Parse(SelectedNumTo))
                MessageBox.Show(Language.getString("invalidRangeThirdPartySync"));
            else if (string.IsNullOrEmpty(CodeTorlaVel))
                MessageBox.Show(Language.getString("cardCodeInvalidThirdPartySync"));
            else if (int.Parse(SelectedNumTo) + 1 - int.Parse(SelectedNumFrom) < cb_ThirdPartyUserInfo.Where(t => t.IsChecked).Count())
                MessageBox.Show(string.Format(Language.getString("incoherentRangeThirdPartySync"), (int.Parse(SelectedNumTo) + 1 - int.Parse(SelectedNumFrom)).ToString(), cb_ThirdPartyUserInfo.Where(t => t.IsChecked).Count().ToString()));
            else
            {
                string code = string.IsNullOrEmpty(CodeTorlaVel) ? CodeSource : CodeTorlaVel;
                // Numbers go up by one per checked user, in list order, starting at From.
                int cardNumber = int.Parse(SelectedNumFrom);

                var itemsToSync = cb_ThirdPartyUserInfo.Where(t => t.IsChecked).Select(t => t.userInfo).ToList();

                cb_TorlaVelCardCode.Clear();
                foreach (var item in itemsToSync)
                {
                    // The pad width is the number of digits in To. From 5, To 12 and prefix "A"
                    // give "A05", "A06" and so on; with To "101", number 1 becomes "A001".
                    cb_TorlaVelCardCode.Add(convertUserInfoToCardCode(item, code, cardNumber, SelectedNumTo.Length));
                    cardNumber++;
                }
                // Keeps TotalTorlaVel equal to the preview size.
                loadZKVisitiorCount();
            }
        }

        /// <summary>
        /// Copies the badge number into extUserId, which later hides the user from the source list.
        /// The name and last name are copied too.
        /// </summary>
        private CardCode convertUserInfoToCardCode(UserInfo userInfo, string code, int cardNumber, int digits)
        {
            var cardCode = new CardCode();

            cardCode.CardCodeValue = code + cardNumber.ToString().PadLeft(digits, '0');
            cardCode.extUserId = userInfo.BadgeNumber;
            cardCode.FirstName = userInfo.Name;
            cardCode.LastName = userInfo.LastName;
            // The status id is looked up again for every card, through the localized text for an
            // available status.
            cardCode.CardStatusId = Helper.getCardStatus(Language.getString("cardStatusAvailable")).CardStatusId;

            return cardCode;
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

            if (cb_TorlaVelCardCode.Count > 0)
            {
                List<CardCode> cardCodeList = new List<CardCode>();
                // This local list hides the field of the same name. It is read once, so values are
                // compared against codes stored before this call.
                cardCodeList = Helper.getCardCodeList();

                CardCode newCardCode = new CardCode();

                foreach (var code in cb_TorlaVelCardCode)
                {
                    newCardCode = code;
                    // A card code counts as a duplicate when its CardCodeValue already exists;
                    // duplicates go to countUnsaved.
                    if (!cardCodeList.Any(t => t.CardCodeValue == newCardCode.CardCodeValue))
                    {
                        // Whether the insert succeeded is decided by Helper.InsertCardCode's
                        // return value.
                        if (Helper.InsertCardCode(ref newCardCode))
                            countSaved++;
                        else
                            countUnsaved++;
                    }
                    else
                        countUnsaved++;
                    // Only the local variable is replaced; the preview entry itself is untouched.
                    newCardCode = new CardCode();
                }
                // Reloading drops users whose badge number now appears as an extUserId in the
                // stored card codes.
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
        /// Touches only the entries loaded now; entries from a later reload start unchecked.
        /// </summary>
        private void SelectAll()
        {
            foreach (var item in cb_ThirdPartyUserInfo)
            {
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Clearing every check means a following sync produces an empty preview.
        /// </summary>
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
        /// <summary>
        /// Called after each reload so the count matches the filtered list.
        /// </summary>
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
        private void loadZKVisitiorCount()
        {
            TotalTorlaVel = cb_TorlaVelCardCode.Count();
        }

    }
}
