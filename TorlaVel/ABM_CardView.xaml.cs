using System.Windows.Controls;

namespace TorlaVel
{
    /// <summary>
    /// Card maintenance page; the main window shows it for ABM_CardViewModel.
    /// </summary>
    public partial class ABM_CardView : UserControl
    {
        public ABM_CardView()
        {
            InitializeComponent();
        }
    }
}
