namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized field for a custom drawer and names a source property.
    /// </summary>
    public class FromPropertyNameAttribute : PropertyAttribute
    {
        public readonly string property;

        public FromPropertyNameAttribute(string property)
        {
            this.property = property;
        }
    }
}
