/*
 * On Awake, sets the sibling Image's color to the first colors entry whose platform equals
 * Application.platform, or to defaultColor when none matches. RequireComponent makes the editor
 * add an Image alongside this component.
 */
namespace quarefen.tools.platfomspecific {
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class PlatformSpecificColor {
		public RuntimePlatform platform;
		public Color color;
	}

	[RequireComponent(typeof(Image))]
    public class PlatformSpecificImageColor : MonoBehaviour {
		[SerializeField]
		private Color defaultColor;
        [SerializeField]
        private List<PlatformSpecificColor> colors;

		public void Awake() {
            var image = this.GetComponent<Image>();

            if (image) {
                // Find stops at the first match, so a platform listed twice takes its earliest
                // color.
                var color = this.colors.Find(pc => pc.platform == Application.platform);

                if (color != null) {
                    image.color = color.color;
                }
                else {
                    image.color = this.defaultColor;
                }
            }
		}
    }
}
