/*
 * Displays trophies in a fixed row of TrophyObject slots and forwards a slot's selection through
 * its own OnTrophySelected event. SetRow fills the slots in order, giving each trophy together
 * with its entry from availableTrophies, and clears the slots left over.
 */
using System;
using System.Collections.Generic;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class TrophyRow : MonoBehaviour
    {
        [SerializeField]
        private List<TrophyObject> trophyObjects = null;
        /// <summary>
        /// The row holds as many trophies as it has slots, and SetRow ignores any trophies beyond
        /// that.
        /// </summary>
        public int TrophiesLimit
        {
            get
            {
                return trophyObjects.Count;
            }
        }
        public event Action<Sprite, Sprite, Trophy> OnTrophySelected = null;

        private void Start()
        {
            foreach (TrophyObject trophyObject in trophyObjects)
            {
                // Every slot reports to the same handler, which raises the row's event.
                trophyObject.OnTrophySelected += TrophySelected;
            }
        }

        /// <summary>
        /// With 5 slots and 3 trophies, slots 0 to 2 are set and slots 3 and 4 are unset.
        /// </summary>
        public void SetRow(HubyTrophies availableTrophies, List<Trophy> trophies)
        {
            for (int i = 0; i < trophyObjects.Count; i++)
            {
                if (i < trophies.Count)
                {
                    // The id must exist in availableTrophies; for an unknown id the indexer returns
                    // null and SetTrophy throws.
                    trophyObjects[i].SetTrophy(trophies[i], availableTrophies[trophies[i].id]);
                }
                else
                {
                    trophyObjects[i].UnSet();
                }
            }
        }

        private void TrophySelected(Sprite front, Sprite back, Trophy trophy)
        {
            if (OnTrophySelected != null)
            {
                OnTrophySelected(front, back, trophy);
            }
        }
    }
}
