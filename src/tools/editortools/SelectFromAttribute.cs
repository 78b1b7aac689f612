namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized field for a custom drawer and names an array property.
    /// </summary>
    public class SelectFromAttribute : PropertyAttribute
    {
        public string arrayPropertyName;

        public SelectFromAttribute(string arrayPropertyName)
        {
            this.arrayPropertyName = arrayPropertyName;
        }
    }
}
