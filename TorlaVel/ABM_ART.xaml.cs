/*
 * Shows a screen-centred window whose DataContext is a new ABM_ARTViewModel, lets that view model
 * close the window through CancelAction, and moves keyboard focus forward once the window has
 * loaded.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para ABM_ART.xaml
    /// </summary>
    public partial class ABM_ART : Window
    {
        public ABM_ART()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContext = new ABM_ARTViewModel();
            // An action the view model already set for itself is kept; only a null one is
            // replaced.
            if ((this.DataContext as ABM_ARTViewModel).CancelAction == null)
                (this.DataContext as ABM_ARTViewModel).CancelAction = new Action(() => Cancel());
            Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            this.Close();
        }
    }
}
