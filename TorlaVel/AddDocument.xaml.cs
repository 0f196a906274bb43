using System;
using Microsoft.Win32;
using System.Windows.Input;


namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for AddDocument.xaml
    /// </summary>
    public partial class AddDocument
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddDocument()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            DataContext = new AddDocumentViewModel();
            (this.DataContext as AddDocumentViewModel).CancelAction ??=new Action(() => Cancel());

            // Puts focus on the first input as soon as the dialog shows.
            this.Loaded += (object sender, System.Windows.RoutedEventArgs e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        /// <summary>
        /// Worker method for Dialog box
        /// </summary>
        public void Cancel()
        {
            Close();
        }

        /// <summary>
        /// Event when de button browse is clicked
        /// </summary>
        private void btn_AddDocument_Browse_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The path is only written when the user confirms, so a cancelled dialog keeps the
            // existing text.
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == true)
                txt_AddDocument_Path.Text = dlg.FileName;
        }
    }
}
