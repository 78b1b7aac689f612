/*
 * Maps clans and delta colors to display colors through one ScriptableObject list, where each
 * entry pairs a Color with both a clan and a DeltaColor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using quarefen.jalrolix.commons.models;

namespace quarefen.jalrolix.commons
{
    [Serializable]
    public class HubyColor
    {
        public Color color;
        public HubyClan clan;
        public DeltaColor delta;
    }


    [CreateAssetMenu(menuName = "HubyColors")]
    public class HubyColors : ScriptableObject
    {
        public List<HubyColor> colors;

        /// <summary>
        /// Both indexers read .color straight off the Find result, so the list must contain an
        /// entry for every clan or DeltaColor asked for. When several entries match, the first one
        /// wins.
        /// </summary>
        public Color this[HubyClan clan]
        {
            get
            {
                return colors.Find((HubyColor c) => { return c.clan == clan; }).color;
            }
        }

        public Color this[DeltaColor deltaColor]
        {
            get
            {
                return colors.Find((HubyColor c) => { return c.delta == deltaColor; }).color;
            }
        }
    }
}
