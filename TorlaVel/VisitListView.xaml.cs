/*
 * Visit list window, centered and bound to a new VisitListViewModel whose CancelAction, when the
 * view model sets none, closes the window; focus moves to the first control on load.
 */
namespace TorlaVel {

public partial class VisitListView : System.Windows.Window {
    public VisitListView() {
        this.InitializeComponent();
        this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        this.DataContext = new TorlaVel.VisitListViewModel();
        if((this.DataContext as TorlaVel.VisitListViewModel).CancelAction == null) (this.DataContext as TorlaVel.VisitListViewModel).CancelAction = () => this.Cancel();
        this.Loaded += new System.Windows.RoutedEventHandler(delegate(object sender, System.Windows.RoutedEventArgs e) {
            this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        });
    }
    
    public void Cancel() {
        this.Close();
    }
}

}
