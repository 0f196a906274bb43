/*
 * Changes the status of many cards at once. Target statuses and card rows (CardDetail) are loaded
 * at construction. Rows are checked by selection toggling or through IsSelectAll, and
 * IsButtonEnabled is recomputed on each change. Accept keeps the checked cards whose current
 * status differs from SelectedCardStatus and whose transition Helper.CardStateValidator allows. It
 * sets their CardStatusId and saves them through Helper.UpdateCardCode. After a successful save,
 * only those rows are relabeled.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL.Entities;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using static TorlaVel.Helper;
using TorlaVel.View;
using System.Windows.Controls;
using System.Linq;

namespace TorlaVel
{
    class CardStatusViewModel2 : BindableBase
    {
        public ObservableCollection<CardStatus> cb_CardStatus_ChangeCardStatus { get; private set; }
        public ObservableCollection<CardDetail> cb_CardStatus { get; private set; }

        readonly bool _canExecute = true;
        private bool isSelectAll = false;
        private RelayCommand cancelCommand;
        private CardDetail selectedCardDetail;
        private CardStatus selectedCardStatus;
        private ICommand acceptCommand;
        private bool isButtonEnabled;

        public CardStatusViewModel2()
        {
            cb_CardStatus_ChangeCardStatus = new ObservableCollection<CardStatus>();
            Helper.getCardStatusList().ForEach(cb_CardStatus_ChangeCardStatus.Add);
            cb_CardStatus = new ObservableCollection<CardDetail>();
            Helper.getCardDetailList().ForEach(cb_CardStatus.Add);
            ShowCommand = new DelegateCommand(ShowMethod);
        }
        public ICommand ShowCommand { get; private set; }
        private void ShowMethod()
        {
            CardStatusView2 window = new CardStatusView2();
            window.Show();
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
        public CardDetail SelectedCardDetail
        {
            get => selectedCardDetail;
            set
            {
                if (Equals(selectedCardDetail, value)) return;
                selectedCardDetail = value;
                // Toggles the check on the newly selected row; selecting the current row again is
                // ignored by the guard above.
                if (selectedCardDetail != null) selectedCardDetail.IsChecked = !selectedCardDetail.IsChecked;
                // Needs at least one checked card and a chosen target status.
                IsButtonEnabled = (cb_CardStatus.Where(t => t.IsChecked == true).Any()) && (SelectedCardStatus != null);
                OnPropertyChanged("SelectedCardDetail");
            }
        }
        public CardStatus SelectedCardStatus
        {
            get => selectedCardStatus;
            set
            {
                if (Equals(selectedCardStatus, value)) return;
                selectedCardStatus = value;
                // Enables when any card is checked; the new status value itself is not tested
                // here.
                IsButtonEnabled = cb_CardStatus.Where(t => t.IsChecked == true).Any();
                OnPropertyChanged("SelectedCardStatus");
            }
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
        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new CommandHandler(() => Accept(), _canExecute));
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
                    // Checking every card enables the button only if a target status is chosen.
                    IsButtonEnabled = SelectedCardStatus != null;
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
            foreach (CardDetail item in cb_CardStatus)
            {
                item.IsChecked = true;

            }
        }
        private void DeselectAll()
        {
            foreach (CardDetail item in cb_CardStatus)
            {
                item.IsChecked = false;

            }
        }
        public void Accept()
        {
            // Example: with two checked cards, where one is already in the target status and the
            // other has a rejected transition, the list is empty. A card is kept only when its
            // status differs and isValidTransition accepts its current status paired with the
            // target status.
            List<CardCode> updatedCardList = cb_CardStatus.Where(t => t.IsChecked == true && t.cardStatus.CardStatusId != SelectedCardStatus.CardStatusId && Helper.CardStateValidator.isValidTransition("cardstatus",t.cardStatus.Status,SelectedCardStatus.Status )).ToList().Select(x => x.cardCode).ToList();
            foreach (CardCode cardCode in updatedCardList)
            {
                // Sets the status id on the CardCode objects held by the rows, before the save.
                cardCode.CardStatusId = SelectedCardStatus.CardStatusId;
            }
            // An empty list skips the save and shows noChanges. This happens when no card is
            // checked, when all are already in the target status, or when every transition was
            // rejected.
            if (updatedCardList.Count > 0)
            {
                if (!Helper.UpdateCardCode(updatedCardList))
                    MessageBox.Show(Language.getString("modifiedError"));
                else
                {
                    // Runs only after a successful save, so grid rows change only when the
                    // database accepted the update.
                    updateCollection(updatedCardList);
                    MessageBox.Show(Language.getString("modifiedSuccesful"));
                }
            }
            else 
                MessageBox.Show(Language.getString("noChanges"));
        }
        public void updateCollection(List<CardCode> newCardList)
        {
            // Relabels only the rows of the cards in the saved list.
            var newCodes = cb_CardStatus.Where(t => newCardList.Contains(t.cardCode));
            foreach (var item in newCodes)
            {
                // Both the status object and the displayed Status text are replaced so the row
                // shows the new state.
                item.cardStatus = SelectedCardStatus;
                item.Status = SelectedCardStatus.Status;
            }
        }
    }
}
