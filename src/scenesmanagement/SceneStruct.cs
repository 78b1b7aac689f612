using System;

namespace quarefen.scenesmanagement {
	/// <summary>
	/// A scene reference by name, as the [Scene] attribute draws it in the inspector.
	/// </summary>
	[Serializable]
	public struct SceneStruct {
		public string sceneName;
	}
}
