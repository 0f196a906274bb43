/*
 * Centred window bound to a new PreRegistrationViewModel; the view model receives a CancelAction
 * that closes this window, and focus moves to the first focusable control once the window has
 * loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// PreRegistrationView.xaml 的交互逻辑
    /// </summary>
    public partial class PreRegistrationView : Window
    {
        public PreRegistrationView()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;//窗体显示在中央
            this.DataContext = new PreRegistrationViewModel();
            // The close action is assigned only when CancelAction is null, so an existing one is
            // not overwritten.
            if ((this.DataContext as PreRegistrationViewModel).CancelAction == null)
                (this.DataContext as PreRegistrationViewModel).CancelAction = new Action(() => Cancel());
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public void Cancel()
        {
            this.Close();
        }
    }
}
