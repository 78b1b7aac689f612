using System;
using System.Collections.Generic;
using UnityEngine;
using ZXing;

namespace quarefen.jalrolix.main.recon
{
    /// <summary>
    /// Reads the QR link of a card from the camera preview. Prepare and StartWork prepare and
    /// start the camera; while it works, the preview is searched for a QR code every few frames,
    /// and the first one found stops the search and is raised once through onQRScanFinished.
    /// </summary>
    public class ReconDecoder : MonoBehaviour
    {
        [SerializeField] private ReconCamera reconCamera;
        [SerializeField] private int framesBetweenScans = 5;

        public event Action<string> onQRScanFinished;

        private BarcodeReaderGeneric reader;
        private bool working;
        private int framesToScan;

        public void Prepare()
        {
            reader = new BarcodeReaderGeneric();
            reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
            reader.Options.TryHarder = true;
            reconCamera.Prepare();
        }

        public void StartWork()
        {
            reconCamera.StartWork();
            working = reader != null && reconCamera.isPlaying;
            framesToScan = 0;
        }

        public void StopWork()
        {
            working = false;
            reconCamera.StopWork();
        }

        private void Update()
        {
            if (!working || !reconCamera.isPlaying || --framesToScan > 0)
            {
                return;
            }
            framesToScan = framesBetweenScans;
            Texture2D preview = reconCamera.dWebCam.preview;
            Result result = reader.Decode(new RGBLuminanceSource(TopRowFirst(preview), preview.width, preview.height, RGBLuminanceSource.BitmapFormat.RGBA32));
            if (result == null)
            {
                return;
            }
            working = false;
            onQRScanFinished?.Invoke(result.Text);
        }

        /// <summary>
        /// The texture's pixels as RGBA bytes, top row first; a texture keeps its bottom row first.
        /// </summary>
        private static byte[] TopRowFirst(Texture2D texture)
        {
            Color32[] pixels = texture.GetPixels32();
            int width = texture.width, height = texture.height;
            byte[] bytes = new byte[pixels.Length * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    bytes[i] = c.r;
                    bytes[i + 1] = c.g;
                    bytes[i + 2] = c.b;
                    bytes[i + 3] = c.a;
                }
            }
            return bytes;
        }
    }
}
