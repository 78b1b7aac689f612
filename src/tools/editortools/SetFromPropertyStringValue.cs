namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized field for a custom drawer and names another property.
    /// </summary>
    public class SetFromPropertyStringValue : PropertyAttribute
    {
        public readonly string property;

        public SetFromPropertyStringValue(string property)
        {
            this.property = property;
        }
    }
}
