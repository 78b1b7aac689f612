namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marker attribute carrying a name and a key code for a custom drawer.
    /// </summary>
    public class GetKeyAttribute : PropertyAttribute
    {
        public string name;
        public KeyCode key;

        public GetKeyAttribute(string name)
        {
            this.name = name;
        }
    }
}
