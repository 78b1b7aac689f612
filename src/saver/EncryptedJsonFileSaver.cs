/*
 * Writes T as JSON through a Rijndael CryptoStream and reads it back by decrypting and parsing.
 * Key and IV come from Rfc2898DeriveBytes over the PASSWORD field and a per-install salt file in
 * Application.persistentDataPath. Save and load derive them the same way from that salt, so the
 * salt file must survive between a save and its load.
 */
namespace quarefen.saver {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    public class EncryptedJsonFileSaver<T> : FileSaver<T> where T : new() {

        private static string PASSWORD = "<ENCRYPTION_PASSWORD>";
		private static string KEY_FILENAME = "fluffyfall.crkey";

		private string KeyPath => Path.Combine(Application.persistentDataPath, KEY_FILENAME);

		/// <summary>
		/// Returns the bytes stored at KeyPath. On first use it creates that file from a new Guid
		/// (16 bytes). If the file is replaced, earlier encrypted saves no longer decrypt to their
		/// data.
		/// </summary>
		private byte[] GetEncryptionKey() {
            byte[] result = null;

            if (File.Exists(KeyPath)) {
                result = File.ReadAllBytes(KeyPath);
			}
			else {
                result = Guid.NewGuid().ToByteArray();
                File.WriteAllBytes(KeyPath, result);
			}

			return result;
		}

        /// <summary>
        /// Copies array1 and then array2 into a new array of their combined length. For example,
        /// lengths 3 and 2 give 5 bytes, with array2 starting at index 3.
        /// </summary>
        private byte[] Concat(byte[] array1, byte[] array2) {
			byte[] result = new byte[array1.Length + array2.Length];
			int i = 0;

			for (; i < array1.Length; ++i) {
				result[i] = array1[i];
			}

            for (int j = 0; j < array2.Length; ++j) {
				result[i + j] = array2[j];
            }

			return result;
		}
        
		protected override void DoSave(MonoBehaviour sceneObject, T data, string filepath, Action<bool> callback) {
			Kilogger.Info("ENCRYPTED SAVER :: SAVING TO FILE : " + filepath);

			var jsonResult = JsonUtility.ToJson(data);
            bool success = false;

			try {
                byte[] salt = GetEncryptionKey();

                Rfc2898DeriveBytes rdb = new Rfc2898DeriveBytes(PASSWORD, salt);
                RijndaelManaged RM = new RijndaelManaged();
				// The key is taken first from the derivation stream and the IV follows, so DoLoad
				// must request them in the same order and sizes to get the same values. With
				// RijndaelManaged's default 256-bit key and 128-bit block, that is 32 bytes and
				// then 16.
				RM.Key = rdb.GetBytes(RM.KeySize / 8);
                RM.IV = rdb.GetBytes(RM.BlockSize / 8);

                using (var file = File.Create(filepath)) {
                    // Disposing the writer and the crypto stream flushes the final padded block,
                    // so the file is complete only after these usings end.
                    using (var encryptor = RM.CreateEncryptor(RM.Key, RM.IV))
                    using (var cryptoStream = new CryptoStream(file, encryptor, CryptoStreamMode.Write))
                    using (var streamWriter = new StreamWriter(cryptoStream)) {
                        streamWriter.Write(jsonResult);
                    }
                }
                success = true;
			} catch (Exception ex) {
				Kilogger.Warn(ex);
                Kilogger.Info("ENCRYPTED SAVER :: PREVIOUS EXCEPTION WAS CATCHED");
			} finally {
				callback(success);
			}
		}

		protected override void DoLoad(MonoBehaviour sceneObject, string filepath, Action<bool, T> callback) {
			Kilogger.Info("ENCRYPTED LOADER :: LOADING FROM FILE : " + filepath);

			var loadedResult = new T();
            bool success = false;
			try {
                byte[] salt = GetEncryptionKey();

				Rfc2898DeriveBytes rdb = new Rfc2898DeriveBytes(PASSWORD, salt);
				RijndaelManaged RM = new RijndaelManaged();
				RM.Key = rdb.GetBytes(RM.KeySize / 8);
				RM.IV = rdb.GetBytes(RM.BlockSize / 8);

                using (var file = File.OpenRead(filepath)) {
                    using (var decryptor = RM.CreateDecryptor(RM.Key, RM.IV))
                    using (var cryptoStream = new CryptoStream(file, decryptor, CryptoStreamMode.Read))
                    using (var streamReader = new StreamReader(cryptoStream, Encoding.UTF8)) {
                        // A different salt or a damaged file can throw here during decryption or
                        // parsing; the catch logs it and reports failure.
                        loadedResult = JsonUtility.FromJson<T>(streamReader.ReadToEnd());
                    }
                }

				if (loadedResult == null) {
					throw new Exception("Filesave was empty");
				}

                success = true;
			} catch (Exception ex) {
				Kilogger.Warn(ex);
                Kilogger.Info("ENCRYPTED LOADER :: PREVIOUS EXCEPTION WAS CATCHED");
			} finally {
				callback(success, loadedResult);
			}
		}
	}
}
