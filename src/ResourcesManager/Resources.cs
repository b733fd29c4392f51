/*
 * Loads the game's resources, preferring not-baked files to the baked ones. Not-baked files sit
 * under the Assets folder (Application.dataPath) by their path with an extension, as the config at
 * configs/config.json and the static data that Program.DownloadStaticData caches at
 * <StaticDataPath>.json; Load hands such a file over as a TextAsset, and otherwise loads the baked
 * resource of that path.
 */
using System.IO;
using UnityEngine;

namespace ResourcesManager
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = GetNotBakedPath(path, "json");
            if (File.Exists(file))
            {
                var asset = new TextAsset(File.ReadAllText(file));
                asset.name = Path.GetFileName(path);
                return asset;
            }
            return UnityEngine.Resources.Load(path);
        }

        /// <summary>Reads the not-baked file at pathWithExt; false and an empty text when there is none.</summary>
        public static bool LoadNotBakedText(string pathWithExt, out string text)
        {
            string file = Path.Combine(Application.dataPath, pathWithExt);
            if (File.Exists(file))
            {
                text = File.ReadAllText(file);
                return true;
            }
            text = string.Empty;
            return false;
        }

        public static string GetNotBakedPath(string path, string ext)
        {
            return Path.Combine(Application.dataPath, path + "." + ext);
        }
    }
}
