/*
 * Window code-behind that centers itself, creates its own ABM_VisitReasonViewModel as data context
 * and gives it a delegate that closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para ABM_VisitReason.xaml
    /// </summary>
    public partial class ABM_VisitReason : Window
    {
        public ABM_VisitReason()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContext = new ABM_VisitReasonViewModel();
            // CancelAction is filled only when the view model left it empty, so a preset action is
            // kept.
            if ((this.DataContext as ABM_VisitReasonViewModel).CancelAction == null)
                (this.DataContext as ABM_VisitReasonViewModel).CancelAction = new Action(() => Cancel());
            // Once loaded, keyboard focus moves to the first focusable element, so typing can
            // start at once.
            Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            this.Close();
        }
    }
}
