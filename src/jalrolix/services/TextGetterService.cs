/*
 * Loads every TextAsset object under Resources into a static dictionary from key to text at init.
 * GetText then serves texts by key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.services
{
    using quarefen.VSS;
    [CreateAssetMenu(menuName = "Huby/Services/Text Asset")]
    public class TextAsset : ScriptableObject
    {
        public string key;

        [Multiline(10)]
        public string text;
    }

    public class TextGetterService : Service
    {
        public static Dictionary<string, string> texts;
        protected override void DoInit()
        {
            texts = new Dictionary<string, string>();

            // TextAsset resolves to the class above, not UnityEngine.TextAsset, because types in
            // the enclosing namespace take precedence over the file-level using directive.
            TextAsset[] assets = Resources.LoadAll<TextAsset>(string.Empty);
            foreach (var a in assets)
            {
                // Dictionary.Add throws on a duplicate or null key, which stops loading at that
                // asset.
                texts.Add(a.key, a.text);
            }
            
        }

        public string GetText(string key)
        {
            if (texts.ContainsKey(key))
            {
                return texts[key];
            }
            else
            {
                // A missing key returns a visible message that contains the key, never null.
                return "NO TEXT WAS FOUND WITH KEY : " + key;
            }
        }
    }
}
