/*
 * Slide-up news panel. On the first Show it fetches stories once and sets the progress text and
 * bar from the progression percentage. It downloads the head story's picture before showing that
 * story's text, then adds one row per other story and a final button that opens an external page.
 * Show also maps the device back button to Hide and may raise a one-time tutorial prompt, which is
 * remembered in PlayerPrefs.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.services;
using quarefen.VSS;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class StoryView : SlideView
    {
        [SerializeField] private Button closeButton;
        [Header("Progress bar")]
        [SerializeField] TextMeshProUGUI percentageText = default;
        [SerializeField] private Image progressBar;
        [SerializeField] private Image progressBarHalo;

        [Header("Head Actu")]
        [SerializeField] GameObject headLoader;
        [SerializeField] Image headImage;
        [SerializeField] TextMeshProUGUI headTitle;
        [SerializeField] TextMeshProUGUI headContent;

        [Header("Autres actus")]
        [SerializeField] Transform actuParent;
        [SerializeField] ActuRowManager actuTemplate;
        [SerializeField] GameObject nextStoryButton;

        private bool ActuAlreadyOnGoing = false;

        public event System.Action<string, System.Action, bool> OnShowTutoKey;

        public override void Prepare(System.Action callback)
        {
            closeButton.onClick.AddListener(()=> { Hide(); });

            base.Prepare(callback);
        }

        public override void Show(System.Action callback)
        {

            Services.Instance.GetService<VSS.services.BackButtonService>().MapBackButton(() => { Hide(); });
            // The flag is set before the request and never cleared, so rows are fetched and
            // created only once for this object's lifetime. Later Shows reuse them.
            if (!ActuAlreadyOnGoing)
            {
                ActuAlreadyOnGoing = true;
                PerformStoriesRetrieve();
            }
            // The key is stored only when the prompt's callback runs, so the prompt shows again on
            // each Show until then. OnShowTutoKey is invoked without a null check.
            if (!PlayerPrefs.HasKey(MenuTextKeys.taleKey1))
            {
                {
                    OnShowTutoKey.Invoke(MenuTextKeys.taleKey1, () =>
                    {
                        PlayerPrefs.SetInt(MenuTextKeys.taleKey1, 1);
                    }, true);
                }
            }
            base.Show(callback);
        }
        public override void Hide(System.Action callback)
        {
            // The panel always hides by sliding down.
            base.Hide(SlideHideDirection.Down, callback);
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        void PerformStoriesRetrieve()
        {
            StoryService ss = null;
            RESTService rs = null;
            // If the services or either of the two lookups are missing, nothing is fetched and the
            // panel stays empty.
            if (Services.Instance != null)
            {

                ss = Services.Instance.GetService<StoryService>();
                rs = Services.Instance.GetService<RESTService>();

                if (rs != null && ss != null)
                {

                    ss.GetStories((stories) => {
                        percentageText.text = stories.progression + "%";
                        // Progression is a 0–100 percentage mapped to a 0–1 fill, so 75 becomes
                        // 0.75.
                        progressBar.fillAmount = stories.progression/100f;
                        progressBarHalo.fillAmount = stories.progression/100f;
                        HandleBigActu(stories.headStory);
                        HandleActus(stories.actus);
                    });
                }
            }
        }

        void HandleBigActu(Story story)
        {
            var ss = Services.Instance.GetService<StoryService>();
            // The head story always goes through DownloadPicture, and its title and content are
            // filled only in the callback, so headLoader stays visible until then.
            ss.DownloadPicture(OnBigStorySpriteRetrieved, story);
        }

        void OnBigStorySpriteRetrieved(Story head)
        {
            headLoader.SetActive(false);
            headImage.sprite = head.sprite;
            headTitle.text = head.title;
            headContent.text = head.content;
        }

        void HandleActus(List<Story> stories)
        {
            foreach(Story story in stories)
            {
                ActuRowManager arm = Instantiate(actuTemplate, actuParent);
                arm.SetActu(story);
            }
            // The button is instantiated after the rows, so it sits last under actuParent. Its
            // click opens a fixed external web page.
            GameObject go = Instantiate(nextStoryButton, actuParent);
            Button button = go.GetComponentInChildren<Button>();
            button.onClick.AddListener(()=> { Application.OpenURL("https://www.game-site.example/histoire"); });
        }
    }
}
