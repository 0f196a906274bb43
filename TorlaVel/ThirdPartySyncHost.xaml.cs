/*
 * Centred window bound to a new ThirdPartySyncHostViewModel; that view model is handed a
 * CancelAction closing this window, and keyboard focus moves to the first focusable control after
 * loading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// ThirdPartySyncHost.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdPartySyncHost : Window
    {
        public ThirdPartySyncHost()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;//窗体显示在中央
            this.DataContext = new ThirdPartySyncHostViewModel();
            // A CancelAction already set by the view model is kept; only a null one gets the close
            // action.
            if ((this.DataContext as ThirdPartySyncHostViewModel).CancelAction == null)
                (this.DataContext as ThirdPartySyncHostViewModel).CancelAction = new Action(() => Cancel());
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public void Cancel()
        {
            this.Close();
        }
    }
}
