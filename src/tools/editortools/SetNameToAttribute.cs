namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized field for a custom drawer and names another property.
    /// </summary>
    public class SetNameToAttribute : PropertyAttribute
    {
        public readonly string property;

        public SetNameToAttribute(string property)
        {
            this.property = property;
        }
    }
}
