/*
 * Trophy grid of the challenges section. Start routes each row's selection to the zoom panel, and
 * Show splits the profile's trophies across the rows in order.
 */
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services;
using quarefen.VSS;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class TrophiesView : View
    {
        [SerializeField]
        List<TrophyRow> rows;

        [SerializeField]
        HubyTrophies availableTrophies;

        [SerializeField]
        TrophyZoomPanel zoomPanel;

        private void Start()
        {
            foreach (var r in rows)
            {
                r.OnTrophySelected += zoomPanel.Show;
            }
        }

        /// <summary>
        /// Nothing to prepare or hide; all the work happens in Show.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Hide()
        {
        }


        public override void Show()
        {
            var ps = Services.Instance.GetService<ProfileService>();

            int start = 0;
            foreach (var r in rows)
            {
                if (start >= ps.Profile.trophies.Count)
                {
                    r.SetRow(availableTrophies, new List<Trophy>());
                }
                else
                {
                    // Each row takes up to TrophiesLimit trophies starting at start, and rows past
                    // the end get an empty list. With 7 trophies and rows of 4, the first row gets
                    // items 0 to 3, the second gets 4 to 6 (count 7 minus 4 = 3), and the third
                    // gets nothing.
                    r.SetRow(availableTrophies, ps.Profile.trophies.GetRange(start, start + r.TrophiesLimit > ps.Profile.trophies.Count ? ps.Profile.trophies.Count - start : r.TrophiesLimit));
                    start += r.TrophiesLimit;
                }
            }
        }
    }
}
