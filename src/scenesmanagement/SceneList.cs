/*
 * A ScriptableObject holds an ordered list of scenes, and the static Load starts loading each
 * enabled one through a short-lived SceneListLoader. The loader subscribes to
 * SceneManager.sceneLoaded and marks each arriving scene as loaded, making a scene flagged
 * isMainScene the active one. Once every enabled scene has arrived, it unsubscribes and invokes
 * the completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace quarefen.scenesmanagement {
	public class SceneAttribute : PropertyAttribute {
	}

	[Serializable]
    public class SceneItem {
        public string scene;
        public bool enabled;
        public bool isMainScene;
    }

    [Serializable]
    [CreateAssetMenu(menuName = "scene management/scene list")]
	public class SceneList : ScriptableObject {

		[HideInInspector]
		[SerializeField]
        public List<SceneItem> scenesToLoad = new List<SceneItem>();
        [Header("Loading")]
        public bool loadAdditive = false;

		public bool HasScenesToLoad {
			get {
				if (this.scenesToLoad.Count == 0) {
					return false;
				}

				foreach (var sce in this.scenesToLoad) {
					if (sce.enabled) {
						return true;
					}
				}

				return false;
			}
		}

		public static void Load(SceneList sceneList, bool loadAsync) {
			Load(sceneList, loadAsync, null);
		}

		public static void Load(SceneList sceneList, bool loadAsync, Action onSceneListLoaded) {
			if (sceneList == null) {
				Kilogger.Warn("trying to load a null scene list, aborted");
				return;
			}

			// An empty list, or one with no enabled entries, is rejected here, and
			// onSceneListLoaded is then never called.
			if (!sceneList.HasScenesToLoad) {
				Kilogger.Warn("trying to load an empty scene list, aborted");
				return;
			}

			var sceneListLoader = new SceneListLoader(sceneList, onSceneListLoaded);
			sceneListLoader.Load(loadAsync);
		}


		private class SceneListLoader {
			private SceneList sceneList;
			private Dictionary<SceneItem, bool> scenesToLoad;
			private Action loadedCallback;

			private bool AreAllSceneLoaded {
				get {
					foreach (var sce in this.scenesToLoad) {
						if (!sce.Value) {
							return false;
						}
					}

					return true;
				}
			}

			public SceneListLoader(SceneList sceneList, Action loadedCallback) {
				SceneManager.sceneLoaded += OnSceneLoaded;
				this.sceneList = sceneList;
				this.scenesToLoad = new Dictionary<SceneItem, bool>();

				foreach (var sceneItem in sceneList.scenesToLoad) {
					if (sceneItem.enabled) {
						this.scenesToLoad.Add(sceneItem, false);
					}
				}

				this.loadedCallback = loadedCallback;
			}

			public void Load(bool loadAsync) {
				var firstLoad = true;

				foreach (var sceneItem in this.scenesToLoad) {
					var sce = sceneItem.Key;

					// Only the first scene can load in Single mode, which replaces open scenes,
					// and only when loadAdditive is false. Every later scene loads Additive so
					// that it does not unload the earlier ones.
					var shouldAdditiveLoad = firstLoad && this.sceneList.loadAdditive || !firstLoad;
					firstLoad = false;

					var loadMode = shouldAdditiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single;

					if (loadAsync) {
						SceneManager.LoadSceneAsync(sce.scene, loadMode);
					} else {
						SceneManager.LoadScene(sce.scene, loadMode);
					}
				}
			}

			private void OnSceneLoaded(Scene s, LoadSceneMode loadMode) {
				// Scenes are matched to list entries by name, and loaded scenes with no matching
				// entry are ignored.
				var sceneItem = this.sceneList.scenesToLoad.Find((si) => si.scene == s.name);
				if (sceneItem == null) {
					return;
				}

				if (sceneItem.isMainScene) {
					SceneManager.SetActiveScene(s);
				}

				this.scenesToLoad[sceneItem] = true;

				// Until this unsubscribe, the sceneLoaded event holds a reference to the loader
				// and keeps it alive.
				if (this.AreAllSceneLoaded) {
					SceneManager.sceneLoaded -= OnSceneLoaded;
					if (this.loadedCallback != null) {
						this.loadedCallback();
					}
				}
			}
		}
	}
}
