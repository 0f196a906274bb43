/*
 * Code-behind for the new-visitor form, which gives NewVisitorViewModel delegates it invokes for
 * work that needs this view: opening modal dialogs, setting the photo in the image control and
 * refreshing the card list. Most dialog methods follow the same order: make the main window the
 * owner, apply an effect to it, seed the dialog's view model from the form, call ShowDialog, clear
 * the effect, and copy results back only when a condition on the dialog's view model holds. The
 * DataContext view model and the image control are the state shared by all of them. Two TextBox
 * handlers make a click into an unfocused box select its whole text.
 */
using TorlaVel.NewVisitor;
using TorlaVelDAL.Entities;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brushes = System.Windows.Media.Brushes;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGridBoundColumn = System.Windows.Controls.DataGridBoundColumn;
using Image = System.Windows.Controls.Image;

namespace TorlaVel
{
	/// <summary>
	/// Interaction logic for NewVisitorView.xaml
	/// </summary>
	public partial class NewVisitorView : UserControl
	{

		
		/// <summary>
		/// Handed to NewVisitorViewModel when the constructor has to create one.
		/// </summary>
		private ZKUserModel zkUserModel;
		

		public NewVisitorView()
		{
			InitializeComponent();
			
			// InitializeComponent runs first, so a view model set in the XAML is kept and a new
			// one is made only when none is set.
			if (this.DataContext == null)
				this.DataContext = new NewVisitorViewModel(zkUserModel);

			// Each delegate is assigned only when still null, so a view model that already carries
			// a handler keeps it.
			if ((this.DataContext as NewVisitorViewModel).TakeSnapshot == null)
				(this.DataContext as NewVisitorViewModel).TakeSnapshot = () => TakePicture();

			if ((this.DataContext as NewVisitorViewModel).SetDefaultPhoto == null)
				(this.DataContext as NewVisitorViewModel).SetDefaultPhoto = () => SetDefaultImage();

		
			if ((this.DataContext as NewVisitorViewModel).AddART == null)
				(this.DataContext as NewVisitorViewModel).AddART = () => AddART();	

			if ((this.DataContext as NewVisitorViewModel).AddDocument == null)
				(this.DataContext as NewVisitorViewModel).AddDocument = () => AddDocument();

			if ((this.DataContext as NewVisitorViewModel).SearchVisitor == null)
				(this.DataContext as NewVisitorViewModel).SearchVisitor = () => SearchVisitor();

			if ((this.DataContext as NewVisitorViewModel).MoreInfo == null)
				(this.DataContext as NewVisitorViewModel).MoreInfo = () => MoreInfo();

			if ((this.DataContext as NewVisitorViewModel).RefreshCardStatus == null)
				(this.DataContext as NewVisitorViewModel).RefreshCardStatus = () => UpdateCardStatus();
			// Once the control is loaded, keyboard focus moves to the next element in tab order,
			// so typing can start without a click.
			this.Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		/// <summary>
		/// Replaces the card collection with a new one and adds the cards from
		/// Helper.getAvailableCardList in order, so cards from earlier calls are dropped.
		/// </summary>
		public void UpdateCardStatus()
		{
			(this.DataContext as NewVisitorViewModel).cb_NewVisitor_Card = new ObservableCollection<CardCode>();
			// The new collection is assigned before it is filled, so the bound property already
			// holds it while cards are added one by one.
			Helper.getAvailableCardList().ForEach((this.DataContext as NewVisitorViewModel).cb_NewVisitor_Card.Add);
		}
		public void TakePicture()
		{
			// Any exception is swallowed after the effect is cleared, so the main window is not
			// left with the effect and the photo stays as it was.
			try
			{
				TakePhoto photoWindow = new TakePhoto();
				photoWindow.Owner = System.Windows.Application.Current.MainWindow;
				ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
				photoWindow.ShowDialog();

				// The camera source can still be running after the dialog closes, so it is stopped
				// here.
				if (photoWindow.videoSource.IsRunning)
					photoWindow.videoSource.Stop();

                ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
                // The preview and ByteImage are set together only on an accepted photo, so the
                // shown image and the saved bytes match.
                if (photoWindow.isOk)
				{
					image.Source = (photoWindow.DataContext as TakePhotoViewModel).ImageSourceSnapshot;
					(this.DataContext as NewVisitorViewModel).ByteImage = (photoWindow.DataContext as TakePhotoViewModel).ByteImage;
				}
			}
			catch
			{
                ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
			}
		}

		public void SetDefaultImage()
		{
			// BeginInit and EndInit bracket the UriSource change so the bitmap loads the packed
			// resource once. ByteImage is left as it is.
			BitmapImage defaultImage = new BitmapImage();
			defaultImage.BeginInit();
			defaultImage.UriSource = new Uri("pack://application:,,,/Resources/silueta.png", UriKind.Absolute);
			defaultImage.EndInit();
			image.Source = defaultImage;
		}

		public void AddDocument()
		{
			AddDocument addDocument = new AddDocument();

			addDocument.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);

			// The dialog is seeded only when a file was already chosen.
			if (!string.IsNullOrEmpty((this.DataContext as NewVisitorViewModel).FullFileName))
				(addDocument.DataContext as AddDocumentViewModel).FullFileName = (this.DataContext as NewVisitorViewModel).FullFileName;

			addDocument.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
            // Only a non-empty name is copied back, so an empty result never clears the form's
            // file name.
            if (!string.IsNullOrEmpty((addDocument.DataContext as AddDocumentViewModel).FullFileName))
			{
                (this.DataContext as NewVisitorViewModel).FullFileName = (addDocument.DataContext as AddDocumentViewModel).FullFileName;
               
            }
		}

		public void AddART()
		{
			ARTWindow aRTWindow = new ARTWindow();

			aRTWindow.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);

			// Current choices are matched by id against the dialog's own combobox lists, so the
			// dialog selects its own instances; with no match, FirstOrDefault leaves the selection
			// null.
			if ((this.DataContext as NewVisitorViewModel).SelectedART != null)
			{
				(aRTWindow.DataContext as ARTViewModel).SelectedART = (aRTWindow.DataContext as ARTViewModel).cb_ART_ArtCombobox.FirstOrDefault(t => t.ARTId == (this.DataContext as NewVisitorViewModel).SelectedART.ARTId);
				(aRTWindow.DataContext as ARTViewModel).SelectedInsuranceCoverage = (aRTWindow.DataContext as ARTViewModel).cb_ART_InsuranceCombobox.FirstOrDefault(t => t.InsuranceCoverageId == (this.DataContext as NewVisitorViewModel).SelectedInsuranceCoverage.InsuranceCoverageId);
				(aRTWindow.DataContext as ARTViewModel).CertificateNumber = (this.DataContext as NewVisitorViewModel).SelectedInsuranceCoverage.CertificateNumber.ToString();
			}

            aRTWindow.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);

            // The form's ART and coverage change together, and only when the dialog has both a
            // selected ART and a new coverage.
            if ((aRTWindow.DataContext as ARTViewModel).SelectedART != null && (aRTWindow.DataContext as ARTViewModel).NewInsuranceCoverage != null)
            {
                (this.DataContext as NewVisitorViewModel).SelectedART = (aRTWindow.DataContext as ARTViewModel).SelectedART;
                (this.DataContext as NewVisitorViewModel).SelectedInsuranceCoverage = (aRTWindow.DataContext as ARTViewModel).NewInsuranceCoverage;
               
            }
		}

		public void SearchVisitor()
		{
			SearchVisitor searchVisitorWindow = new SearchVisitor();
			searchVisitorWindow.Owner = System.Windows.Application.Current.MainWindow;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);

			// The dialog is seeded only when the form already has a visitor or any search field
			// filled in.
			if ((this.DataContext as NewVisitorViewModel).SelectedVisitor != null || !string.IsNullOrEmpty((this.DataContext as NewVisitorViewModel).FirstName) || !string.IsNullOrEmpty((this.DataContext as NewVisitorViewModel).LastName) || (this.DataContext as NewVisitorViewModel).SelectedDocType != null || !string.IsNullOrEmpty((this.DataContext as NewVisitorViewModel).DocNumber) || !string.IsNullOrEmpty((this.DataContext as NewVisitorViewModel).Company))
			{
				// A selected visitor takes precedence; otherwise the typed fields are passed on as
				// search criteria.
				if ((this.DataContext as NewVisitorViewModel).SelectedVisitor != null)
					(searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedVisitor = (this.DataContext as NewVisitorViewModel).SelectedVisitor;

				else
				{
					(searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedDoctype = (searchVisitorWindow.DataContext as SearchVisitorViewModel).cb_SearchVisitor_DocTypeName.FirstOrDefault(t => t.DocTypeId == ((this.DataContext as NewVisitorViewModel).SelectedDocType ?? new DocType()).DocTypeId);
					(searchVisitorWindow.DataContext as SearchVisitorViewModel).DocNumber = (this.DataContext as NewVisitorViewModel).DocNumber;
					(searchVisitorWindow.DataContext as SearchVisitorViewModel).IsMale = (this.DataContext as NewVisitorViewModel).IsMale;
					(searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedCompany = (searchVisitorWindow.DataContext as SearchVisitorViewModel).cb_SearchVisitor_Company.FirstOrDefault(t => t == (this.DataContext as NewVisitorViewModel).Company);
					(searchVisitorWindow.DataContext as SearchVisitorViewModel).FullName = (this.DataContext as NewVisitorViewModel).FirstName +" " + (this.DataContext as NewVisitorViewModel).LastName;
				}
			}

			searchVisitorWindow.ShowDialog();
            ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);
            // The result is taken only when the search produced a visitor. The photo is replaced
            // only if that visitor has one; otherwise a new snapshot is kept, and the photo of the
            // visitor before, which SelectedVisitor has dropped, gives way to the default image.
            if ((searchVisitorWindow.DataContext as SearchVisitorViewModel).visitor != null)
			{
				(this.DataContext as NewVisitorViewModel).SelectedVisitor = (searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedVisitor;
				if ((searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedVisitor != null && (searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedVisitor.PhotoImage != null)
				{
					// The display and ByteImage both come from the same PhotoImage bytes.
					image.Source =
										Helper.LoadImage((searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedVisitor.PhotoImage);

					(this.DataContext as NewVisitorViewModel).ByteImage = (searchVisitorWindow.DataContext as SearchVisitorViewModel).SelectedVisitor.PhotoImage;
				}
				else if ((this.DataContext as NewVisitorViewModel).ByteImage == null)
					SetDefaultImage();
			}
		}

		public void MoreInfo()
		{
			// The visitor and the extra fields are copied into the dialog before it opens, so it
			// starts from the form's values.
			OtherInformation otherInfoWindow = new OtherInformation();
			otherInfoWindow.Owner = System.Windows.Application.Current.MainWindow;
			(otherInfoWindow.DataContext as OtherInfoViewModel).SelectedVisitor = (this.DataContext as NewVisitorViewModel).SelectedVisitor;
			ApplicationViewModel.Instance.ApplyEffect(System.Windows.Application.Current.MainWindow);
			

			(otherInfoWindow.DataContext as OtherInfoViewModel).DeviceInfo1 = (this.DataContext as NewVisitorViewModel).DeviceInfo1;
			(otherInfoWindow.DataContext as OtherInfoViewModel).DeviceInfo2 = (this.DataContext as NewVisitorViewModel).DeviceInfo2;
			(otherInfoWindow.DataContext as OtherInfoViewModel).PhoneNumber = (this.DataContext as NewVisitorViewModel).PhoneNumber;
			(otherInfoWindow.DataContext as OtherInfoViewModel).Comments = (this.DataContext as NewVisitorViewModel).Comments;
			(otherInfoWindow.DataContext as OtherInfoViewModel).SelectedVisitor = (this.DataContext as NewVisitorViewModel).SelectedVisitor;
			(otherInfoWindow.DataContext as OtherInfoViewModel).LicensePlate = (this.DataContext as NewVisitorViewModel).LicensePlate;
			otherInfoWindow.ShowDialog();
			ApplicationViewModel.Instance.ClearEffect(System.Windows.Application.Current.MainWindow);


			// Results are taken when any of attendance data, visitor or license plate is non-null.
			if ((otherInfoWindow.DataContext as OtherInfoViewModel).SelectedAttendanceData != null || (otherInfoWindow.DataContext as OtherInfoViewModel).SelectedVisitor != null || (otherInfoWindow.DataContext as OtherInfoViewModel).LicensePlate != null)
			{

				// Picked attendance data overwrites phone, both device fields and comments;
				// without it those fields keep their form values.
				if ((otherInfoWindow.DataContext as OtherInfoViewModel).SelectedAttendanceData != null)
				{
					(this.DataContext as NewVisitorViewModel).PhoneNumber = (otherInfoWindow.DataContext as OtherInfoViewModel).SelectedAttendanceData.PhoneNumber;
					(this.DataContext as NewVisitorViewModel).DeviceInfo1 = (otherInfoWindow.DataContext as OtherInfoViewModel).SelectedAttendanceData.DeviceInfo1;
					(this.DataContext as NewVisitorViewModel).DeviceInfo2 = (otherInfoWindow.DataContext as OtherInfoViewModel).SelectedAttendanceData.DeviceInfo2;
					(this.DataContext as NewVisitorViewModel).Comments = (otherInfoWindow.DataContext as OtherInfoViewModel).SelectedAttendanceData.Comments;
				}
				(this.DataContext as NewVisitorViewModel).SelectedVisitor = (otherInfoWindow.DataContext as OtherInfoViewModel).SelectedVisitor;
				(this.DataContext as NewVisitorViewModel).LicensePlate = (otherInfoWindow.DataContext as OtherInfoViewModel).LicensePlate;

			}
		}

		/// <summary>
		/// Selects all text when the sender is a TextBox; any other sender is ignored.
		/// </summary>
		private void SelectAddress(object sender, RoutedEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			
			if (textBox != null)
			{
				textBox.SelectAll();
			}
		}

		/// <summary>
		/// A click into a TextBox without keyboard focus is marked handled, so the box does not
		/// place the caret at the click point and a select-all made on focus survives. Focus is
		/// then given explicitly. Clicks into a box that already has focus pass through normally.
		/// </summary>
		private void SelectivelyIgnoreMouseButton(object sender,MouseButtonEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox!= null)
			{
				if (!textBox.IsKeyboardFocusWithin)
				{
					e.Handled = true;
					textBox.Focus();
				}
			}
		}

	}
}
