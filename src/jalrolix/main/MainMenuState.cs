/*
 * Builds the main menu at start-up and routes events between its sections. Awake runs Init, which
 * calls Load. Load opens the UI utils scene and then seven view scenes one after another, each
 * load started from the previous one's callback. Only after the last load does Init show the
 * section bar, hide the loading screen and run the first-launch popup and tutorial. Section views
 * are kept in menuSections, which OnMenuSectionChanged slides in or out and OnCardScanned
 * refreshes, while OnApplicationResume reloads the profile and reopens the menu after a pause the
 * camera view did not ask for.
 */
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.main.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.ui;
using quarefen.management.game;
using quarefen.scenesmanagement;
using quarefen.VSS;
using quarefen.VSS.defaults;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.main
{
    public class MainMenuState : MonoBehaviour
    {
        #region unity

        /// <summary>
        /// The pause handler is added here and removed in OnDestroy, so a destroyed menu is not
        /// called back on resume.
        /// </summary>
        private void Awake()
        {
            this.Init();
            ApplicationCloseHandler.Instance.OnPause += this.OnApplicationResume;
        }

        #endregion

        #region private

        /// <summary>
        /// Every LoadAndPrepare is started inside the callback of the one before it. This lets the
        /// nested lambdas use all earlier views (pv, rv, dv, qv, sv), and loadCallback runs only
        /// after all of them are loaded and prepared. Five views go into menuSections under their
        /// MenuSection key, and the section bar and tutorial view are kept in their own fields.
        /// </summary>
        private void Load(Action loadCallback)
        {
            // A new dictionary is made on every Load, so entries from an earlier call are dropped
            // rather than merged.
            this.menuSections = new Dictionary<MenuSection, SlideView>();
            // Without an ApplicationManager the UI utils scene named here is loaded in Single mode,
            // in place of the menu scene opened on its own.
            Action<Action, UnityEngine.SceneManagement.LoadSceneMode> loadUIUtils = ApplicationManager.Instance != null ? ApplicationManager.Instance.LoadUIUtils : (callback, mode) => SceneLoader.Load(this.uiUtilsScene, callback, mode);
            loadUIUtils(() =>
            {
                ViewLoader.LoadAndPrepare<MenuSectionView>(this.menuSectionsScene, msv =>
                {
                    this.menuSectionView = msv;
                    ViewLoader.LoadAndPrepare<PlayView>(this.playScene, pv =>
                    {
                        this.menuSections[MenuSection.Play] = pv;
                        ViewLoader.LoadAndPrepare<ReconView>(this.reconScene, rv =>
                        {
                            // Removing the handler before adding it keeps one subscription per
                            // view even if a second Load hands back the same instance. The same
                            // pattern is used for every event below.
                            rv.OnCardScannedSuccess -= this.OnCardScanned;
                            rv.OnCardScannedSuccess += this.OnCardScanned;
                            this.menuSections[MenuSection.Recon] = rv;
                            ViewLoader.LoadAndPrepare<DeltaView>(this.deltasScene, dv =>
                            {
                                this.menuSections[MenuSection.Delta] = dv;
                                ViewLoader.LoadAndPrepare<QuestsView>(this.questsScene, qv =>
                                {
                                    this.menuSections[MenuSection.Quests] = qv;
                                    ViewLoader.LoadAndPrepare<ShopView>(this.shopScene, sv =>
                                    {
                                        this.menuSections[MenuSection.Shop] = sv;
                                        ViewLoader.LoadAndPrepare<TutoView>(this.tutoScene, tv =>
                                        {
                                            this.tutoView = tv;

                                            // The tutorial events are wired only here, after
                                            // TutoView is loaded, because ShowTuto forwards them
                                            // to tutoView.
                                            pv.OnShowTutoKey -= this.ShowTuto;
                                            pv.OnShowTutoKey += this.ShowTuto;

                                            rv.OnShowTutoKey -= this.ShowTuto;
                                            rv.OnShowTutoKey += this.ShowTuto;

                                            // Lets ReconView report whether an upcoming loss of
                                            // focus comes from opening the camera, which
                                            // OnApplicationResume reads.
                                            rv.OnLoseFocusForCameraRequest -= this.OnLoseFocusForCameraRequest;
                                            rv.OnLoseFocusForCameraRequest += this.OnLoseFocusForCameraRequest;

                                            dv.OnShowTutoKey -= this.ShowTuto;
                                            dv.OnShowTutoKey += this.ShowTuto;

                                            qv.OnShowTutoKey -= this.ShowTuto;
                                            qv.OnShowTutoKey += this.ShowTuto;

                                            sv.OnShowTutoKey -= this.ShowTuto;
                                            sv.OnShowTutoKey += this.ShowTuto;

                                            if (loadCallback != null) loadCallback();
                                        }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                                    }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                                }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                            }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                        }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                    }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            }, ApplicationManager.Instance != null ? UnityEngine.SceneManagement.LoadSceneMode.Additive : UnityEngine.SceneManagement.LoadSceneMode.Single);
        }

        /// <summary>
        /// Everything after Load runs in its callback, so the casts of menuSections entries and the
        /// use of tutoView below rely on every scene having loaded.
        /// </summary>
        private void Init()
        {
            this.Load(() =>
            {
                this.menuSectionView.Show(this.OnMenuSectionChanged, null);
                if (ApplicationManager.Instance != null) ApplicationManager.Instance.HideLoadingScreen();

                // One unseen trophy gives the singular message and two or more give the plural one
                // with the count inserted (3 gives a message naming 3 new trophies). Zero shows no
                // popup.
                var ps = Services.Instance.GetService<ProfileService>();
                if (ps.Profile.unseenTrophies > 0)
                {
                    var popup = UtilsManager.Instance.CreatePopup();
                    string txtPopUp = "Vous avez un nouveau trophée, rendez-vous dans le menu principal, section challenges pour l'admirer !";

                    if (ps.Profile.unseenTrophies > 1)
                    {
                        txtPopUp = "Vous avez " + ps.Profile.unseenTrophies + " nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !";
                    }

                    var popupData = new PopupViewData
                    {
                        message = txtPopUp,
                        popupType = PopupType.alert,
                        yesText = "Ok"
                    };
                    popup.Prepare(popupData);
                    popup.Show(result => {}, () => { });
                }

                // The key is written only in the callback of the fifth mentor step, so quitting
                // before the end shows the whole sequence again next launch. Each step opens from
                // the callback of the one before and is followed by SetCanCloseMentor. The
                // PlayView arrows are shown as the third step opens and hidden when it closes, and
                // only the fifth step passes true for hideAfterClick.
                if (!PlayerPrefs.HasKey(MenuTextKeys.profileKey1))
                {
                    tutoView.ShowMentor(MenuTextKeys.profileKey1, () => { tutoView.ShowMentor(MenuTextKeys.profileKey2, () =>
                    { ((PlayView)menuSections[MenuSection.Play]).ShowArrows(() => { tutoView.SetCanCloseMentor(); }); tutoView.ShowMentor(MenuTextKeys.profileKey3, () =>
                    {((PlayView)menuSections[MenuSection.Play]).HideArrows(null); tutoView.ShowMentor(MenuTextKeys.profileKey4, () =>
                    { tutoView.ShowMentor(MenuTextKeys.profileKey5, () => { PlayerPrefs.SetInt(MenuTextKeys.profileKey1, 1); }, true); tutoView.SetCanCloseMentor(); }, false); tutoView.SetCanCloseMentor(); }, false);
                    }, false); tutoView.SetCanCloseMentor();
                    }, false); tutoView.SetCanCloseMentor();
                }
            });            
        }

        /// <summary>
        /// Every section is compared with the chosen one by MenuSection enum value. A greater value
        /// slides out to the right, a smaller one to the left, and the equal one slides in, so
        /// sections stay on their side of the current one like pages in a row.
        /// </summary>
        private void OnMenuSectionChanged(MenuSection newMenuSection)
        {
            foreach (var menuSection in this.menuSections)
            {
                if (menuSection.Key > newMenuSection) menuSection.Value.Hide(SlideHideDirection.Right, null);
                else if (menuSection.Key < newMenuSection) menuSection.Value.Hide(SlideHideDirection.Left, null);
                else menuSection.Value.Show(null);
            }
        }

        /// <summary>
        /// Called by ReconView after a successful scan, so the card collection and the quests
        /// reflect it without reopening those sections.
        /// </summary>
        private void OnCardScanned()
        {
            ((DeltaView)menuSections[MenuSection.Delta]).UpdateCollection();
            ((QuestsView)menuSections[MenuSection.Quests]).UpdateQuests();
        }

        private void OnDestroy()
        {
            if (ApplicationCloseHandler.Instance != null) ApplicationCloseHandler.Instance.OnPause -= this.OnApplicationResume;
        }

        /// <summary>
        /// Stores what ReconView last reported, for OnApplicationResume to check.
        /// </summary>
        private void OnLoseFocusForCameraRequest(bool isIntentional)
        {
            this.focusLoseIntentional = isIntentional;
        }

        /// <summary>
        /// Receives false when the app returns to the foreground. Unless the focus loss was flagged
        /// as intentional or the profile is a demo one, it shows the loading screen, fetches the
        /// profile again and reopens the menu once the fetch calls back, whatever its success
        /// value.
        /// </summary>
        private void OnApplicationResume(bool isPaused)
        {
            if(!isPaused && !this.focusLoseIntentional)
            {
                var ps = Services.Instance.GetService<ProfileService>();
                if(!ps.Profile.isDemoProfile)
                {
                    ApplicationManager.Instance.ShowLoadingScreen(() =>
                    {
                        ps.GetProfile(success =>{
                            ApplicationManager.Instance.OpenMenu();
                        }, false);
                    }, false);
                }
            }
        }

        #endregion

        #region serializable

        /// <summary>
        /// Scene references used by Load. All but uiUtilsScene are opened additively, and
        /// uiUtilsScene is used only when no ApplicationManager exists.
        /// </summary>
        [SerializeField, Scene]
        private SceneStruct menuSectionsScene;

        [SerializeField, Scene]
        private SceneStruct shopScene;

        [SerializeField, Scene]
        private SceneStruct playScene;

        [SerializeField, Scene]
        private SceneStruct reconScene;

        [SerializeField, Scene]
        private SceneStruct deltasScene;

        [SerializeField, Scene]
        private SceneStruct questsScene;

        [SerializeField, Scene]
        private SceneStruct tutoScene;

        [SerializeField, Scene]
        private SceneStruct uiUtilsScene;

        #endregion

        #region fields

        private MenuSectionView menuSectionView;
        private TutoView tutoView;

        /// <summary>
        /// Filled by Load with the Play, Recon, Delta, Quests and Shop views. OnMenuSectionChanged
        /// iterates it, and OnCardScanned and Init cast entries to their concrete types.
        /// </summary>
        private Dictionary<MenuSection, SlideView> menuSections;
        private bool focusLoseIntentional = false;

        #endregion

        /// <summary>
        /// Shared handler for every section's OnShowTutoKey. It shows the mentor text for the key
        /// and at once allows it to be closed.
        /// </summary>
        void ShowTuto(string tutoKey, Action callback, bool hideAfterClick)
        {
            tutoView.ShowMentor(tutoKey, callback, hideAfterClick);
            tutoView.SetCanCloseMentor();
        }
    }
}
