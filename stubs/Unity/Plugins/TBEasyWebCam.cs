// Stand-in for TBEasyWebCam, the device camera plugin: a camera whose preview texture shows what
// the device's camera sees (set by a test) on every frame while it plays, and the torch switch.
using System.Collections.Generic;
using System.Linq;
using TBEasyWebCam.Setting;
using UnityEngine;

namespace TBEasyWebCam.Setting
{
    public enum TorchMode { off, on }
}

namespace TBEasyWebCam
{
    public static class EasyWebCam
    {
        /// <summary>Stand-in only: the torch's mode.</summary>
        public static TorchMode torchMode { get; private set; }
        public static void setTorchMode(TorchMode mode) { torchMode = mode; }
    }

    public class DeviceCamera
    {
        /// <summary>Stand-in only: what the device's camera sees; while null, the preview (black at first) is left as it is.</summary>
        public static Texture2D view;

        static readonly List<DeviceCamera> playing = new List<DeviceCamera>();

        public Texture2D preview { get; private set; } = new Texture2D(640, 480);

        static DeviceCamera() { FrameLoop.AddSystem(Capture); }

        public DeviceCamera(bool option) { }

        public bool isPlaying() { return playing.Contains(this); }

        public void Play()
        {
            if (!playing.Contains(this)) playing.Add(this);
            Show();
        }

        public void Stop() { playing.Remove(this); }

        void Show()
        {
            if (view == null) return;
            if (preview.width != view.width || preview.height != view.height) preview = new Texture2D(view.width, view.height);
            preview.SetPixels32(view.GetPixels32());
        }

        static void Capture(float deltaTime)
        {
            if (deltaTime < 0) { playing.Clear(); view = null; return; }
            foreach (DeviceCamera camera in playing.ToList()) camera.Show();
        }
    }
}
