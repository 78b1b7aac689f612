/*
 * Holds avatar records (id, name, full and head sprites) in a ScriptableObject list. The name
 * indexer returns the first avatar whose name matches exactly, or null when none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.commons
{
    [Serializable]
    public class HubyAvatar
    {
        public int id;
        public string name;
        public Sprite sprite;
        public Sprite headSprite;
    }


    [CreateAssetMenu(menuName = "Huby/Data/Avatars")]
    public class HubyAvatars : ScriptableObject
    {
        public List<HubyAvatar> avatars;

        public HubyAvatar this[string name]
        {
            get
            {
                return avatars.Find((HubyAvatar a) => { return a.name == name; });
            }
        }
    }
}
