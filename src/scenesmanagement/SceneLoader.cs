/*
 * Loads a Unity scene by name and passes the result to the caller's callback once the scene
 * manager reports that scene as loaded. Each public Load creates a fresh Loader or Loader<T>,
 * which stores the callback and scene name, subscribes to sceneLoaded and then calls LoadScene.
 * The handler ignores other scenes and unsubscribes on the first match. The generic loader also
 * finds the first T in the new scene and can merge that scene into another one. If LoadScene
 * throws, the error is logged and the callback is called with empty values.
 */
using System ;
using UnityEngine ;
using UnityEngine.SceneManagement ;

namespace quarefen.scenesmanagement {
	public class SceneLoader {
		/// <summary>
		/// Additive is the default mode, so the new scene opens beside the scenes already loaded
		/// unless the caller passes Single.
		/// </summary>
		public static void Load (SceneStruct scene , Action onSceneLoaded , LoadSceneMode loadMode = LoadSceneMode.Additive) {
			Loader loader = new Loader ();
			loader.Load (scene.sceneName , onSceneLoaded , loadMode);
		}

		public static void Load (SceneStruct scene , Action<Scene> onSceneLoaded , LoadSceneMode loadMode = LoadSceneMode.Additive) {
			Loader loader = new Loader ();
			loader.Load (scene.sceneName , onSceneLoaded , loadMode);
		}

		public static void Load<T> (SceneStruct scene , Action<T> onSceneLoaded , LoadSceneMode loadMode = LoadSceneMode.Additive) where T : Component {
			Loader<T> loader = new Loader<T> ();
			loader.Load (scene.sceneName , onSceneLoaded , loadMode);
		}

		/// <summary>
		/// This overload takes no mode because the inner Load always loads additively, and the
		/// later merge into destinationScene needs both scenes open.
		/// </summary>
		public static void Load<T> ( SceneStruct scene , SceneStruct destinationScene , Action<T> onSceneLoaded ) where T : Component {
			Loader<T> loader = new Loader<T> ();
			loader.Load ( scene.sceneName , destinationScene.sceneName , onSceneLoaded );
		}

		public static void Load<T> (SceneStruct scene , Action<T , Scene> onSceneLoaded , LoadSceneMode loadMode = LoadSceneMode.Additive) where T : Component {
			Loader<T> loader = new Loader<T> ();
			loader.Load (scene.sceneName , onSceneLoaded , loadMode);
		}

		class Loader {
			Action callback;
			string sceneName;
			Action<Scene> sceneCallback;
			public void Load (string sceneName , Action callback , LoadSceneMode loadMode = LoadSceneMode.Additive) {
				this.callback = callback;
				this.sceneName=sceneName;
				// The handler is attached before LoadScene starts, so the loaded event for this
				// scene is caught.
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene (sceneName , loadMode);
				} catch (Exception e) {
					Kilogger.Error (e);
					Kilogger.Info ("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					if (callback != null)
						callback ();
				}
			}

			public void Load (string sceneName , Action<Scene> callback , LoadSceneMode loadMode = LoadSceneMode.Additive) {
				this.sceneCallback = callback;
				this.sceneName=sceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene (sceneName , loadMode);
				} catch (Exception e) {
					Kilogger.Error (e);
					Kilogger.Info ("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					if (callback != null)
						callback (new Scene ());
				}
			}

			void OnSceneLoaded (Scene scene , LoadSceneMode loadMode) {
				// Matching on the name lets unrelated loads pass through: if "Menu" is being
				// loaded and "HUD" also loads, the HUD event returns here and the handler stays
				// attached until Menu arrives.
				if (scene.name != this.sceneName)
					return;
				// Unsubscribing on the match stops the handler from firing for later loads of a
				// scene with the same name.
				SceneManager.sceneLoaded -= OnSceneLoaded;
				if (this.sceneCallback != null) {
					this.sceneCallback (scene);
				}
				if (callback != null)
					callback ();
			}
		}

		class Loader<T> where T : Component {
			Action<T , Scene> callback;
			string sceneName;
			string destinationSceneName;

			public Loader () {

			}
			public void Load (string sceneName , Action<T , Scene> loadCallback , LoadSceneMode loadMode = LoadSceneMode.Additive) {
				callback = loadCallback;
				this.sceneName=sceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene (sceneName , loadMode);
				} catch (Exception e) {
					Kilogger.Error (e);
					Kilogger.Info ("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					if (callback != null)
						loadCallback (null , new Scene ());
				}
			}

			public void Load (string sceneName , Action<T> loadCallback , LoadSceneMode loadMode = LoadSceneMode.Additive) {
				// Wrapping the one-argument callback lets OnSceneLoaded call a single Action<T,
				// Scene> field for every overload, and the lambda carries the null check.
				callback = (c , s) => {
					if (loadCallback != null)
						loadCallback (c);
				};
				this.sceneName=sceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene (sceneName , loadMode);
				} catch (Exception e) {
					Kilogger.Error (e);
					Kilogger.Info ("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					if (loadCallback != null)
						loadCallback (null);
				}
			}

			public void Load (string sceneName , string destinationSceneName , Action<T> loadCallback) {
				callback = (c , s) => {
					if (loadCallback != null)
						loadCallback (c);
				};
				this.sceneName=sceneName;
				this.destinationSceneName = destinationSceneName;
				SceneManager.sceneLoaded += OnSceneLoaded;
				try {
					SceneManager.LoadScene (sceneName , LoadSceneMode.Additive);
				} catch (Exception e) {
					Kilogger.Error (e);
					Kilogger.Info ("SCENE LOADER :: ERROR WHEN LOADING SCENE " + this.sceneName + " WAS CATCHED");
					if (loadCallback != null)
						loadCallback (null);
				}
			}

			void OnSceneLoaded (Scene scene , LoadSceneMode loadMode) {
				if (scene.name != this.sceneName)
					return;
				SceneManager.sceneLoaded -= OnSceneLoaded;
				T component = null;
				foreach (var root_game_object in scene.GetRootGameObjects()) {
					// Roots are searched in order, and passing true includes inactive objects, so
					// the match kept is the first one found under the first root that has one.
					component = root_game_object.GetComponentInChildren<T> (true);
					if (component)
						break;
				}
				// Unity's bool conversion is false for both null and destroyed objects, and when
				// nothing matches the callback still runs with a null component.
				if (!component)
					Kilogger.Warn ("SCENE LOADER :: THERE IS NO COMPONENT OF TYPE "+typeof(T) + " IN LOADED SCENE");
				if (!String.IsNullOrEmpty (destinationSceneName)) {
					Scene main_scene = SceneManager.GetSceneByName (destinationSceneName);
					// MergeScenes moves the loaded scene's objects into the destination and
					// removes the source scene.
					SceneManager.MergeScenes (scene , main_scene);
				}
				if (callback != null) {
					callback (component , scene);
				}

			}
		}
	}
}
