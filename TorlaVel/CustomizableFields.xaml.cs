/*
 * Opens the window centred on screen with a new CustomizableFieldsViewModel as its DataContext,
 * gives the view model a CancelAction that closes the window, and moves focus to the next
 * focusable element after loading.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para CustomizableFields.xaml
    /// </summary>
    public partial class CustomizableFields : Window
    {
        public CustomizableFields()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContext = new CustomizableFieldsViewModel();
            if ((this.DataContext as CustomizableFieldsViewModel).CancelAction == null)
                (this.DataContext as CustomizableFieldsViewModel).CancelAction = new Action(() => Cancel());
            // Waiting for Loaded means the controls are in the window, so the first field has
            // focus when the window appears.
            Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void Cancel()
        {
            this.Close();
        }
    }
}
