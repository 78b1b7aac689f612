/*
 * Saver<T> defines the save, load and delete API, and FileSaver<T> implements it on disk, leaving
 * only the format (DoSave and DoLoad) to subclasses. Each save slot is a pair of files in
 * Application.persistentDataPath: a current .ff file and a .ffo backup. Saving first rotates the
 * current file into the backup and then writes a new current file. Loading tries the current file
 * and falls back to the backup when that fails, so one bad write still leaves the previous save
 * readable.
 */
namespace quarefen.saver {
    using System;
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// Each operation has three overloads, for a default slot named after T, a numbered slot, or a
    /// name chosen by the caller.
    /// </summary>
    public abstract class Saver<T> where T : new() {
		
        public abstract void Save(MonoBehaviour sceneObject, T data, Action<bool> callback);
        public abstract void Save(MonoBehaviour sceneObject, int saveId, T data, Action<bool> callback);
		public abstract void Save(MonoBehaviour sceneObject, string saveName, T data, Action<bool> callback);

        public abstract void Load(MonoBehaviour sceneObject, Action<bool, T> callback);
		public abstract void Load(MonoBehaviour sceneObject, int saveId, Action<bool, T> callback);
		public abstract void Load(MonoBehaviour sceneObject, string saveName, Action<bool, T> callback);

		public abstract void Delete(MonoBehaviour sceneObject, Action callback);
		public abstract void Delete(MonoBehaviour sceneObject, int saveId, Action callback);
		public abstract void Delete(MonoBehaviour sceneObject, string saveName, Action callback);
	}

	public abstract class FileSaver<T> : Saver<T> where T : new() {

		/// <summary>
		/// The default slot is keyed on T's full type name, so each data type gets its own file
		/// pair. For example, T = Game.Progress gives Game.Progress.ff and Game.Progress.ffo.
		/// </summary>
		private string FilePath => Path.Combine(Application.persistentDataPath, typeof(T).FullName + ".ff");
		private string OldFilePath => Path.Combine(Application.persistentDataPath, typeof(T).FullName + ".ffo");

        /// <summary>
        /// The id is appended straight after the type name: id 3 for Game.Progress gives
        /// Game.Progress3.ff.
        /// </summary>
        private string FilePathWithId(int id) => Path.Combine(Application.persistentDataPath, typeof(T).FullName + id + ".ff");
        private string OldFilePathWithId(int id) => Path.Combine(Application.persistentDataPath, typeof(T).FullName + id + ".ffo");

		public override void Save(MonoBehaviour sceneObject, string saveName, T data, Action<bool> callback) {
			// saveName is used as the file name as given, without the type name.
			var filePath = Path.Combine(Application.persistentDataPath, saveName + ".ff");
			var oldFilePath = Path.Combine(Application.persistentDataPath, saveName + ".ffo");

            this.Save(sceneObject, data, filePath, oldFilePath, callback);
		}

        public override void Save(MonoBehaviour sceneObject, int saveId, T data, Action<bool> callback) {
            var filePath = FilePathWithId(saveId);
            var oldFilePath = OldFilePathWithId(saveId);

            this.Save(sceneObject, data, filePath, oldFilePath, callback);
        }


		public override void Save(MonoBehaviour sceneObject, T data, Action<bool> callback) {
            if (File.Exists(this.FilePath)) {
                if (File.Exists(this.OldFilePath)) {
                    File.Delete(this.OldFilePath);
                }
                File.Move(this.FilePath, this.OldFilePath);
            }

			this.DoSave(sceneObject, data, this.FilePath, callback);
		}

        /// <summary>
        /// Order matters here. The existing backup is deleted first because File.Move fails when
        /// the destination exists; then the current file becomes the backup. If DoSave then fails,
        /// no .ff file is left, and Load falls through to the backup.
        /// </summary>
        private void Save(MonoBehaviour sceneObject, T data, string filePath, string oldFilePath, Action<bool> callback) {
            if (File.Exists(filePath)) {
                if (File.Exists(oldFilePath)) {
                    File.Delete(oldFilePath);
                }
                File.Move(filePath, oldFilePath);
            }

            this.DoSave(sceneObject, data, filePath, callback);
        }

        protected abstract void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback);

        public override void Load(MonoBehaviour sceneObject, string saveName, Action<bool, T> callback) {
            var filePath = Path.Combine(Application.persistentDataPath, saveName + ".ff");
            var oldFilePath = Path.Combine(Application.persistentDataPath, saveName + ".ffo");

            this.Load(sceneObject, filePath, oldFilePath, callback);
        }

        public override void Load(MonoBehaviour sceneObject, int saveId, Action<bool, T> callback) {
			var filePath = FilePathWithId(saveId);
            var oldFilePath = OldFilePathWithId(saveId);

			this.Load(sceneObject, filePath, oldFilePath, callback);
		}


		public override void Load(MonoBehaviour sceneObject, Action<bool, T> callback) {
            this.Load(sceneObject, this.FilePath, this.OldFilePath, callback);
		}

        private void Load(MonoBehaviour sceneObject, string filePath, string oldFilePath, Action<bool, T> callback) {
            Kilogger.Info("FILE SAVER :: LOADING FROM FILE " + filePath);

            // The fallback happens only once. The backup load passes the caller's callback
            // straight through, so its result, success or failure, is the final answer.
            this.DoLoad(sceneObject, filePath, (success, save) => {
                if (success) {
                    callback?.Invoke(success, save);
                }
                else {
                    Kilogger.Info("FILE SAVER :: NOT ABLE TO LOAD, TRYING BKP EXTENSION " + oldFilePath);
                    this.DoLoad(sceneObject, oldFilePath, callback);
                }
            });
        }

        protected abstract void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback);

        public override void Delete(MonoBehaviour sceneObject, Action callback) {
            Kilogger.Info("FILE SAVER :: DELETING SAVES");

            // Deletes the backup, then the current file, and invokes the callback even when
            // neither existed.
            if (File.Exists(this.OldFilePath)) {
                File.Delete(this.OldFilePath);
            }

            if (File.Exists(this.FilePath)) {
                File.Delete(this.FilePath);
            }

            callback?.Invoke();
		}
        public override void Delete(MonoBehaviour sceneObject, int saveId, Action callback) {
            Kilogger.Info("FILE SAVER :: DELETING SAVES");

            var filePath = FilePathWithId(saveId);
            var oldFilePath = OldFilePathWithId(saveId);

			if (File.Exists(oldFilePath)) {
                File.Delete(oldFilePath);
			}

            if (File.Exists(filePath)) {
                File.Delete(filePath);
            }

            callback?.Invoke();
        }
		public override void Delete(MonoBehaviour sceneObject, string saveName, Action callback) {
			var filePath = Path.Combine(Application.persistentDataPath, saveName + ".ff");
            var oldFilePath = Path.Combine(Application.persistentDataPath, saveName + ".ffo");

			if (File.Exists(oldFilePath)) {
				File.Delete(oldFilePath);
			}

			if (File.Exists(filePath)) {
				File.Delete(filePath);
			}

			callback?.Invoke();
		}
	}
}
