/*
 * Shows a leaderboard panel with three filtered rankings (all, circles, clan) and a name search,
 * all drawn into one scrolling list of rows. Show fetches the leaderboards from the leaderboard
 * service only when a timed flag allows it, and caches the result in lastLeaderboardRetrieved.
 * RefreshDisplay then draws the cached ranking for the selected filter toggle. A search instead
 * draws its own result list, turns every filter toggle off and hides the around section until a
 * filter is picked again. Both paths rebuild the list through DisplayList.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using quarefen.VSS;
using quarefen.VSS.services;
using quarefen.VSS.defaults;
using quarefen.tools;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.main.ui.tuto;
using quarefen.jalrolix.main.ui;

namespace quarefen.jalrolix.main.ui
{
    public class LeaderboardView : SlideView
    {
        #region INSPECTOR EXPOSED
        [SerializeField]
        private Transform leaderboardParent;
        [SerializeField]
        private LeaderboardRow rowTemplate;
        [SerializeField]
        private ToggleGroup filterGroup;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Toggle allToggle;
        [SerializeField]
        private Toggle circlesToggle;
        [SerializeField]
        private Toggle clanToggle;
        [SerializeField]
        private TMP_InputField searchField;
        [SerializeField]
        private Button searchButton;
        [SerializeField]
        private HandleAround aroundHandler;
        [SerializeField]
        private GameObject loader;
        [SerializeField]
        [Range(1, 20)]
        private int refreshTimeInMinutes = 5;
        [SerializeField]
        private ScrollRect ScrollView;
        #endregion


        /// <summary>
        /// Raised with a tutorial text key, a callback to run once the message is handled, and a
        /// flag passed on unchanged to the listener.
        /// </summary>
        public event Action<string, Action, bool> OnShowTutoKey;

        /// <summary>
        /// Starts as All, the enum's first value, until a filter toggle is switched on.
        /// </summary>
        private Filters currentFilter;
        private Leaderboards lastLeaderboardRetrieved;
        /// <summary>
        /// True when the next Show must fetch again; cleared by each fetch result and set back by a
        /// delayed action.
        /// </summary>
        private bool shouldRefresh = true;

        public override void Prepare(Action callback)
        {
            // Pops the back action that Show registered before hiding, so the back stack does not
            // keep it.
            closeButton.onClick.AddListener(() =>
            {
                Services.Instance.GetService<BackButtonService>().PopLast();
                Hide();
            });
            base.Prepare(callback);
            allToggle.onValueChanged.AddListener((newVal) =>
            {
                // Switching toggles within the group fires false on the old toggle and true on the
                // new one, so only the newly selected filter refreshes.
                if (newVal == true)
                {
                    aroundHandler.gameObject.SetActive(true);
                    currentFilter = Filters.All;
                    RefreshDisplay();
                }
            });
            circlesToggle.onValueChanged.AddListener((newVal) =>
            {
                if(newVal == true)
                {
                    aroundHandler.gameObject.SetActive(true);
                    currentFilter = Filters.Circles;
                    RefreshDisplay();
                }
            });
            clanToggle.onValueChanged.AddListener((newVal) =>
            {
                if (newVal == true)
                {
                    aroundHandler.gameObject.SetActive(true);
                    currentFilter = Filters.Clan;
                    RefreshDisplay();
                }
            });
            searchButton.onClick.AddListener(() =>
            {
                PerformLeaderboardSearch();
            });
        }

        public override void Show(Action callback)
        {
            Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
            {
                Hide();
            });

            // With the default of 5 minutes, a Show inside that window after a fetch reuses the
            // cached data and skips the loader.
            if (shouldRefresh == true)
            {
                loader.SetActive(true);
                aroundHandler.Prepare();
                PerformLeaderboardRetrieve();
            }
            // The tutorial is offered until its callback stores the key, so it keeps appearing on
            // each Show until the player has dealt with it once.
            if(PlayerPrefs.HasKey(MenuTextKeys.rankingKey1) == false)
            {
                OnShowTutoKey.Invoke(MenuTextKeys.rankingKey1, () =>
                {
                    PlayerPrefs.SetInt(MenuTextKeys.rankingKey1, 1);
                }, true);
            }

            base.Show(callback);
        }

        public override void Hide(Action callback)
        {
            base.Hide(SlideHideDirection.Down, callback);
        }

        private void OnDestroy()
        {
            // Stops coroutines started on this component when it is destroyed.
            StopAllCoroutines();
        }

        private void PerformLeaderboardRetrieve()
        {
            LeaderboardService service = null;
            RESTService restService = null;

            if (Services.Instance != null)
            {
                service = Services.Instance.GetService<LeaderboardService>();
                restService = Services.Instance.GetService<RESTService>();
                var profileService = Services.Instance.GetService<ProfileService>();
                // An authenticated REST session is needed for a real profile, while a demo profile
                // fetches whatever the session state.
                if ((restService != null && restService.IsAuthenticated == true && service != null) || profileService.Profile.isDemoProfile == true)
                {
                    service.GetLeaderboards((leaderboard) =>
                    {
                        OnLeaderboardRetrieved(leaderboard);
                    });
                }
            }
        }

        private void OnLeaderboardRetrieved(Leaderboards leaderboard)
        {
            lastLeaderboardRetrieved = leaderboard;
            // Blocks refetching until the delayed action re-arms the flag; the delay value is
            // refreshTimeInMinutes * 60, so the default 5 gives 300.
            shouldRefresh = false;
            RefreshDisplay();
            MonobehaviourTools.DelayInvoke(this, () =>
            {
                shouldRefresh = true;
                Debug.Log("LEADERBOARD :: TIME TO REFRESH");
            }, refreshTimeInMinutes * 60);
            loader.SetActive(false);
            aroundHandler.gameObject.SetActive(true);
        }

        /// <summary>
        /// Before any fetch has completed only the filter is kept; the fetch then displays it.
        /// </summary>
        private void RefreshDisplay()
        {
            // Any filter change clears the search text, since the list no longer shows search
            // results.
            searchField.text = string.Empty;
            // Undoes the allowSwitchOff set by a search, so the group again keeps one filter on.
            filterGroup.allowSwitchOff = false;
            if (lastLeaderboardRetrieved == null) return;

            // Only one of the three branches matches the current filter. Sort runs in place on the
            // cached list, ordered by PublicProfile's own comparison.
            if (currentFilter == Filters.All)
            {
                lastLeaderboardRetrieved.global.top.Sort();
                DisplayList(lastLeaderboardRetrieved.global.top);
                aroundHandler.UpdateAround(lastLeaderboardRetrieved.global.around);
            }
            if (currentFilter == Filters.Circles)
            {
                lastLeaderboardRetrieved.circles.top.Sort();
                DisplayList(lastLeaderboardRetrieved.circles.top);
                aroundHandler.UpdateAround(lastLeaderboardRetrieved.circles.around);
            }
            if (currentFilter == Filters.Clan)
            {
                lastLeaderboardRetrieved.clan.top.Sort();
                DisplayList(lastLeaderboardRetrieved.clan.top);
                aroundHandler.UpdateAround(lastLeaderboardRetrieved.clan.around);
            }
        }

        private void PerformLeaderboardSearch()
        {
            // An empty search box sends nothing and leaves the list unchanged.
            if (searchField.text == String.Empty)
            {
                return;
            }

            ProfileService profileService = Services.Instance.GetService<ProfileService>();
            // Demo profiles get an alert popup instead of a search; the popup's callbacks do
            // nothing.
            if (profileService.Profile.isDemoProfile == true)
            {
                var popup = UtilsManager.Instance.CreatePopup();
                var popupData = new PopupViewData()
                {
                    message = "La recherche est indisponible en mode démo",
                    yesText = "Ok",
                    popupType = PopupType.alert
                };
                popup.Prepare(popupData);
                popup.Show((b) =>
                {
                },
                () =>
                {

                });
                return;
            }

            LeaderboardService service = null;
            RESTService restService = null;

            if (Services.Instance != null)
            {
                service = Services.Instance.GetService<LeaderboardService>();
                restService = Services.Instance.GetService<RESTService>();
                // Unlike the fetch, a search also needs an authenticated REST session for demo
                // profiles, though those already returned above.
                if (restService != null && restService.IsAuthenticated == true && service != null)
                {
                    // The loader is shown only when a request is sent.
                    loader.SetActive(true);
                    service.GetLeaderboardSearch((leaderboard) =>
                    {
                        OnLeaderboardSearchRetrieved(leaderboard);
                    },searchField.text);
                }
            }
        }


        private void OnLeaderboardSearchRetrieved(LeaderboardSearchList leaderboardSearch)
        {
            // A failed search (null) leaves the list as it was.
            if (leaderboardSearch == null) { loader.SetActive(false); return; }
            // The group must allow every toggle to be off before the three are cleared; their
            // listeners ignore false, so no filter refresh runs.
            filterGroup.allowSwitchOff = true;
            allToggle.isOn = false;
            circlesToggle.isOn = false;
            clanToggle.isOn = false;
            leaderboardSearch.SearchResult.Sort();
            loader.SetActive(false);
            DisplayList(leaderboardSearch.SearchResult);
            // A search result has no around section, so it is hidden until a filter toggle shows
            // it again.
            aroundHandler.gameObject.SetActive(false);
        }

        private void DisplayList(List<PublicProfile> list)
        {
            // A value of 1 scrolls the ScrollRect back to the top.
            ScrollView.verticalNormalizedPosition = 1;

            // Children are gathered first and then destroyed; Destroy only takes effect at the end
            // of the frame, so the new rows are added after the old ones within this call.
            var transforms = new List<Transform>();
            foreach(Transform transform in leaderboardParent)
            {
                transforms.Add(transform);
            }
            transforms.ForEach(t => Destroy(t.gameObject));

            LeaderboardRow row = null;
            // One row per profile, in list order; an empty list leaves the parent empty.
            foreach (var item in list)
            {
                row = Instantiate(rowTemplate, leaderboardParent);
                row.SetPlayer(item);
            }
        }

        private enum Filters
        {
            All,
            Circles,
            Clan
        }
    }
}
