using System;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Mvvm;

namespace TorlaVel
{
    /// <summary>
    /// View model of the camera dialog: the snapshot taken (bytes and image) and the window's
    /// take, accept and cancel, which the view supplies as actions.
    /// </summary>
    class TakePhotoViewModel : BindableBase
    {
        private byte[] byteImage;
        private ImageSource imageSourceSnapshot;
        private RelayCommand takePictureCommand, acceptCommand, cancelCommand;

        public Action TakePicture { get; set; }
        public Action AcceptAction { get; set; }
        public Action CancelAction { get; set; }

        public byte[] ByteImage
        {
            get { return byteImage; }
            set { SetProperty(ref byteImage, value); }
        }

        public ImageSource ImageSourceSnapshot
        {
            get { return imageSourceSnapshot; }
            set { SetProperty(ref imageSourceSnapshot, value); }
        }

        public ICommand TakePictureCommand => takePictureCommand ?? (takePictureCommand = new RelayCommand(o => TakePicture()));
        public ICommand AcceptCommand => acceptCommand ?? (acceptCommand = new RelayCommand(o => AcceptAction()));
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new RelayCommand(o => CancelAction()));
    }
}
