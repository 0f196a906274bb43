using System.Windows.Controls;

namespace TorlaVel
{
    /// <summary>
    /// The home page: the way to every other page, as far as the user's privileges reach.
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
