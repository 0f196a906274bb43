// Stand-in camera for AForge.NET's DirectShow video capture (AForge.Video.DirectShow), which no
// registry here serves. It stands for the camera hardware: the device list holds one stand-in
// capture device, and once started it raises NewFrame with a plain blank frame ten times a second
// until it is stopped.
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        internal FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }
        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category: the one stand-in camera.</summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category) { InnerList.Add(new FilterInfo("Stand-in camera", "stand-in-camera")); }
        public FilterInfo this[int index] => (FilterInfo)InnerList[index];
    }

    public class VideoCaptureDevice
    {
        private Timer timer;

        public VideoCaptureDevice(string deviceMoniker) { }

        public event NewFrameEventHandler NewFrame;

        public bool IsRunning => timer != null;

        public void Start()
        {
            if (timer == null) timer = new Timer(_ => RaiseFrame(), null, 0, 100);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        private void RaiseFrame()
        {
            using (var frame = new Bitmap(640, 480))
            {
                using (Graphics graphics = Graphics.FromImage(frame)) graphics.Clear(Color.White);
                NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
            }
        }
    }
}
