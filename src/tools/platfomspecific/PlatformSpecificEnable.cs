/*
 * On Awake, activates or deactivates its GameObject from the first isEnabled entry matching
 * Application.platform, falling back to defaultIsEnabled when no entry matches.
 */
namespace quarefen.tools.platfomspecific {
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class PlatformSpecificBool {
		public RuntimePlatform platform;
		public bool isOn;
	}

	public class PlatformSpecificEnable : MonoBehaviour {
		[SerializeField]
		private bool defaultIsEnabled;
        [SerializeField]
        private List<PlatformSpecificBool> isEnabled;

		public void Awake() {
            // Find returns the first match, so a platform listed twice uses its earliest entry.
            var enabledPlatform = this.isEnabled.Find(pc => pc.platform == Application.platform);

			if (enabledPlatform != null) {
                this.gameObject.SetActive(enabledPlatform.isOn);
            }
            else {
                this.gameObject.SetActive(defaultIsEnabled);
            }
		}
	}
}
