/*
 * Saves the player's progress model as JSON in PlayerPrefs under a single key and reads it back.
 */
using Newtonsoft.Json;
using App.Models;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
    public class ClientDataController
    {
        const string APP_KEY = "NIVALVR_R2_KEY";
        
        /// <summary>
        /// Returns null both when nothing was saved and when the stored JSON cannot be
        /// deserialized, so callers must treat null as no saved progress.
        /// </summary>
        public static PersistentModel Load()
        {
            if (PlayerPrefs.HasKey(APP_KEY))
            {
                var data = PlayerPrefs.GetString(APP_KEY);

                try
                {
                    Log.Debug("loaded: {0}", data);
                    return JsonConvert.DeserializeObject<PersistentModel>(data, GlobalSettings.SerializerSettings);
                }
                catch
                {
                    Log.Warning("unable to read persistent data");
                }
            }

            return null;
        }

        /// <summary>
        /// A null model is ignored. Otherwise the previous value is overwritten and
        /// PlayerPrefs.Save writes it to disk immediately.
        /// </summary>
        public static void Save(PersistentModel data)
        {
            if (data != null)
            {
                var json = JsonConvert.SerializeObject(data, Formatting.None, GlobalSettings.SerializerSettings);
                Log.Debug("saved: {0}", json);
                PlayerPrefs.SetString(APP_KEY, json);
                PlayerPrefs.Save();
            }
        }
    }
}
