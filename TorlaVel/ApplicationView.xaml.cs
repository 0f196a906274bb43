/*
 * Code-behind for the main application window, which opens each secondary screen as a modal dialog
 * over the application's main window. loadViewModel must run after DataContext holds an
 * ApplicationViewModel, because it casts DataContext and dereferences the result. It gives the
 * view model delegates that open the card-status, pre-registration and visit-list dialogs or close
 * this window, and it hides menu entries by privilege. Every dialog opener follows the same steps:
 * set Owner, apply the view model's effect to the main window, block on ShowDialog, then clear the
 * effect. Several openers first hand the logged-in user to the dialog's view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Threading;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media.Effects;

namespace TorlaVel
{
	/// <summary>
	/// Interaction logic for ApplicationView.xaml
	/// </summary>
	public partial class ApplicationView : Window
	{
		string defaultFileName = System.IO.Path.Combine(Helper.applicationPath, "bkg.jpg"),
			   newFileName = String.Empty;

		public ApplicationView()
		{
			InitializeComponent();
			// Making the window focusable and focusing it once loaded lets keyboard input reach
			// the window without a click first.
			WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			this.Focusable = true;
			this.Loaded += (s, e) => Keyboard.Focus(this);
		}

		public void loadViewModel()
		{
			// Each delegate is assigned only while it is still null, so calling loadViewModel
			// again keeps the delegates set on the first call.
			if ((this.DataContext as ApplicationViewModel).CloseAction == null) (this.DataContext as ApplicationViewModel).CloseAction = () => closeAction();
			if ((this.DataContext as ApplicationViewModel).CardStatus == null) (this.DataContext as ApplicationViewModel).CardStatus = () => CardStatusWindow();
			if ((this.DataContext as ApplicationViewModel).PreRegistration == null) (this.DataContext as ApplicationViewModel).PreRegistration = () => PreRegistrationWindow();
			if ((this.DataContext as ApplicationViewModel).VisitList == null) (this.DataContext as ApplicationViewModel).VisitList = () => VisitListWindow();

			// Menu entries the user's role doesn't grant are hidden: the tools go with the
			// configuration, the access system's settings and imports with the third-party sync.
			TorlaVelDAL.Entities.ZKUser user = (this.DataContext as ApplicationViewModel).user;
			// Preferences stays visible only for users with the Configuration privilege. A user
			// without it sees the entry collapsed, so it takes no layout space.
			menu_MainWindow_Preferences.Visibility = Helper.userWithAccess(user, Helper.Privilege.Configuration) ? Visibility.Visible : Visibility.Collapsed;
			menu_MainWindow_Access.Visibility = importVisits.Visibility = importHosts.Visibility =
				Helper.thirdPartyIntegration && Helper.userWithAccess(user, Helper.Privilege.ThirdPartySync) ? Visibility.Visible : Visibility.Collapsed;
		}

		public void closeAction()
		{
			// Setting DialogResult to true tells the ShowDialog caller the window ended normally.
			// WPF allows this only on a window opened with ShowDialog and throws otherwise.
			DialogResult = true;
			this.Visibility = System.Windows.Visibility.Hidden;
		}

		private void AboutTorlaVel_Click(object sender, RoutedEventArgs e)
		{
			// The effect is applied before the message box and cleared after it, and Show blocks
			// until the box is dismissed, so the main window stays marked for exactly that time.
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			System.Windows.Forms.MessageBox.Show(String.Format("{0}\r\n{1}\r\n{2}", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version.ToString(), "Copyright ©  2016"));
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// With no DataContext the close goes ahead. Otherwise closing is refused for as long
			// as the view model's isChangeUser is true.
			if (this.DataContext != null)
				e.Cancel = (this.DataContext as ApplicationViewModel).isChangeUser;
			else
				e.Cancel = false;
		}

		private void CardStatusWindow()
		{
			CardStatusView2 window = new CardStatusView2();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			// ShowDialog blocks here, so ClearEffect runs only once the card-status dialog has
			// closed.
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
			// The refresh is queued on the dispatcher instead of run inline, so the current page
			// reloads its card status after this handler returns. Changes made in the dialog then
			// show on the page.
			this.Dispatcher.BeginInvoke(new Action(() => { ApplicationViewModel.Instance.CurrentPageViewModel.refreshCardStatus(); }));
		}

		private void PreRegistrationWindow()
		{
			PreRegistrationView window = new PreRegistrationView();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void VisitListWindow()
		{
			VisitListView window = new VisitListView();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		/// <summary>
		/// Opens the same card-status dialog as CardStatusWindow, but does not queue a refresh of
		/// the current page afterwards.
		/// </summary>
		private void btn_ApplicationView_CardStatus_Click(object sender, RoutedEventArgs e)
		{
			CardStatusView2 window = new CardStatusView2();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void Tools_Click(object sender, RoutedEventArgs e)
		{
			ToolsView window = new ToolsView();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void AccessDatabase_Click(object sender, RoutedEventArgs e)
		{
			DBSettings window = new DBSettings(true, false);
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void EntranceMachines_Click(object sender, RoutedEventArgs e)
		{
			ABM_EntranceMachine2 window = new ABM_EntranceMachine2();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			(window.DataContext as ABM_EntranceMachineViewModel).zkUserLogged = ApplicationViewModel.Instance.user;
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void ModifyPassword_Click(object sender, RoutedEventArgs e)
		{
			ModifyPassword window = new ModifyPassword();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			(window.DataContext as ModifyPasswordViewModel).zkUserLogged = ApplicationViewModel.Instance.user;
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void ImportVisits_Click(object sender, RoutedEventArgs e)
		{
			ThirdPartySync window = new ThirdPartySync();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			(window.DataContext as ThirdPartySyncViewModel).zkUserLogged = ApplicationViewModel.Instance.user;
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}

		private void ImportHosts_Click(object sender, RoutedEventArgs e)
		{
			ThirdPartySyncHost window = new ThirdPartySyncHost();
			window.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			(window.DataContext as ThirdPartySyncHostViewModel).zkUserLogged = ApplicationViewModel.Instance.user;
			window.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
		}
	}
}
