// Stand-in for AForge.NET's frame event (AForge.Video), which no registry here serves: the frame that
// the stand-in camera (VideoCaptureDevice.cs) hands to the program's handler.
using System;
using System.Drawing;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame) { Frame = frame; }
        public Bitmap Frame { get; }
    }
}
