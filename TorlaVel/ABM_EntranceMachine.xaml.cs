/*
 * Window code-behind that centres itself, binds to a new ABM_EntranceMachineViewModel, gives that
 * view model a cancel action that closes the window unless one is already set, and moves keyboard
 * focus to the first focusable control once loaded.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para ABM_EntranceMachine.xaml
    /// </summary>
    public partial class ABM_EntranceMachine : Window
    {
        #region Constructor
        public ABM_EntranceMachine()
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            DataContext = new ABM_EntranceMachineViewModel();

            if (((ABM_EntranceMachineViewModel)this.DataContext).CancelAction == null) ((ABM_EntranceMachineViewModel)this.DataContext).CancelAction = new Action(() => Cancel());

            this.Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            this.Close();
        }
        #endregion

    }
}
