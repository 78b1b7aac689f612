namespace quarefen.tools.editortools
{
    using UnityEngine;

    /// <summary>
    /// Marks a serialized float for a custom drawer with a minimum and maximum bound.
    /// </summary>
    public class GravitySliderAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public GravitySliderAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
