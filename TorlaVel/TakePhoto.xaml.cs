/*
 * Shows a live camera preview and lets the user capture a still photo from it. Window_Loaded lists
 * the video input devices, fills the device combo box and starts the first camera. Each new frame
 * is converted to a frozen BitmapImage on the capture thread and handed to the UI thread for the
 * preview. The view model drives the window through its CancelAction, AcceptAction and TakePicture
 * delegates, which this class fills in. Accept and Cancel stop capture, record the outcome in
 * isOk, and close the window.
 */
using System;
using System.Windows;
using System.Windows.Data;
using AForge.Video;
using AForge.Video.DirectShow;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using System.Threading;

namespace TorlaVel
{
    /// <summary>
    /// Interaction logic for TakePhoto.xaml
    /// </summary>
    public partial class TakePhoto
    {
        /// <summary>
        /// Devices found when the window loaded; the combo box lists a copy of them.
        /// </summary>
        FilterInfoCollection videoDevices;
        /// <summary>
        /// The current camera; it is replaced whenever the combo box selection changes.
        /// </summary>
        public VideoCaptureDevice videoSource;
        /// <summary>
        /// True only after Accept; it stays false after Cancel or any other way of closing.
        /// </summary>
        public bool isOk = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public TakePhoto()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            Binding b = new Binding("SelectedValue");
            b.Source = this.VideoDevicesComboBox;

            //selecciono el primer dispositivo para que sea la camara por default
            this.VideoDevicesComboBox.SelectedIndex = 0;

            // A DataContext that is already set is kept, and each delegate below is assigned only
            // where the view model has none.
            if (this.DataContext == null) this.DataContext = new TakePhotoViewModel();

            (this.DataContext as TakePhotoViewModel).CancelAction ??= new Action(() => Cancel());
            (this.DataContext as TakePhotoViewModel).AcceptAction ??= new Action(() => Accept());
            (this.DataContext as TakePhotoViewModel).TakePicture ??= new Action(() => TakeSnapshot());
        }

        /// <summary>
        /// Refresh's the video source
        /// </summary>
        private void Cam_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            try
            {
                // The frame belongs to the video source, so a clone is encoded instead.
                System.Drawing.Image img = (Bitmap)eventArgs.Frame.Clone();
                MemoryStream ms = new MemoryStream();
                img.Save(ms, ImageFormat.Bmp);
                // The clone's pixels now live in the stream; its GDI+ bitmap is released at once.
                img.Dispose();
                // Save leaves the position at the end, so the stream is rewound before BitmapImage
                // reads it.
                ms.Seek(0, SeekOrigin.Begin);
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.EndInit();
                // Freezing lets the UI thread use an image that was created on the capture thread.
                bi.Freeze();
                // The preview is updated asynchronously on the UI thread, and the capture thread
                // does not wait for it.
                this.Dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    this.frameHolder.Source = bi;
                }));
            }
            catch (Exception ex)
            {
                // Errors are reported per frame, so a failing conversion can raise a message box
                // for each frame.
                MessageBox.Show(TorlaVel.Language.getString("ErrorLog") + ex.Message);
            }
        }

        /// <summary>
        /// Worker method for Dialog box
        /// </summary>
        public void Cancel()
        {
            // Stopping capture before Close ends frame delivery to frameHolder.
            this.isOk = false;
            StopCapture();
            Close();
        }

        /// <summary>
        /// Worker method for Dialog box
        /// </summary>
        public void Accept()
        {
            this.isOk = true;
            StopCapture();
            Close();
        }

        /// <summary>
        /// Close connection with camara
        /// </summary>
        private void StopCapture()
        {
            // Stops the source only if it is running.
            if (videoSource.IsRunning)
                videoSource.Stop();
        }

        /// <summary>
        /// Capture a image
        /// </summary>
        public void TakeSnapshot()
        {
            // Uses the frame currently in the preview; the same bytes go into ByteImage and are
            // reloaded through Helper.LoadImage as the snapshot image.
            byte[] data = Helper.convertBitmapImageToBytestream(this.frameHolder.Source as BitmapImage);
            this.img_snapshot.Source = this.frameHolder.Source;
            (this.DataContext as TakePhotoViewModel).ByteImage = data;
            (this.DataContext as TakePhotoViewModel).ImageSourceSnapshot = Helper.LoadImage(data);
        }

        /// <summary>
        /// When the window loaded start the camara
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                System.Collections.Generic.List<FilterInfo> coll = new System.Collections.Generic.List<FilterInfo>();

                // Copies the devices into a list that serves as the combo box items.
                for (int i = 0; i < videoDevices.Count; i++)
                {
                    coll.Add(videoDevices[i]);
                }

                // create video source   
                videoSource = new VideoCaptureDevice(videoDevices[0].MonikerString);
                // set NewFrame event handler   
                videoSource.NewFrame += new NewFrameEventHandler(Cam_NewFrame);

                this.VideoDevicesComboBox.ItemsSource = coll;

                // From here Cam_NewFrame runs for each captured frame.
                videoSource.Start();
            }
            catch (Exception)
            {
                // With no video input device, videoDevices[0] throws, so the window closes and the
                // message is shown.
                this.Close();
                MessageBox.Show(TorlaVel.Language.getString("cameraConectTakePhoto"));
            }
        }

        /// <summary>
        /// Change camara device
        /// </summary>
        private void VideoDevicesComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Stops the previous camera before opening the selected one, so only one source feeds
            // the preview.
            if (videoSource.IsRunning)
                videoSource.Stop();

            // create video source   
            videoSource = new VideoCaptureDevice((this.VideoDevicesComboBox.SelectedItem as FilterInfo).MonikerString);
            // set NewFrame event handler   
            videoSource.NewFrame += new NewFrameEventHandler(Cam_NewFrame);
            // Starts the newly selected device with the same frame handler.
            videoSource.Start();
        }
    }
}
