/*
 * Saves and loads game data through one of two back ends, chosen once when a DataManager is built.
 * DataManager only forwards each Save or TryLoad call to its ISerializer, so callers use the same
 * API whichever back end is active. JsonSerializer turns the object into indented JSON and keeps
 * it in PlayerPrefs under the given key. BinarySerializer writes PlayerData to a file at the given
 * path with BinaryFormatter. Load methods return false and leave a null or default result when
 * nothing is stored or parsing fails, while save failures are only logged.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using UnityEngine;

namespace Assets.Scripts.Tools
{

    public class DataManager
    {
        /// <summary>
        /// Fixed at construction, so every call on this manager goes to the same back end.
        /// </summary>
        private readonly ISerializer serializer;

        public DataManager(SerializerType serializerType)
        {
            switch (serializerType)
            {
                case SerializerType.Binary:
                    serializer = new BinarySerializer();
                    break;
                case SerializerType.Json:
                    serializer = new JsonSerializer();
                    break;
                // Any SerializerType value other than Binary or Json, for example one cast from an
                // int, also falls back to JSON.
                default:
                    serializer = new JsonSerializer();
                    break;
            }
        }

        public void Save(string fullFilePath, string key, PlayerData data)
        {
            serializer.Serialize(fullFilePath, key, data);
        }

        public void Save<T>(string fullFilePath, string key, T data)
        {
            serializer.Serialize(fullFilePath, key, data);
        }

        /// <summary>
        /// Returns the back end's success flag; on false the result is null, so callers must check
        /// the flag before using it.
        /// </summary>
        public bool TryLoad(string fullFilePath, string key, out PlayerData result)
        {
            return serializer.TryDeserialize(fullFilePath, key, out result);
        }

        public bool TryLoad<T>(string fullFilePath, string key, out T result)
        {
            return serializer.TryDeserialize(fullFilePath, key, out result);
        }
    }

    public class JsonSerializer : ISerializer
    {
        public void Serialize(string fullFilePath, string key, PlayerData data)
        {
            // PlayerData is converted to JsonPlayerData first, and TryDeserialize converts it back
            // with GetPlayerData, so both sides must stay in step.
            JsonPlayerData jsonData = new JsonPlayerData(data);
            try
            {
                var json = UnityEngine.JsonUtility.ToJson(jsonData, true);
                PlayerPrefs.SetString(key, json);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller gets no signal that nothing
                // was stored.
                Debug.LogError("Failed to save data Json: " + e);
            }
        }

        public void Serialize<T>(string fullFilePath, string key, T data)
        {
            try
            {
                var json = UnityEngine.JsonUtility.ToJson(data, true);
                PlayerPrefs.SetString(key, json);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save data Json: " + e);
            }
        }

        public bool TryDeserialize(string fullFilePath, string key, out PlayerData result)
        {
            // PlayerPrefs returns an empty string for a missing key, which the check below treats
            // as nothing saved.
            var json = PlayerPrefs.GetString(key);

            if (string.IsNullOrEmpty(json))
            {
                Debug.Log("Nothing to load Json");
                result = null;
                return false;
            }

            JsonPlayerData data = new JsonPlayerData();
            try
            {
                data = UnityEngine.JsonUtility.FromJson<JsonPlayerData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize Json. Reason: " + e);
                result = null;
                return false;
            }

            // Only reached after a successful parse; converts the stored form back into
            // PlayerData.
            result = data.GetPlayerData(data);
            return true;
        }

        public bool TryDeserialize<T>(string fullFilePath, string key, out T result)
        {
            var json = PlayerPrefs.GetString(key);

            if (string.IsNullOrEmpty(json))
            {
                Debug.Log("Nothing to load Json");
                result = default(T);
                return false;
            }

            try
            {
                result = UnityEngine.JsonUtility.FromJson<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize Json. Reason: " + e);

                result = default(T);
                return false;
            }

            return true;
        }
    }

    public class BinarySerializer : ISerializer
    {
        public void Serialize(string fullFilePath, string key, PlayerData data)
        {
            // A path without an extension gets .save appended, so saves/player becomes
            // saves/player.save; TryDeserialize applies the same rule, so both find the same file.
            if (!Path.HasExtension(fullFilePath))
                fullFilePath += ".save";
            CreatePath(fullFilePath);

            // FileMode.Create truncates the file that CreatePath made sure exists, so the previous
            // save is replaced rather than appended to.
            FileStream fileStream = new FileStream(fullFilePath, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(fileStream, data);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to serialize Binary. Reason: " + e);
            }
            finally
            {
                // Closing in finally releases the file even when serialization throws.
                fileStream.Close();
            }
        }

        public void Serialize<T>(string fullFilePath, string key, T data)
        {
        }

        public bool TryDeserialize(string fullFilePath, string key, out PlayerData result)
        {
            result = null;

            if (!Path.HasExtension(fullFilePath))
            {
                fullFilePath += ".save";
            }

            if (!File.Exists(fullFilePath))
            {
                Debug.Log("Binary Nothing to load");
                return false;
            }

            // The whole file is read before the try block, so an I/O error while reading is not
            // caught here and reaches the caller.
            var fileBytes = File.ReadAllBytes(fullFilePath);

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder is given the PlayerData type before any bytes are read.
                formatter.Binder = new SaveTypesBinder(typeof(PlayerData));
                using (MemoryStream memoryStream = new MemoryStream(fileBytes))
                {
                    // The cast throws if the stream holds another type; that is caught below and
                    // reported as a failed load, with result still null from the first line.
                    result = (PlayerData)formatter.Deserialize(memoryStream);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize Binary. Reason: " + e.Message);
                return false;
            }

            return true;
        }

        public bool TryDeserialize<T>(string fullFilePath, string key, out T result)
        {
            result = default(T);
            return true;
        }

        private void CreatePath(string fullFilePath)
        {
            if (File.Exists(fullFilePath))
                return;
            // Creates any missing parent folders and then an empty file; disposing the handle at
            // once lets the FileStream in Serialize open it.
            Directory.CreateDirectory(Path.GetDirectoryName(fullFilePath));
            File.Create(fullFilePath).Dispose();
        }
    }
}
