using System.Collections.Generic;
using quarefen.jalrolix.main.recon;
using TBEasyWebCam;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Game.Tests
{
    public class ReconDecoderTests : EngineTest
    {
        [Fact]
        public void The_QR_link_is_read_from_the_camera_preview()
        {
            const string link = "http://127.0.0.1/scan?card=42";
            BitMatrix code = new QRCodeWriter().encode(link, BarcodeFormat.QR_CODE, 200, 200);
            var view = new Texture2D(320, 240);
            var pixels = new Color32[320 * 240];
            for (int y = 0; y < 240; y++)
                for (int x = 0; x < 320; x++)
                {
                    bool dark = x >= 60 && x < 260 && y >= 20 && y < 220 && code[x - 60, y - 20];
                    byte v = dark ? (byte)0 : (byte)255;
                    pixels[(239 - y) * 320 + x] = new Color32(v, v, v, 255);
                }
            view.SetPixels32(pixels);
            DeviceCamera.view = view;

            ReconDecoder decoder = Prefab.Build<ReconDecoder>();
            ReconCamera camera = decoder.Get<ReconCamera>("reconCamera");
            decoder.gameObject.SetActive(true);
            var read = new List<string>();
            decoder.onQRScanFinished += read.Add;

            decoder.Prepare();
            decoder.StartWork();
            Run(() => read.Count > 0, 5f);
            FrameLoop.RunFor(1f);

            Assert.Equal(new[] { link }, read);
            Assert.True(camera.isPlaying);
            decoder.StopWork();
            Assert.False(camera.isPlaying);
            Assert.Empty(exceptions);
        }
    }
}
