using System.Windows.Controls;

namespace TorlaVel
{
    /// <summary>
    /// Page of the close-visit screen; its DataContext is the CloseVisitViewModel the main window shows.
    /// </summary>
    public partial class CloseVisitView : UserControl
    {
        public CloseVisitView()
        {
            InitializeComponent();
        }
    }
}
