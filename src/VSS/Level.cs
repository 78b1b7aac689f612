/*
 * Loads a level's main scene and hands back the Level component found in it. LevelTemplate names
 * the main scene. LevelLoader subscribes to sceneLoaded and starts the load. When the matching
 * scene arrives, it searches that scene's root objects for the first Level and calls the caller's
 * callback with it, or with null. Level<LD> keeps serialized data and routes the untyped Prepare
 * to the typed one. TestShow shows the order: Prepare with the data, then StartLevel once ready.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using quarefen.scenesmanagement;

namespace quarefen.VSS {

	[Serializable]
	public class LevelTemplate{
		public string name = "Level Template";

		[quarefen.scenesmanagement.Scene]
		public SceneStruct mainScene;

		public List<SceneStruct> scenes;
	}

	public abstract class Level : MonoBehaviour
{
		public abstract void Prepare(Action callback);

		public abstract void StartLevel(Action callback);
}
	

	public abstract class Level<LD> : Level
	{

		[SerializeField]
		private LD levelData;

        #region VSS
        public abstract void Prepare(LD data, Action levelReady);

		/// <summary>
		/// Runs the level with its serialized data, calling StartLevel only once Prepare reports
		/// ready.
		/// </summary>
		protected void TestShow()
		{
			Prepare(levelData, () => {
                StartLevel(()=> { });
				});
		}
		#endregion

		protected virtual void OnAwake() { }

		public override void Prepare(Action callback)
		{
			Prepare(levelData, callback);
		}
	}

	public class LevelLoader
	{
		/// <summary>
		/// These fields hold the pending request, so each loader instance tracks one load at a
		/// time.
		/// </summary>
		private Action<Level> callback;
		private LevelTemplate levelTemplate;

		public void Load(LevelTemplate levelTemplate, Action<Level> onLevelLoaded)
		{
			// Subscribed before LoadScene so the load's sceneLoaded event cannot be missed; a
			// LoadScene that throws undoes this and reports null.
			SceneManager.sceneLoaded += OnSceneLoaded;
            this.levelTemplate = levelTemplate;
            callback = onLevelLoaded;
            try
                {
                SceneManager.LoadScene(this.levelTemplate.mainScene.sceneName);
            }catch(Exception e)
			{
				SceneManager.sceneLoaded -= OnSceneLoaded;
				Kilogger.Error(e);
				Kilogger.Warn("LEVEL LOADER :: ERROR WHEN LOADING VT " + levelTemplate.name + " WAS CATCHED");
				onLevelLoaded?.Invoke(null);
			}
        }

        public void Load<L>(LevelTemplate levelTemplate, Action<L> onLevelLoaded) where L : Level
        {
            // The as cast turns a Level of another type into null rather than throwing.
            Load(levelTemplate, (Level level) => { onLevelLoaded?.Invoke(level as L); });
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
		{
			// Other scenes that finish loading in between are ignored, and the handler stays
			// subscribed.
			if (scene.name != levelTemplate.mainScene.sceneName) return;

            SceneManager.sceneLoaded -= OnSceneLoaded;
            Level level = null;
            foreach (GameObject rootGO in scene.GetRootGameObjects())
            {
                level = rootGO.GetComponentInChildren<Level>();
                if (level) break;
            }

			if(!level)
				Kilogger.Warn("LEVEL LOADER :: THERE IS NO ABSTRACT LEVEL IN LOADED SCENE");

			
            callback?.Invoke(level);
        }
	}
}
