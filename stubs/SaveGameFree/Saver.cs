// Replacement for SaveGameFree's Saver: objects saved as JSON files <Application.persistentDataPath>/<name>.json with JsonUtility.
using System;
using System.IO;
using UnityEngine;

namespace SaveGameFree
{
    public static class Saver
    {
        public static event Action<object> OnSaved;
        public static event Action<object> OnLoaded;

        public static void Initialize()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        static string PathOf(string name)
        {
            return Path.Combine(Application.persistentDataPath, name + ".json");
        }

        public static void Save(object obj, string name)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(name), JsonUtility.ToJson(obj));
            if (OnSaved != null) OnSaved(obj);
        }

        /// <summary>
        /// A name that was never saved gives the type's default.
        /// </summary>
        public static T Load<T>(string name)
        {
            if (!IsGameSaved(name)) return default(T);
            T obj = JsonUtility.FromJson<T>(File.ReadAllText(PathOf(name)));
            if (OnLoaded != null) OnLoaded(obj);
            return obj;
        }

        public static bool IsGameSaved(string name)
        {
            return File.Exists(PathOf(name));
        }
    }
}
