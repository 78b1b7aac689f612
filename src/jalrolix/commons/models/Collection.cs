/*
 * Holds a pool of Delta entries and draws random ones from it, along with a CollectionFilter that
 * tests a Delta against tri-state criteria. Assigning through Deltas keeps the list sorted by
 * front id. GenerateFake fills the list directly in generation order. Deck.GenerateRandom takes
 * its twelve cards through GetRandomDeltas. Filters are merged with UpdateFilter and then applied
 * one Delta at a time with Filter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace quarefen.jalrolix.commons.models
{

    [System.Serializable]
    public class Collection
    {

        private List<Delta> deltas;
        /// <summary>
        /// Shared by every Collection and never reset here, so each GenerateFake call continues the
        /// numbering: the first call passes 0 to 59, the second 60 to 119.
        /// </summary>
        private static int counter = 0;

        /// <summary>
        /// Order is mandatory as it is the ids of the cards it uses on generation
        /// </summary>
        public List<Delta> Deltas
        {
            get { return deltas; }
            set
            {
                Debug.Log("sorting deltas");
                // Assigning stores a new list ordered by Front.Id, so the caller's order is not
                // kept and later edits to the caller's list don't reach this one; a null value
                // throws from OrderBy.
                deltas = value.OrderBy(d => d.Front.Id).ToList();
            }
        }
        public static Collection GenerateFake(Deltas availableDeltas)
        {
            Collection res = new Collection();
            // Writes the backing field, not Deltas, so these 60 entries skip the sort and stay in
            // generation order.
            res.deltas = new List<Delta>();
            for (int i = 0; i < 60; i++)
            {
                res.deltas.Add(Delta.GenerateRandom(counter++, availableDeltas));
            }

            return res;
        }

        public Delta GetRandomDelta()
        {
            // Unity's integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Count - 1; the list must not be empty.
            return deltas[Random.Range(0, deltas.Count)];
        }

        public Delta[] GetRandomDeltas(int count)
        {
            Delta[] res = new Delta[count];
            // Remembers the indexes already drawn so no list slot is returned twice; the same
            // Delta can still repeat if the list holds it twice.
            HashSet<int> used = new HashSet<int>();
            for (int i = 0; i < count; i++)
            {
                int index;
                // Redraws until it finds an unused index, so count must not exceed deltas.Count;
                // draws slow down as the used set fills.
                do
                {
                    index = Random.Range(0, deltas.Count);
                } while (used.Contains(index));
                used.Add(index);
                res[i] = deltas[index];
            }
            return res;
        }
    }

    /// <summary>
    /// Each nullable flag is a tri-state rule: null means no constraint, false rejects deltas with
    /// that trait, and true lets them pass just as null does.
    /// </summary>
    public struct CollectionFilter
    {
        public bool? blue;
        public bool? red;
        public bool? yellow;
        public bool? common;
        public bool? rare;
        public bool? legendary;
        public bool? noBonus;
        public bool? atqPlus;
        public bool? atqPlusColor;
        public bool? changeColor;
        public bool? atqSupport;
        public bool? atqAny;
        public bool? anyColor;
        public bool? revive;
        public bool? bomb;
        public List<Delta> disabledDeltas;

        /// <summary>
        /// Merges another filter into this one field by field: a non-null value in filter
        /// overwrites, a null keeps the current value. Example: current blue = false, red = null,
        /// merged with blue = null, red = true, gives blue = false, red = true. Because this is a
        /// struct, call it on the stored variable, not on a copy, or the change is lost.
        /// </summary>
        public void UpdateFilter(CollectionFilter filter)
        {
            blue = filter.blue != null? filter.blue : blue;
            red = filter.red != null ? filter.red : red;
            yellow = filter.yellow != null ? filter.yellow : yellow;
            common = filter.common != null ? filter.common : common;
            rare = filter.rare != null ? filter.rare : rare;
            legendary = filter.legendary != null ? filter.legendary : legendary;
            noBonus = filter.noBonus != null ? filter.noBonus : noBonus;
            atqPlus = filter.atqPlus != null ? filter.atqPlus : atqPlus;
            atqPlusColor = filter.atqPlusColor != null ? filter.atqPlusColor : atqPlusColor;
            changeColor = filter.changeColor != null ? filter.changeColor : changeColor;
            atqSupport = filter.atqSupport != null ? filter.atqSupport : atqSupport;
            atqAny = filter.atqAny != null ? filter.atqAny : atqAny;
            anyColor = filter.anyColor != null ? filter.anyColor : anyColor;
            revive = filter.revive != null ? filter.revive : revive;
            bomb = filter.bomb != null ? filter.bomb : bomb;
            // The list reference is taken over whole rather than merged, so both filters then
            // share one List instance.
            disabledDeltas = filter.disabledDeltas != null ? filter.disabledDeltas : disabledDeltas;
        }

        /// <summary>
        /// Returns false at the first rule that rejects the delta, checking front color, then
        /// rarity, then back bonus, then the disabled list; a value with no case in a switch passes
        /// that step. Example: blue = false and legendary = null reject a blue legendary delta at
        /// the first switch.
        /// </summary>
        public bool Filter(Delta delta)
        {
            switch (delta.Front.Color)
            {
                case DeltaColor.Blue: if (blue !=null && blue.Value == false) return false; break;
                case DeltaColor.Red: if (red != null && red.Value == false) return false; break;
                case DeltaColor.Yellow: if (yellow != null && yellow.Value == false) return false; break;
            }

            switch (delta.Front.Rarity)
            {
                case Rarity.Common: if (common != null && common.Value == false) return false; break;
                case Rarity.Rare: if (rare != null && rare.Value == false) return false; break;
                case Rarity.Legendary: if (legendary != null && legendary.Value == false) return false; break;
            }

            switch (delta.Back.Bonus)
            {
                case Bonus.None: if (noBonus!=null && noBonus.Value == false) return false; break;
                case Bonus.AtqPlus: if (atqPlus != null && atqPlus.Value == false) return false; break;
                case Bonus.AtqPlusColor: if (atqPlusColor != null && atqPlusColor.Value == false) return false; break;
                case Bonus.ChangeColor: if (changeColor != null && changeColor.Value == false) return false; break;
                // Bonus.AtqedByAny is governed by the atqSupport flag; atqAny handles
                // Bonus.AtqAny.
                case Bonus.AtqedByAny: if (atqSupport != null && atqSupport.Value == false) return false; break;
                case Bonus.AtqAny: if (atqAny != null && atqAny.Value == false) return false; break;
                case Bonus.AnyColor: if (anyColor != null && anyColor.Value == false) return false; break;
                case Bonus.Revive: if (revive != null && revive.Value == false) return false; break;
                case Bonus.Bomb: if (bomb != null && bomb.Value == false) return false; break;
            }

            // Disabled entries match by Id, not by reference, and null entries in the list are
            // skipped.
            if (disabledDeltas != null && disabledDeltas.Find(d => d != null && d.Id == delta.Id) != null)
            {
                return false;
            }
            return true;
        }
    }
}
