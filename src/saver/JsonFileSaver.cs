/*
 * Reads and writes T as plain UTF-8 JSON text using Unity's JsonUtility, with no extra layer.
 * Failures inside the try are logged rather than thrown, and the callback runs once from finally
 * with the success flag.
 */
namespace quarefen.saver {
    using System;
    using System.IO;
    using System.Text;
    using UnityEngine;

    public class JsonFileSaver<T> : FileSaver<T> where T : new() {
        
		protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback) {
            Kilogger.Info("JSON LOADER :: LOADING FROM FILE : " + filepath);

			var result = new T();
            bool success = false;

            try {
                var jsonContent = File.ReadAllText(filepath, Encoding.UTF8);
                result = JsonUtility.FromJson<T>(jsonContent);

				// A null parse result is thrown into the catch below, so the callback then
				// receives null with success false.
				if (result == null) {
					throw new NullReferenceException("Read file was empty");
				}

                success = true;
            }
            catch (Exception ex) {
                Kilogger.Warn(ex);
                Kilogger.Warn("LOADER :: AN EXCEPTION OCCURED DURING LOADING, SKIPPING");
            }
            finally {
                callback(success, result);
            }
		}

		protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback) {
            Kilogger.Info("JSON SAVER :: SAVING TO FILE : " + filepath);

			var result = JsonUtility.ToJson(data);
            bool success = false;

			try {
                // WriteAllText replaces any file at filepath. The backup copy is made earlier by
                // FileSaver before DoSave is called.
                File.WriteAllText(filepath, result, Encoding.UTF8);
                success = true;
			}
			catch (Exception ex) {
                Kilogger.Warn(ex);
				Kilogger.Info("SAVER :: AN EXCEPTION OCCURED DURING SAVE, SKIPPING");
			}
			finally {
                callback(success);
			}
		}
	}
}
