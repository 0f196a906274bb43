/*
 * Centred window bound to a fresh ThirdPartySyncViewModel, which gets a CancelAction that closes
 * this window so its commands can dismiss the dialog; on load, focus moves to the first focusable
 * control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// ThirdPartySync.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdPartySync : Window
    {
        public ThirdPartySync()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;//窗体显示在中央
            this.DataContext = new ThirdPartySyncViewModel();
            // CancelAction is set only when null, so an action the view model set itself is kept.
            if ((this.DataContext as ThirdPartySyncViewModel).CancelAction == null)
                (this.DataContext as ThirdPartySyncViewModel).CancelAction = new Action(() => Cancel());
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public void Cancel()
        {
            this.Close();
        }
    }
}
