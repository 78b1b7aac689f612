/*
 * Runs the scan flow on a slide view. It initialises the scan screen with a QR handler, sends each
 * read code to the recon service, refreshes the profile, and then shows the result or an error. A
 * loader and an error dialog are built once per read and reused across retries of both the send
 * and the profile refresh. Every failure or refusal returns the screen to the scan prompt, except
 * a failed profile refresh that the user declines to retry, which still shows the result. Hiding
 * the view resets the screen to its prompt, and showing it offers a one-time tutorial.
 */
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.services;
using quarefen.tools;
using quarefen.VSS;
using quarefen.VSS.defaults;
using System;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class ReconView : SlideView
    {
        [SerializeField] private RecoScreen recoScreen;
        /// <summary>
        /// Raised after a result with gained lux is shown, including when the profile refresh
        /// failed and was not retried. It is not raised for a result that only carries a message.
        /// </summary>
        public event Action OnCardScannedSuccess;
        public event Action<string, Action, bool> OnShowTutoKey;

        public event Action<bool> OnLoseFocusForCameraRequest;

        [SerializeField] private ParticleSystem fireworks;

        public override void Prepare(Action callback)
        {
            recoScreen.Init(OnQRReaded);
            // Removing before adding keeps a single subscription when Prepare runs more than once,
            // so focus requests are not forwarded twice.
            recoScreen.OnLoseFocusForCameraRequest -= OnLoseFocusForCameraRequested;
            recoScreen.OnLoseFocusForCameraRequest += OnLoseFocusForCameraRequested;
            base.Prepare(callback);
        }

        private void OnQRReaded(string result)
        {
            PopupView loader = UtilsManager.Instance.CreatePopup();
            PopupViewData loaderData = new PopupViewData
            {
                popupType = PopupType.loading,
                message = "Récupération de votre delta en ligne"
            };
            loader.Prepare(loaderData);

            PopupView errorPopup = UtilsManager.Instance.CreatePopup();
            PopupViewData errorPopupData = new PopupViewData
            {
                message = "Une erreur inconnue est survenue, voulez-vous réessayer ?",
                popupType = PopupType.dialog,
                yesText = "Oui",
                noText = "Non"
            };
            errorPopup.Prepare(errorPopupData);

            // Both popups are only prepared here. The send shows the loader, and the error dialog
            // appears only if it is needed.
            SendQRData(result, loader, errorPopup);
        }

        private void SendQRData(string data, PopupView loader, PopupView errorPopup)
        {
            loader.Show(null, null);
            ReconService service = Services.Instance.GetService<ReconService>();
            // A null result is treated as an unknown failure. Any other result, even one carrying
            // an error text, goes on to the profile refresh.
            service.SendScannedCard(data, (reconResult) =>
            {
                {
                    if (reconResult == null)
                    {
                        loader.Hide();
                        errorPopup.Show(
                            (retry) =>
                            {
                                errorPopup.Hide();
                                if (retry)
                                {
                                    // A retry resends the same code with the same popups and shows
                                    // the loader again. Declining or dismissing returns to the
                                    // prompt.
                                    SendQRData(data, loader, errorPopup);
                                }
                                else
                                {
                                    recoScreen.ShowPrompt();
                                }
                            },
                            () =>
                            {
                                recoScreen.ShowPrompt();
                            });
                    }
                    else
                    {
                        RetrieveProfile(reconResult, loader, errorPopup);
                    }
                }
            });
        }

        private void RetrieveProfile(ReconResult reconResult, PopupView loader, PopupView errorPopup)
        {
            ProfileService ps = Services.Instance.GetService<ProfileService>();
            // The profile is fetched again after the scan, so the trophy alert below reads the
            // refreshed profile.
            ps.GetProfile(success =>
            {
                // The loader is hidden on every outcome of the fetch, before any popup or result
                // appears.
                loader.Hide();

                if (success)
                {
                    // Any result with no delta ends here. Its error text is shown in an alert, and
                    // either button returns to the prompt.
                    if (reconResult.error != null || reconResult.error != string.Empty)
                    {
                        if (reconResult.delta == null)
                        {
                            PopupViewData errorData = new PopupViewData
                            {
                                message = reconResult.error,
                                yesText = "Ok",
                                popupType = PopupType.alert
                            };
                            errorPopup.Prepare(errorData);
                            errorPopup.Show(
                                (bool confirm) => { recoScreen.ShowPrompt(); },
                                () => { recoScreen.ShowPrompt(); });
                            return;
                        }
                    }

                    // A delta together with a non-empty error text shows the delta with that text
                    // as its message. In this case there are no fireworks and no success event.
                    if (reconResult.error != null && reconResult.error != string.Empty && reconResult.delta != null)
                    {
                        recoScreen.ShowDeltaResult(reconResult.delta, reconResult.error);

                        // The alert reads the count from the refreshed profile. A count of 1 gives
                        // the singular text, and 3 gives "Vous avez 3 nouveaux trophées...".
                        if (ps.Profile.unseenTrophies > 0)
                        {
                            PopupView popup = UtilsManager.Instance.CreatePopup();
                            string message =
                                "Vous avez un nouveau trophée, rendez-vous dans le menu principal, section challenges pour l'admirer !";
                            if (ps.Profile.unseenTrophies > 1)
                            {
                                message = "Vous avez " + ps.Profile.unseenTrophies +
                                          " nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !";
                            }

                            PopupViewData data = new PopupViewData
                            {
                                message = message,
                                popupType = PopupType.alert,
                                yesText = "Ok"
                            };

                            popup.Prepare(data);
                            popup.Show(
                                (bool result) => { }, () => { });
                        }
                    }
                    else
                    {
                        // Fireworks play while the full result is shown, and a delayed call stops
                        // them after 5.
                        fireworks.Play();

                        // The quest flag is true when the result lists at least one quest.
                        recoScreen.ShowDeltaResult(reconResult.delta, reconResult.lux, reconResult.quest.Count > 0,
                            reconResult.quest,
                            reconResult.trophies);

                        MonobehaviourTools.DelayInvoke(this, () => { fireworks.Stop(); }, 5);

                        if (ps.Profile.unseenTrophies > 0)
                        {
                            PopupView popup = UtilsManager.Instance.CreatePopup();
                            string message =
                                "Vous avez un nouveau trophée, rendez-vous dans le menu principal, section challenges pour l'admirer !";
                            if (ps.Profile.unseenTrophies > 1)
                            {
                                message = "Vous avez " + ps.Profile.unseenTrophies +
                                          " nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !";
                            }

                            PopupViewData data = new PopupViewData
                            {
                                message = message,
                                popupType = PopupType.alert,
                                yesText = "Ok"
                            };

                            popup.Prepare(data);
                            popup.Show(
                                (bool result) => { }, () => { });
                        }

                        if (OnCardScannedSuccess != null) OnCardScannedSuccess();
                    }
                }
                else
                {
                    // If the profile fetch fails, the error dialog offers a retry. The retry
                    // reruns only the profile fetch with the same scan result and does not resend
                    // the code.
                    errorPopup.Show(
                        (retry) =>
                        {
                            errorPopup.Hide();
                            if (retry)
                            {
                                loader.Show();
                                RetrieveProfile(reconResult, loader, errorPopup);
                            }
                            else
                            {
                                // Declining the retry warns that the card was recognised but the
                                // profile was not updated. It then shows the full result and
                                // raises the success event, whichever way the alert closes.
                                PopupView popup = UtilsManager.Instance.CreatePopup();
                                PopupViewData data = new PopupViewData
                                {
                                    message =
                                        "Attention, votre carte a bien été reconnue, mais votre profil n'a pas pu être mit à jour.",
                                    yesText = "Ok",
                                    popupType = PopupType.alert
                                };

                                popup.Prepare(data);
                                popup.Show(
                                    (bool response) =>
                                    {
                                        recoScreen.ShowDeltaResult(
                                            reconResult.delta,
                                            reconResult.lux, reconResult.quest.Count > 0, reconResult.quest,
                                            reconResult.trophies);
                                        if (OnCardScannedSuccess != null)
                                            OnCardScannedSuccess();
                                    },
                                    () =>
                                    {
                                        recoScreen.ShowDeltaResult(
                                            reconResult.delta,
                                            reconResult.lux, reconResult.quest.Count > 0, reconResult.quest,
                                            reconResult.trophies);
                                        if (OnCardScannedSuccess != null)
                                            OnCardScannedSuccess();
                                    });
                            }
                        },
                        null);
                }
            }, false);
        }

        public override void Hide(SlideHideDirection slideHideDirection, Action callback)
        {
            base.Hide(slideHideDirection, () =>
            {
                // The reset to the prompt, which also stops the camera, runs after the slide-out
                // finishes plus a short delay, so the screen is ready for the next visit.
                MonobehaviourTools.DelayInvoke(this, recoScreen.ShowPrompt, 0.05f);

                if (callback != null)
                    callback();
            });
        }

        public override void Show(Action callback)
        {
            // HasKey only checks that the key exists. The tutorial's completion callback stores
            // the key, so the tutorial is offered until that callback runs.
            if (!PlayerPrefs.HasKey(MenuTextKeys.scanKey1))
            {
                OnShowTutoKey(MenuTextKeys.scanKey1, () => { PlayerPrefs.SetInt(MenuTextKeys.scanKey1, 1); }, true);
            }

            base.Show(callback);
        }

        /// <summary>
        /// Relays the scan screen's focus flag to this view's own listeners, if there are any.
        /// </summary>
        private void OnLoseFocusForCameraRequested(bool loseFocusIntentional)
        {
            if (OnLoseFocusForCameraRequest != null)
                OnLoseFocusForCameraRequest(loseFocusIntentional);
        }
    }
}
