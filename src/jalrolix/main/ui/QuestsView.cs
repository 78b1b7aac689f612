/*
 * Challenges section of the menu, holding the current challenges, their completion counters and
 * the trophy rows. UpdateQuests fetches the challenge data once and hands the same data to both
 * DefiHolder and TableauManager. It runs on Prepare and again whenever MainMenuState reports a
 * scanned card.
 */
using DG.Tweening;
using quarefen.jalrolix.services;
using quarefen.VSS;
using quarefen.VSS.defaults;
using System;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class QuestsView : SlideView
    {
        public event Action<string, Action, bool> OnShowTutoKey;

        [SerializeField]
        DefiHolder defisHolder;

        [SerializeField]
        TableauManager tableauManager;

        [SerializeField]
        TrophiesView trophiesView;

        public override void Prepare(Action callback)
        {
            this.UpdateQuests();

            var pss = Services.Instance.GetService<ProfileService>();

            trophiesView.Prepare();

            base.Prepare(callback);
        }

        /// <summary>
        /// Trophies are redrawn on every show so new ones appear. The challenges tutorial keeps
        /// showing until its mentor callback stores the key.
        /// </summary>
        public override void Show(Action callback)
        {
            trophiesView.Show();
            base.Show(callback);

            if (!PlayerPrefs.HasKey(MenuTextKeys.challengeKey1))
            {
                OnShowTutoKey(MenuTextKeys.challengeKey1, () => { PlayerPrefs.SetInt(MenuTextKeys.challengeKey1, 1); }, true);
            }
        }

        public override void Hide(Action callback)
        {
            base.Hide(callback);
        }

        public void UpdateQuests()
        {
            var ds = Services.Instance.GetService<DefiService>();
            ds.GetDefis(data =>
            {
                this.defisHolder.Init(data);
                this.tableauManager.Init(data);
            });
        }
    }
}
