// Stand-in for AForge.NET's frame event (AForge.Video), which no registry here serves. No camera is
// present on this machine, so no frame ever comes; the types are here for the program's handler.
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
