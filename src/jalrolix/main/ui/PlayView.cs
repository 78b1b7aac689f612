/*
 * Main play screen: top bar, user space, avatar, story progress gauge and buttons that open the
 * game, leaderboard, story and settings views. Prepare loads the settings, leaderboard and story
 * views from their scenes one after another, then stores all three and fills the screen from the
 * profile. The leaderboard and story views raise tutorial requests, which OnMentorAsked passes on
 * through this view's own OnShowTutoKey event. While this screen is active, the back button opens
 * a quit confirmation popup.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using quarefen.VSS;
using quarefen.scenesmanagement;
using quarefen.jalrolix.services;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.main.ui.tuto;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using quarefen.jalrolix.main.ui;

namespace quarefen.jalrolix.main.ui
{
    public class PlayView : SlideView
    {
        #region INSPECTOR EXPOSED
        [Header("Contents")]
        [SerializeField]
        private TopBarSetter topBar;

        [SerializeField]
        private UserSpaceSetter userSpace;

        [SerializeField]
        private Image avatarHolder;

        [SerializeField]
        private Sprite femaleAvatar;

        [SerializeField]
        private Sprite maleAvatar;

        [Header("Buttons")]
        [SerializeField]
        private Button leaderboardButton;

        [SerializeField]
        private Button storyButton;

        [SerializeField]
        private Image storyFiller;

        [SerializeField]
        private Button settingsButton;

        [SerializeField]
        private Button quitDemoModeButton;

        [SerializeField]
        private Button playButton;

        [Header("Relative Views")]
        [SerializeField]
        [Scene]
        private SceneStruct leaderboardScene;

        [SerializeField]
        [Scene]
        private SceneStruct storyScene;

        [SerializeField]
        [Scene]
        private SceneStruct settingsScene;

        [Header("Tuto")]
        [SerializeField]
        private PlayViewTuto playTuto;
        #endregion

        public event Action<string, Action, bool> OnShowTutoKey;
        public event Action onPlayButton;

        /// <summary>
        /// These three are set only once all three scenes in Prepare have loaded.
        /// </summary>
        private SettingsView settingsView;
        private LeaderboardView leaderboardView;
        private StoryView storyView;
        private PopupView quitPopup;

        private void Awake()
        {
            playButton.onClick.AddListener(() =>
            {
                ApplicationManager.Instance.OpenGame();
            });
            leaderboardButton.onClick.AddListener(() => {
                // The leaderboard opens only through the connection wall's callback.
                UtilsManager.Instance.ShowConnectionWall(() =>
                {
                    leaderboardView.Show();
                });
            });
            storyButton.onClick.AddListener(() => {
                storyView.Show();
            });
            settingsButton.gameObject.SetActive(true);
            settingsButton.onClick.AddListener(() =>
            {
                settingsView.Show();
            });

            PrepareQuitPopup();

            // Clears back actions left by other screens so that back on this screen only asks to
            // quit.
            var backButtonService = Services.Instance.GetService<BackButtonService>();
            backButtonService.ClearBackActions();
            MapBackButton();
        }

        #region Views Lifecycle

        public override void Prepare(Action callback)
        {
            // Nested so each scene loads after the one before; base.Prepare, and so the caller's
            // callback, runs only after the story view is ready.
            ViewLoader.LoadAndPrepare<SettingsView>(settingsScene, (s) =>
            {
                ViewLoader.LoadAndPrepare<LeaderboardView>(leaderboardScene, (lv) =>
                {
                    ViewLoader.LoadAndPrepare<StoryView>(storyScene, (sv) =>
                    {
                        settingsView = s;
                        leaderboardView = lv;
                        storyView = sv;
                        // Removing before adding keeps a single subscription if Prepare runs more
                        // than once.
                        storyView.OnShowTutoKey -= OnMentorAsked;
                        storyView.OnShowTutoKey += OnMentorAsked;
                        leaderboardView.OnShowTutoKey -= OnMentorAsked;
                        leaderboardView.OnShowTutoKey += OnMentorAsked;

                        ProfileService profileService = null;
                        if (Services.Instance != null)
                        {
                            profileService = Services.Instance.GetService<ProfileService>();
                        }
                        if(profileService != null && profileService.Profile != null)
                        {
                            settingsView.Prepare(profileService.Profile);

                            if (profileService.Profile.avatar != null && profileService.Profile.avatar.sprite != null)
                            {
                                avatarHolder.sprite = profileService.Profile.avatar.sprite;
                            }
                        }
                        else
                        {
                            // Without a profile, Range(0, 2) on ints returns 0 or 1, so either
                            // avatar is picked with equal chance.
                            avatarHolder.sprite = UnityEngine.Random.Range(0, 2) == 0 ? femaleAvatar : maleAvatar;
                        }

                        if (profileService != null && profileService.Profile != null)
                        {
                            // Progression is read on a 0 to 100 scale; 50 gives a fill of 0.5.
                            storyFiller.fillAmount = profileService.Profile.storyProgression / 100f;
                        }

                        // The quit-demo button's parent is hidden whatever the profile.
                        quitDemoModeButton.transform.parent.gameObject.SetActive(false);
                        topBar.UpdateDisplay();
                        userSpace.Set();
                        base.Prepare(callback);
                    });
                });
            });
        }

        public override void Show(Action callback)
        {
            // Shown again after another view, so back actions from that view are cleared and the
            // quit mapping restored.
            var backButtonService = Services.Instance.GetService<BackButtonService>();
            backButtonService.ClearBackActions();
            MapBackButton();
            topBar.UpdateDisplay();
            userSpace.Set();
            base.Show(callback);
        }

        #endregion

        private void MapBackButton()
        {
            var backButtonService = Services.Instance.GetService<BackButtonService>();
            backButtonService.MapBackButton(() =>
            {
                // The popup is prepared once in Awake and reused on each back press.
                quitPopup.Show((confirm) =>
                {
                    if (confirm == true)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        // On decline or cancel the handler is registered again, so a later back
                        // press reopens the popup.
                        MapBackButton();
                    }
                }, () =>
                {
                    MapBackButton();
                });
            });
        }

        private void PrepareQuitPopup()
        {
            quitPopup = UtilsManager.Instance.CreatePopup();
            var popupData = new PopupViewData()
            {
                message = "Etes vous sûr de vouloir quitter ?",
                noText = "Annuler",
                yesText = "Oui",
                popupType = PopupType.dialog
            };
            quitPopup.Prepare(popupData);
        }

        public void ShowArrows(Action callback)
        {
            playTuto.ShowArrows(callback);
        }

        public void HideArrows(Action callback)
        {
            playTuto.HideArrows(callback);
        }

        private void OnMentorAsked(string key, Action callback, bool hideAfterClick)
        {
            OnShowTutoKey?.Invoke(key, callback, hideAfterClick);
        }
    }
}
