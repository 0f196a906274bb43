// Stand-in for AForge.NET's DirectShow video capture (AForge.Video.DirectShow), which no registry here
// serves. It stands for the camera hardware, and no camera is present on this machine: the device
// list is empty, a capture device starts nothing and no frame ever comes.
using System;
using System.Collections;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public string Name { get; private set; }
        public string MonikerString { get; private set; }
    }

    /// <summary>The devices of a category on this machine: none.</summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category) { }
        public FilterInfo this[int index] => (FilterInfo)InnerList[index];
    }

    public class VideoCaptureDevice
    {
        public VideoCaptureDevice(string deviceMoniker) { }

#pragma warning disable CS0067 // no camera, so no frame is ever raised
        public event NewFrameEventHandler NewFrame;
#pragma warning restore CS0067

        /// <summary>No device on this machine answers to the moniker, so nothing starts running.</summary>
        public bool IsRunning => false;
        public void Start() { }
        public void Stop() { }
    }
}
