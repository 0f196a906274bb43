/*
 * Window centred on screen that builds its own ABM_EntranceMachineViewModel as DataContext and
 * gives it a CancelAction that closes the window, so the view model can end the dialog without a
 * reference to the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// ABM_EntranceMachine2.xaml 的交互逻辑
    /// </summary>
    public partial class ABM_EntranceMachine2 : Window
    {
        public ABM_EntranceMachine2()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;//窗体显示在中央
            this.DataContext = new ABM_EntranceMachineViewModel();
            // CancelAction is filled only when still null, so any action the view model set itself
            // is kept.
            if ((this.DataContext as ABM_EntranceMachineViewModel).CancelAction == null)
                (this.DataContext as ABM_EntranceMachineViewModel).CancelAction = new Action(() => Cancel());
            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        public void Cancel()
        {
            this.Close();
        }
    }
}
