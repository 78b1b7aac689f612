namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized field for a custom drawer; carries no data.
    /// </summary>
    public class GUIDAttribute : PropertyAttribute
    {
        public GUIDAttribute()
        {
        }
    }
}
