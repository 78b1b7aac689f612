/*
 * Drives the card-scan screen, which has a prompt with a start button, a QR decoder and a result
 * panel. Init must run first. It either switches the screen off, or wires the decoder so each read
 * stops it and passes the text to the caller. The start button checks camera permission before
 * StartCamera fades the prompt out and runs the decoder. ShowPrompt and both ShowDeltaResult
 * overloads stop the decoder again.
 */
using System;
using DG.Tweening;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.main.recon;
using quarefen.jalrolix.services;
using quarefen.permissions;
using quarefen.VSS;
using quarefen.VSS.defaults;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class RecoScreen : MonoBehaviour
{
   [Header("Prompt Scan screen")]
   [SerializeField] private Button startScanButton;
   [SerializeField] private CanvasGroup promptGroup;
   [SerializeField, Range(0, 1)] private float fadeOutTime;
   [SerializeField, Range(0, 1)] private float fadeInTime;

   [Header("Delta result")]
   [SerializeField] private DeltaResultUI deltaResultUI;
   
   [Header("Camera")]
   [SerializeField] private ReconDecoder decoder;

   public event Action<bool> OnLoseFocusForCameraRequest; 
   
   public void Init(Action<string> QRReadedCallback)
   {
      RESTService rs = null;
      if (Services.Instance != null)
      {
         rs = Services.Instance.GetService<RESTService>();
      }
      
      ProfileService ps = Services.Instance != null ? Services.Instance.GetService<ProfileService>() : null;
      
      // The screen is switched off when there is no REST service, when the user is not
      // authenticated, or when the profile is a demo one. In that case no decoder handler or UI
      // wiring is set up.
      if (rs == null || !rs.IsAuthenticated || ps.Profile.isDemoProfile)
      {
         gameObject.SetActive(false);
      }
      else
      {
         // The decoder is stopped before the callback runs, so one read does not fire again while
         // the caller handles it.
         decoder.onQRScanFinished += (result) =>
         {
            decoder.StopWork();
            QRReadedCallback(result);
         };
      
         PrepareUI();
      }
   }

   private void PrepareUI()
   {
      deltaResultUI.gameObject.SetActive(false);
      // Tapping "scan again" on the result panel restarts the camera directly, without the
      // permission check done by the start button.
      deltaResultUI.OnOtherScanAsked += () =>
      {
         StartCamera();
      };
      
      startScanButton.onClick.AddListener(() =>
      {
         // The focus flag is raised with true before the permission check. It is raised with false
         // once the check is settled, whether permission was granted, refused or already held.
         if(OnLoseFocusForCameraRequest != null)
            OnLoseFocusForCameraRequest(true);
         
         PermissionService permservice = Services.Instance.GetService<PermissionService>();
         bool bAlreadyAuthorized = permservice.GetPermissionStatus(PermissionType.Camera);
         if (!bAlreadyAuthorized)
         {
            permservice.RequestPermission(PermissionType.Camera,
               granted =>
               {
                  if(OnLoseFocusForCameraRequest != null)
                     OnLoseFocusForCameraRequest(false);
                  
                  if (granted)
                  {
                     StartCamera();
                  }
                  else
                  {
                     // On refusal the camera does not start and the prompt stays visible.
                     // Answering yes opens the app's settings page; answering no or dismissing
                     // does nothing.
                     PopupViewData data = new PopupViewData
                     {
                        popupType = PopupType.dialog,
                        message =
                           "Vous avez refusé l'accès à l'appareil photo, merci de d'activer l'utilisation de l'appareil photo dans les réglages de votre appareil",
                        noText = "Annuler",
                        yesText = "Réglages"
                     };
                     PopupView popup = UtilsManager.Instance.CreatePopup();
                     popup.Prepare(data);
                     popup.Show(settings =>
                        {
                           if (settings)
                           {
                              permservice.OpenSettingsToApplication();
                           }
                        },
                        () =>
                        {
                        });
                  }
               });
            
         }
         else
         {
            if(OnLoseFocusForCameraRequest != null)
               OnLoseFocusForCameraRequest(false);
            
            StartCamera();
         }
      });
   }

   private void StartCamera()
   {
      decoder.Prepare();
      decoder.StartWork();

      // Interaction and raycasts are turned off at once, without waiting for the fade, so the
      // fading prompt stops catching taps over the camera view.
      promptGroup.DOFade(0, fadeOutTime);
      promptGroup.interactable = false;
      promptGroup.blocksRaycasts = false;
   }

   public void StopCamera()
   {
      decoder.StopWork();
   }

   public void ShowPrompt()
   {
      deltaResultUI.gameObject.SetActive(false);
      
      promptGroup.DOFade(1, fadeInTime);
      promptGroup.interactable = true;
      promptGroup.blocksRaycasts = true;

      StopCamera();
   }

   public void ShowDeltaResult(Delta delta, int lux, bool hasQuest, System.Collections.Generic.List<string> quests, System.Collections.Generic.List<Trophy> trophies)
   {
      // Each overload stops the camera before showing the result, so the decoder does not keep
      // scanning behind the panel.
      StopCamera();
      deltaResultUI.Show(delta, lux, hasQuest, quests, trophies);
   }
   public void ShowDeltaResult(Delta delta, string text)
   {
      StopCamera();
      deltaResultUI.Show(delta, text);
   }
}
