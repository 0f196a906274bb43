/*
 * User control behind the host form that links its ABM_HostViewModel to view-side work through two
 * delegates: TakeSnapshot opens the TakePhoto dialog and copies the captured picture back, and
 * SetDefaultPhoto shows a bundled silhouette image. The text-box handlers make a first click focus
 * a box instead of placing the caret.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace TorlaVel
{
    /// <summary>
    /// Lógica de interacción para ABM_HostView.xaml
    /// </summary>
    public partial class ABM_HostView : UserControl
    {
        public ABM_HostView()
        {
            InitializeComponent();

            // A data context already set by the XAML or by a parent is kept, and a new view model
            // is created only when there is none.
            if (this.DataContext == null)
                this.DataContext = new TorlaVel.ABM_Host.ABM_HostViewModel();

            // Each delegate is assigned only when empty, so the view model can call back into this
            // view without holding a reference to it.
            if ((this.DataContext as TorlaVel.ABM_Host.ABM_HostViewModel).TakeSnapshot == null)
                (this.DataContext as TorlaVel.ABM_Host.ABM_HostViewModel).TakeSnapshot = new Action(() => TakePicture());

            if ((this.DataContext as TorlaVel.ABM_Host.ABM_HostViewModel).SetDefaultPhoto == null)
                (this.DataContext as TorlaVel.ABM_Host.ABM_HostViewModel).SetDefaultPhoto = new Action(() => SetDefaultImage());

            Loaded += (sender, e) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public void TakePicture()
        {
            try
            {
                TakePhoto windowsTakePicture = new TakePhoto();
                windowsTakePicture.Owner = App.Current.MainWindow;
                // The main window gets an effect while the modal dialog is open, and the effect is
                // removed once ShowDialog returns.
                ApplicationViewModel.Instance.ApplyEffect(App.Current.MainWindow);
                windowsTakePicture.ShowDialog();
                // The dialog may close with its video source still running, so it is stopped here.
                if (windowsTakePicture.videoSource.IsRunning)
                    windowsTakePicture.videoSource.Stop();
                ApplicationViewModel.Instance.ClearEffect(App.Current.MainWindow);

                // The image and its bytes are copied only when the dialog reports success, so a
                // cancelled capture leaves the current photo in place.
                if (windowsTakePicture.isOk)
                {
                    image.Source = (windowsTakePicture.DataContext as TakePhotoViewModel).ImageSourceSnapshot;
                    (this.DataContext as TorlaVel.ABM_Host.ABM_HostViewModel).ByteImage = (windowsTakePicture.DataContext as TakePhotoViewModel).ByteImage;
                }
            }
            catch (Exception)
            {
                // If anything throws, the effect is still cleared so the main window does not keep
                // it.
                ApplicationViewModel.Instance.ClearEffect(App.Current.MainWindow);
            }
        }


        void SelectAddress(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (sender as System.Windows.Controls.TextBox);
            if (tb != null)
            {
                tb.SelectAll();
            }
        }
        /// <summary>
        /// A click on an unfocused box is marked handled and focus is set in code, so the default
        /// mouse handling does not place the caret; clicks on a box that already has focus pass
        /// through unchanged.
        /// </summary>
        void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (sender as System.Windows.Controls.TextBox);
            if (tb != null)
            {
                if (!tb.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    tb.Focus();
                }
            }
        }

        public void SetDefaultImage()
        {
            BitmapImage bitmap = new BitmapImage();
            // BitmapImage properties must be set between BeginInit and EndInit; the pack URI loads
            // silueta.png from the application's resources.
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("pack://application:,,,/Resources/silueta.png", UriKind.Absolute);
            bitmap.EndInit();

            image.Source = bitmap;
        }
    }
}
