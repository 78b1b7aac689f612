/*
 * Holds display data for each clan (sprite, blason, banner) in a ScriptableObject list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.commons
{
    [Serializable]
    public class HubyClanData
    {
        public string name;
        public HubyClan hubyClan;
        public Sprite sprite;
        public Sprite blason;
        public Sprite underBlasonBanner;
    }


    [CreateAssetMenu(menuName = "Huby/Data/Clans")]
    public class HubyClans : ScriptableObject
    {
        public List<HubyClanData> clans;

        /// <summary>
        /// Returns the first entry whose hubyClan equals the argument, or null when the list has
        /// none. A later duplicate entry is never reached.
        /// </summary>
        public HubyClanData this[HubyClan clan]
        {
            get
            {
                return clans.Find((HubyClanData c) => { return c.hubyClan == clan; });
            }
        }
    }
}
