/*
 * Turns the serialized trophy list into runtime trophy objects. The indexer takes the first record
 * whose id matches and copies its id and sprite. It picks the background from the two shared
 * sprites by the record's isFinal flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.commons
{

    [Serializable]
    public class DBHubyTrophy
    {
        public int id;
        public Sprite sprite;
        public bool isFinal;
    }

    public class HubyTrophy
    {
        public int id;
        public Sprite sprite;
        public Sprite backgroundSprite;
    }
    [CreateAssetMenu(menuName = "Huby/Data/Trophies")]
    public class HubyTrophies : ScriptableObject
    {
        public Sprite finalBackground;
        public Sprite normalBackground;
        public List<DBHubyTrophy> trophies;

        public HubyTrophy this[int id]
        {
            get
            {
                DBHubyTrophy dbT = this.trophies.Find(a => a.id == id);
                HubyTrophy t = null;
                if (dbT != null)
                {
                    t = new HubyTrophy
                    {
                        id = dbT.id,
                        sprite = dbT.sprite,
                        backgroundSprite = dbT.isFinal ? finalBackground : normalBackground
                    };
                }
                // Null when no record has the id; with duplicate ids only the first in list order
                // is ever returned.
                return t;
            }
        }

    }
}
