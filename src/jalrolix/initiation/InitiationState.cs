/*
 * Runs the initiation flow shown before play. On Awake it loads the uiUtils scene, adds the
 * initiation view scene on top of it, keeps the loaded InitiationView and shows it. When the view
 * submits its form data, a loading popup and a retry dialog are built through UtilsManager, and
 * the data is sent through InitiationService. Success hands control to
 * ApplicationManager.OnInitiationOver; failure offers a retry with the same data or a return to
 * login.
 */
using quarefen.jalrolix.initiation.ui;
using quarefen.jalrolix.services;
using quarefen.scenesmanagement;
using quarefen.VSS;
using quarefen.VSS.defaults;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace quarefen.jalrolix.initiation {
    public class InitiationState : MonoBehaviour {
        [Header("Scenes")]
        [SerializeField]
        [Scene]
        private SceneStruct uiUtils;
        [SerializeField]
        [Scene]
        private SceneStruct initiationViewScene;

        /// <summary>
        /// Set only inside the view-loaded callback in Load, so Show must not run before that
        /// callback has fired.
        /// </summary>
        InitiationView initiationView;

        private void Awake() {
            Init();
        }

        private void Init() {
            // The callback runs only after both scenes have loaded and initiationView is assigned.
            // The loading screen is hidden just before the form appears.
            Load(() => {
                if (ApplicationManager.Instance != null) {
                    ApplicationManager.Instance.HideLoadingScreen();
                }
                Show();
            });
        }

        private void Load(System.Action loadCallback) {
            // uiUtils is loaded first and the view scene is loaded from its completion callback,
            // so the two loads happen in sequence. The view scene is always added with Additive
            // mode; the uiUtils mode is decided on the last argument.
            SceneLoader.Load(
                uiUtils,
                () => {
                    ViewLoader.LoadAndPrepare<InitiationView>(
                        initiationViewScene,
                        loadedView => {
                            this.initiationView = loadedView;
                            if (loadCallback != null) {
                                loadCallback();
                            }
                        }, LoadSceneMode.Additive);
                }
                , ApplicationManager.Instance != null ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        private void Show() {
            // No cancel handler is passed, so the only way out of the form is submitting it.
            initiationView.Show(PrepareInitiationUpdateCall, null);
        }

        /// <summary>
        /// Builds both popups once per submission. Every retry in UpdateInitiation reuses them
        /// instead of creating new ones.
        /// </summary>
        private void PrepareInitiationUpdateCall(InitiationFormData data) {
            PopupView loadPopup = UtilsManager.Instance.CreatePopup();
            PopupViewData loadPopupData = new PopupViewData {
                message = "Merci de patienter",
                popupType = PopupType.loading
            };
            loadPopup.Prepare(loadPopupData);

            PopupView errorPopup = UtilsManager.Instance.CreatePopup();
            PopupViewData errorPopupData = new PopupViewData {
                message = "Une erreur est survenue, voulez vous réessayer ?",
                popupType = PopupType.dialog,
                yesText = "Oui",
                noText = "Non"
            };

            errorPopup.Prepare(errorPopupData);

            UpdateInitiation(data, loadPopup, errorPopup);
        }

        /// <summary>
        /// Recursive retry loop. Each failed send hides the loader and shows the dialog. "Yes"
        /// calls this method again with the same data and popups, which shows the loader again.
        /// "No" and the dialog's second callback both open the login screen.
        /// </summary>
        private void UpdateInitiation(InitiationFormData data, PopupView loader, PopupView errorPopup) {
            loader.Show();
            InitiationService initiationService = Services.Instance.GetService<InitiationService>();
            initiationService.SendInitiationData(data, result => {
                // A null result is treated the same as an unsuccessful one.
                if (result == null || !result.success) {
                    loader.Hide();
                    errorPopup.Show(retry => {
                        if (retry) {
                            UpdateInitiation(data, loader, errorPopup);
                        }
                        else {
                            ApplicationManager.Instance.OpenLogin();
                        }
                    }, () => {
                        ApplicationManager.Instance.OpenLogin();
                    });
                }
                else {
                    ApplicationManager.Instance.OnInitiationOver();
                }
            });
        }
    }
}
