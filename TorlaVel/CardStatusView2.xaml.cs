/*
 * Centred window bound to a new CardStatusViewModel2, whose CancelAction is wired to close this
 * window so the view model can dismiss it; keyboard focus moves to the first focusable control on
 * load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// CardStatusView2.xaml 的交互逻辑
    /// </summary>
    public partial class CardStatusView2 : Window
    {
        public CardStatusView2()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;//窗体显示在中央
            this.DataContext = new CardStatusViewModel2();
            // Only a null CancelAction is replaced, keeping one the view model may have set.
            if ((this.DataContext as CardStatusViewModel2).CancelAction == null)
                (this.DataContext as CardStatusViewModel2).CancelAction = new Action(() => Cancel());
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public void Cancel()
        {
            this.Close();
        }
    }
}
