// Stand-in for the LANRIDOR cloud spreadsheet service: reads a sheet's rows from <configDir>/<documentId>/<sheetName>.json, a file {"rows":[...]}.
using System;
using System.IO;
using UnityEngine;

namespace LANRIDOR.ProjectWT
{
    public static class LANRIDORCloud
    {
        [Serializable]
        private class Sheet<T>
        {
            public T[] rows;
        }

        /// <summary>
        /// configDir is the env var GAME_CONFIG_DIR, or else the config folder next to the program.
        /// A missing sheet gives no rows.
        /// </summary>
        public static T[] ReadSheet<T>(string documentId, string sheetName)
        {
            string configDir = Environment.GetEnvironmentVariable("GAME_CONFIG_DIR");
            if (string.IsNullOrEmpty(configDir))
                configDir = Path.Combine(AppContext.BaseDirectory, "config");

            string path = Path.Combine(configDir, documentId, sheetName + ".json");
            if (!File.Exists(path))
            {
                Debug.LogWarning("LANRIDORCloud: no sheet " + path);
                return new T[0];
            }

            Sheet<T> sheet = JsonUtility.FromJson<Sheet<T>>(File.ReadAllText(path));
            return sheet.rows ?? new T[0];
        }
    }
}
