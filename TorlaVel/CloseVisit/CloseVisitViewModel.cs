/*
 * Drives the page for closing open visits by hand. InitViewModel runs from the constructor and
 * again each time the home page opens this page; it reloads document types, active visitors in two
 * orderings, and the cards currently in use. The user picks a visitor, a card or both, may pick a
 * close time, and may blacklist the visitor with comments. AcceptAction passes these to
 * Helper.CloseVisit and, on success, takes the closed entries out of the lists. isDateTimeNow
 * records whether the chosen time or the current time applies.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using TorlaVelDAL.Entities;
using System.Linq;
using System.Windows.Input;
using log4net;
using System.Runtime.CompilerServices;

namespace TorlaVel.CloseVisit {
    public class CloseVisitViewModel : ObservableObject, IPageViewModel {

        private int _attendanceId;
        private Attendance _currentAttendance;

        private System.Windows.Input.ICommand _getCloseVisitCommand;
        private System.Windows.Input.ICommand _saveCloseVisitCommand;

        public ObservableCollection<DocType> cb_CloseVisitManually_DocTypeName { get; private set; }
        public ObservableCollection<Visitor> cb_CloseVisitManually_DocNumber { get; private set; }
        public ObservableCollection<Visitor> cb_CloseVisitManually_Name { get; private set; }
        public ObservableCollection<CardCode> cb_CloseVisitManually_Cardcode { get; private set; }

        private Entrance selectedEntrance;
        private Visitor selectedVisitor;
        private DocType selectedDocType;
        private CardCode selectedCardCode;
        /// <summary>
        /// True until SelectedDateTime is changed; InitViewModel, run each time the page is opened,
        /// and each close at a chosen time set it back to true with the current time shown.
        /// </summary>
        public bool isDateTimeNow = true;

        private RelayCommand acceptCommand;

        private DateTime selectedDateTime = DateTime.Now;

        private bool isBlackListed = false;
        private bool isEnabledBlackList = false;
        private Visibility showBlackList = Visibility.Hidden;
        private string comments;

        public CloseVisitViewModel() {
            InitViewModel();
        }

        public void InitViewModel() {
            cb_CloseVisitManually_DocTypeName = new ObservableCollection<DocType>();
            Helper.getDocTypeList().ForEach(cb_CloseVisitManually_DocTypeName.Add);

            cb_CloseVisitManually_DocNumber = new ObservableCollection<Visitor>();
            Helper.getActiveVisitorListByDocNumber().ForEach(cb_CloseVisitManually_DocNumber.Add);

            cb_CloseVisitManually_Name = new ObservableCollection<Visitor>();
            Helper.getActiveVisitorListByName().ForEach(cb_CloseVisitManually_Name.Add);

            refreshCardStatus();

            // The entrance comes from the application view model when one exists; otherwise the
            // previous SelectedEntrance is kept.
            if (ApplicationViewModel.Instance != null) {
                SelectedEntrance = ApplicationViewModel.Instance.entrance;

            }
            // Assigning SelectedDateTime clears isDateTimeNow through its setter, so the flag has
            // to be set back to true after this line, not before it.
            SelectedDateTime = DateTime.Now;
            isDateTimeNow = true;
        }

        public void refreshCardStatus() {
            // Holds the cards that are not available and is rebuilt as a new collection.
            // updateCardCodeList, by contrast, refills the same instance.
            cb_CloseVisitManually_Cardcode = new ObservableCollection<CardCode>();
            Helper.getUnAvailableCardList().ForEach(cb_CloseVisitManually_Cardcode.Add);
        }

        public string Name {
            get {
                return "CloseVisit";
            }
        }

        /// <summary>
        /// The ID of the attendance you are going to close
        /// </summary>
        public int AttendanceId {
            get {
                return _attendanceId;
            }
            set {
                if (value == _attendanceId)
                    return;

                _attendanceId = value;
                OnPropertyChanged();
            }
        }
        public Entrance SelectedEntrance {
            get { return selectedEntrance; }
            set {
                if (Equals(selectedEntrance, value))
                    return;
                selectedEntrance = value;
                OnPropertyChanged();
            }
        }
        public Visitor SelectedVisitor {
            get { return selectedVisitor; }
            set {
                if (Equals(selectedVisitor, value))
                    return;
                selectedVisitor = value;
                OnPropertyChanged();

                if (selectedVisitor != null) {
                    // The doc type is looked up in cb_CloseVisitManually_DocTypeName by DocTypeId,
                    // so the combo box gets one of its own items. If there is no match, the result
                    // is null.
                    SelectedDocType = cb_CloseVisitManually_DocTypeName.FirstOrDefault(t => t.DocTypeId == selectedVisitor.DocTypeId);
                }
                else
                    SelectedDocType = null;
                // Blacklisting is only offered when a visitor is selected. Turning it off also
                // resets IsBlackListed through the IsEnabledBlackList setter.
                IsEnabledBlackList = (selectedVisitor != null);

                // With a visitor, the card list is refilled from Helper.getUnAvailableCardList for
                // that visitor. With none, it shows every card in use.
                updateCardCodeList(selectedVisitor);
            }
        }

        private void updateCardCodeList(Visitor visitor) {
            // Clears and refills the existing collection rather than replacing it. The visitor
            // argument only chooses which overload is called; the filtered call itself reads
            // SelectedVisitor.
            cb_CloseVisitManually_Cardcode.Clear();
            if(visitor != null) Helper.getUnAvailableCardList(SelectedVisitor).ForEach(cb_CloseVisitManually_Cardcode.Add);
            else Helper.getUnAvailableCardList().ForEach(cb_CloseVisitManually_Cardcode.Add);
        }

        public DocType SelectedDocType {
            get { return selectedDocType; }
            set {
                if (Equals(selectedDocType, value))
                    return;
                selectedDocType = value;
                OnPropertyChanged();
            }
        }
        public CardCode SelectedCardCode {
            get { return selectedCardCode; }
            set {
                if (Equals(selectedCardCode, value))
                    return;
                selectedCardCode = value;
                OnPropertyChanged();
            }
        }

        public ICommand AcceptCommand {
            get {
                if(acceptCommand == null) {
                    acceptCommand = new RelayCommand(param => AcceptAction(param));
                }
                return acceptCommand;
            }
        }

        public void AcceptAction(object obj) {
            // Needs at least a visitor or a card. When isDateTimeNow is set, the time argument is
            // null; otherwise SelectedDateTime is passed. Either way the same visitor, card,
            // entrance and blacklist choice are sent, and the message shown depends only on the
            // result.
            if ((SelectedVisitor != null) || (SelectedCardCode != null)) {
                bool res = true;
                if (isDateTimeNow) {
                    res = Helper.CloseVisit(SelectedVisitor, SelectedCardCode, null, SelectedEntrance, IsBlackListed, 0, false);
                    if (res) UpdateComboBoxPostVisitClosure();
                }
                else {
                    res = Helper.CloseVisit(SelectedVisitor, SelectedCardCode, SelectedDateTime, SelectedEntrance, IsBlackListed, 0, false);
                    // The chosen time served this close; the next one is at the current time again.
                    if (res) { UpdateComboBoxPostVisitClosure(); SelectedDateTime = DateTime.Now; isDateTimeNow = true; }
                }
                if (res)
                    MessageBox.Show(Language.getString("closedVisitCloseVisit"));
                else MessageBox.Show(Language.getString("errorCloseVisit"));
            }

        }

        /// <summary>
        /// Actualiza los comboboxes para evitar
        /// que los visitantes y los cardcode ya salidos se muestren.
        /// </summary>
        private void UpdateComboBoxPostVisitClosure() {
            if (SelectedCardCode != null)
                cb_CloseVisitManually_Cardcode.Remove(SelectedCardCode);
            // The two visitor lists hold their own instances, so the visitor goes from each by id.
            if (SelectedVisitor != null) {
                int visitorId = SelectedVisitor.VisitorId;
                // FirstOrDefault yields null when a list does not hold the visitor, and removing
                // null leaves the list unchanged.
                cb_CloseVisitManually_Name.Remove(cb_CloseVisitManually_Name.FirstOrDefault(t => t.VisitorId == visitorId));
                cb_CloseVisitManually_DocNumber.Remove(cb_CloseVisitManually_DocNumber.FirstOrDefault(t => t.VisitorId == visitorId));
            }

            // Finally refills the card list with every card still in use, with no visitor filter.
            updateCardCodeList(null);
        }

        /// <summary>
        /// Any real change, whether from the user or from code, sets isDateTimeNow to false;
        /// assigning the same value returns early and leaves the flag alone. For example, after a
        /// timed close AcceptAction assigns DateTime.Now, which differs from the chosen time. The
        /// flag drops and is restored to true on the same line.
        /// </summary>
        public DateTime SelectedDateTime {
            get {
                return selectedDateTime;
            }
            set {
                if (Equals(selectedDateTime, value))
                    return;
                selectedDateTime = value;
                OnPropertyChanged();

                isDateTimeNow = false;
            }
        }

        /// <summary>
        /// Each change runs updateVisibility. True shows the blacklist area; false hides it, which
        /// empties Comments.
        /// </summary>
        public bool IsBlackListed {
            get { return isBlackListed; }
            set {
                if (Equals(isBlackListed, value))
                    return;
                isBlackListed = value;
                OnPropertyChanged();

                updateVisibility();
            }
        }

        public bool IsEnabledBlackList {
            get { return isEnabledBlackList; }
            set {
                if (Equals(isEnabledBlackList, value))
                    return;
                isEnabledBlackList = value;
                OnPropertyChanged();

                if (!isEnabledBlackList)
                    IsBlackListed = false;
            }
        }
        public Visibility ShowBlackList {
            get { return showBlackList; }
            set {
                if (Equals(showBlackList, value))
                    return;
                showBlackList = value;
                OnPropertyChanged();

                // Hiding empties Comments, which in turn writes the cleared text and the current
                // blacklist flag onto SelectedVisitor.
                if (showBlackList == Visibility.Hidden)
                    Comments = string.Empty;
            }
        }
        public string Comments {
            get {
                return comments;
            }
            set {
                if (Equals(comments, value))
                    return;
                comments = value;
                OnPropertyChanged();

                // The visitor object is edited in place, so it carries the flag and the text into
                // Helper.CloseVisit. The flag is only copied here, so changing IsBlackListed alone
                // does not update the visitor unless Comments also changes.
                if (SelectedVisitor != null) {
                    SelectedVisitor.IsBlackListed = isBlackListed;
                    SelectedVisitor.Comments = comments;
                }
            }
        }

        private void updateVisibility() {
            if (isBlackListed) ShowBlackList = Visibility.Visible;
            else ShowBlackList = Visibility.Hidden;
        }
    }
}
