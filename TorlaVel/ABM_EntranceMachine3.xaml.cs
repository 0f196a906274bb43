/*
 * Same pattern as its sibling entrance window: a centred window with a fresh
 * ABM_EntranceMachineViewModel whose CancelAction closes this window, letting commands in the view
 * model dismiss it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// ABM_EntranceMachine3.xaml 的交互逻辑
    /// </summary>
    public partial class ABM_EntranceMachine3 : Window
    {
        public ABM_EntranceMachine3()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;//窗体显示在中央
            this.DataContext = new ABM_EntranceMachineViewModel();
            // CancelAction is set only when the view model left it null, so a prior assignment
            // wins.
            if ((this.DataContext as ABM_EntranceMachineViewModel).CancelAction == null)
                (this.DataContext as ABM_EntranceMachineViewModel).CancelAction = new Action(() => Cancel());
            // Once loaded, focus moves to the first focusable control, so typing works without a
            // click.
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public void Cancel()
        {
            this.Close();
        }
    }
}
