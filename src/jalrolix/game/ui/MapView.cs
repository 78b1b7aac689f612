/*
 * Boss-selection map. Prepare enables the buttons up to the given boss index and wires the back
 * button. Show registers the back action and slides the panel in, asking for the map tutorial on a
 * first visit, then routes each boss button's click to onSubmit. Cancel and Hide close the view.
 */
using System;
using System.Collections.Generic;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.ui;
using quarefen.VSS;
using quarefen.VSS.services;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class MapView : FormView<int, BossData>
    {
        private SlidePanel slidePanel;
        [SerializeField] private List<BossButton> bosses;
        [SerializeField] private Button backButton;
        private Action onCancel;
        /// <summary>
        /// Builds a BossData with id 1 and the first button's sprite, or returns null when no
        /// buttons are set.
        /// </summary>
        public BossData FirstBoss
        {
            get
            {
                if (bosses.Count > 0)
                {
                    return  new BossData(){BossId = 1, BossSprite = bosses[0].BossImage};
                }

                return null;
            }
        }

        public event Action<string, Action, bool> OnTutoAsked;
        public event Action OnCanCloseMentor;

        public override void Prepare(int currentBoss)
        {
            base.Prepare(currentBoss);
            slidePanel = GetComponentInChildren<SlidePanel>();
            // Example: with viewData 2, the buttons with index 1 and 2 are active and the button
            // with index 3 is inactive.
            bosses.ForEach(b => { b.SetEnabled(b.BossIndex <= viewData); });
            backButton.onClick.AddListener(() =>
            {
                Services.Instance.GetService<BackButtonService>().PopLast();
                Cancel();
            });
        }
        
        public override void Show(Action<BossData> onSubmit, Action onCancel)
        {
            this.onCancel = onCancel;
            Services.Instance.GetService<BackButtonService>().MapBackButton(() => { Cancel(); });
            slidePanel.SlideIn(() =>
            {
                // Runs when the key is missing or holds 0. The completion callback stores 1, so
                // the tutorial is not asked for again. Both events are raised without a null
                // check, so listeners must be attached before Show.
                if (!PlayerPrefs.HasKey(GameTutoKeys.COMPLETED_MAP_TUTO) || PlayerPrefs.GetInt(GameTutoKeys.COMPLETED_MAP_TUTO) == 0)
                {
                    OnTutoAsked(GameTutoKeys.MAP_EXPLAINATION, () =>
                    {
                        PlayerPrefs.SetInt(GameTutoKeys.COMPLETED_MAP_TUTO, 1);
                        PlayerPrefs.Save();
                    }, true);
                    OnCanCloseMentor();
                }
            });
            bosses.ForEach(b =>
            {
                b.ResetButton();
                b.OnBossButton += onSubmit;
            });
        }

        void Cancel()
        {
            if(onCancel != null) onCancel();
        }
        
        public override void Hide()
        {
            slidePanel.SlideOutLeft();
        }
    }
}
