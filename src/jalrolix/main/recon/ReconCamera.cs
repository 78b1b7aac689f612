/*
 * Wraps a device camera preview shown in a RawImage, together with a scan animation and a torch
 * toggle. Prepare creates the camera and must come before StartWork, which otherwise does nothing.
 * StopWork stops playback, clears the image and hides the object.
 */
using quarefen.tools;
using quarefen.VSS;
using quarefen.VSS.services;
using TBEasyWebCam;
using TBEasyWebCam.Setting;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.recon
{
    public class ReconCamera : MonoBehaviour
    {
        [SerializeField] private Transform scanAnimation;
        private DeviceCamera webcam = null;

        [SerializeField] RawImage image;

        [SerializeField] Toggle torchToggle;

        public DeviceCamera dWebCam { get { return webcam; } }
        /// <summary>
        /// False whenever Prepare has not yet created a camera.
        /// </summary>
        public bool isPlaying { get { return webcam != null ? webcam.isPlaying() : false; } }

        public void Prepare()
        {
            webcam = new DeviceCamera(true);
            torchToggle.onValueChanged.AddListener(OnTorchChangedStatus);
        }

        public void StartWork()
        {
            if (webcam != null)
            {
                gameObject.SetActive(true);
                webcam.Play();
                image.texture = webcam.preview;
                // The preview is rotated a quarter turn and sized to 1020 units tall, with its
                // width taken from the preview's aspect ratio. For example, a 1280 by 720 preview
                // gives about 1813 by 1020.
                image.transform.eulerAngles = new Vector3(0, 0, -90.0f);
                image.rectTransform.sizeDelta = new Vector2(1020f * webcam.preview.width / webcam.preview.height, 1020);
                scanAnimation.eulerAngles = new Vector3(0, 0, 0);
                // The torch state is reapplied on start because the toggle may already be on when
                // playback begins.
                if (torchToggle.isOn)
                {
                    OnTorchChangedStatus(true);
                }
            }
        }

        public void StopWork()
        {
            if (webcam != null && webcam.isPlaying())
            {
                webcam.Stop();
            }
            image.texture = null;
            gameObject.SetActive(false);
        }

        private void OnTorchChangedStatus(bool value)
        {
            if (value)
            {
                EasyWebCam.setTorchMode(TorchMode.on);
            }
            else
            {
                EasyWebCam.setTorchMode(TorchMode.off);
            }
        }
    }
}
