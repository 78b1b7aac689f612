/*
 * Stores a whole T with BinaryFormatter: saving serializes the object into a newly created file,
 * and loading deserializes it back. Neither method throws. Each logs any exception and reports the
 * outcome through its callback, which runs once from the finally block.
 */
namespace quarefen.saver {
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using UnityEngine;

    public class BinaryFileSaver<T> : FileSaver<T> where T : new() {

		protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback) {
            Kilogger.Debug("BINARY LOADER :: LOADING FROM FILE : " + filepath);

			// Starts as a fresh T, so the callback gets a default instance if opening or
			// deserializing fails. A null from deserialization is thrown into the catch, and the
			// callback then gets null with success false.
			var loadedResult = new T();
            bool success = false;

			try {
                using (var file = File.OpenRead(filepath)) {
                    var bf = new BinaryFormatter();
                    loadedResult = (T)bf.Deserialize(file);
				}

				if (loadedResult == null) {
					throw new Exception("Filesave was empty");
				}

				success = true;

			} catch (Exception ex) {
				Kilogger.Warn(ex);
				Kilogger.Warn("BINARY LOADER :: FAILED TO LOAD FILE");
			} finally {
				callback(success, loadedResult);
			}
		}

		protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback) {
            Kilogger.Debug("BINARY SAVER :: SAVING TO FILE : " + filepath);

            bool success = false;

			try {
                using (var file = File.Create(filepath)) {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(file, data);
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
