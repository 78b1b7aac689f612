using System;
using quarefen.scenesmanagement;
using UnityEngine.SceneManagement;

namespace quarefen.VSS {
	/// <summary>
	/// Loads the scene that holds a view and hands the view back. A view marked disableOnLoad is
	/// deactivated as soon as it is found. The callback gets null when the scene holds no view.
	/// </summary>
	public static class ViewLoader {
		public static void Load<V>(SceneStruct scene, Action<V> onViewLoaded, LoadSceneMode loadMode = LoadSceneMode.Additive) where V : View {
			SceneLoader.Load<V>(scene, (V view) => {
				if (view && view.disableOnLoad)
					view.gameObject.SetActive(false);
				onViewLoaded?.Invoke(view);
			}, loadMode);
		}

		/// <summary>
		/// Same as Load, then Prepare runs before the callback; an AsyncView calls back once its
		/// Prepare has finished.
		/// </summary>
		public static void LoadAndPrepare<V>(SceneStruct scene, Action<V> onViewReady, LoadSceneMode loadMode = LoadSceneMode.Additive) where V : View {
			Load<V>(scene, (V view) => {
				if (!view) {
					onViewReady?.Invoke(view);
					return;
				}
				AsyncView asyncView = view as AsyncView;
				if (asyncView) {
					asyncView.Prepare(() => { onViewReady?.Invoke(view); });
				} else {
					view.Prepare();
					onViewReady?.Invoke(view);
				}
			}, loadMode);
		}
	}
}
