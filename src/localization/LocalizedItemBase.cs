using System;

namespace quarefen.localization
{
    /// <summary>
    /// One localized value: the item to use for a language key.
    /// </summary>
    [Serializable]
    public class LocalizedItemBase<K, V>
    {
        public K language;
        public V item;
    }
}
