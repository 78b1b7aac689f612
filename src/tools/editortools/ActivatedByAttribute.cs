/*
 * Marks a serialized field for a custom drawer and names another property.
 */
namespace quarefen.tools.editortools
{
    using UnityEngine;

    public class ActivatedByAttribute : PropertyAttribute
    {
        public readonly string property;

        public ActivatedByAttribute(string property)
        {
            this.property = property;
        }
    }
}
