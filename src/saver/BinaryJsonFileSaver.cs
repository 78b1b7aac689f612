/*
 * Saves T as JSON text from Unity's JsonUtility, wrapped in a serializable JsonContainer that
 * BinaryFormatter writes to disk. Loading reverses both layers: it deserializes the container,
 * then parses its string back into T. Exceptions inside the try are logged, and the callback fires
 * once from finally with the success flag.
 */
namespace quarefen.saver {
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using UnityEngine;

    public class BinaryJsonFileSaver<T> : FileSaver<T> where T : new() {

        /// <summary>
        /// Carries the JSON text. It needs [Serializable] so that BinaryFormatter can write it.
        /// </summary>
        [Serializable]
        public class JsonContainer {
            public string jsonString;
        }

		protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback) {
            Kilogger.Debug("BINARY LOADER :: LOADING FROM FILE : " + filepath);

            var loadedResult = new JsonContainer();
            var result = new T();
            bool success = false;

			try {
                using (var file = File.OpenRead(filepath)) {
                    var bf = new BinaryFormatter();
                    loadedResult = (JsonContainer)bf.Deserialize(file);
                    result = JsonUtility.FromJson<T>(loadedResult.jsonString);
				}

				if (result == null) {
					throw new Exception("BINARY LOADER :: FILESAVE WAS EMPTY");
				}

				success = true;

			} catch (Exception ex) {
				Kilogger.Warn(ex);
				Kilogger.Warn("BINARY LOADER :: FAILED TO LOAD FILE");
			} finally {
				callback(success, result);
			}
		}

		protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback) {
            Kilogger.Debug("BINARY SAVER :: SAVING TO FILE : " + filepath);

            // ToJson runs before the try, so an exception it throws goes to the caller instead of
            // reaching the callback.
            var container = new JsonContainer() { jsonString = JsonUtility.ToJson(data) };
            bool success = false;

			try {
                using (var file = File.Create(filepath)) {
                    var bf = new BinaryFormatter();
                    bf.Serialize(file, container);
                }
                success = true;
			}
			catch (Exception e) {
                Kilogger.Warn(e);
				Kilogger.Warn("BINARY SAVER :: FAILED TO SAVE FILE");
			}
			finally {
                callback(success);
			}
		}
	}
}
