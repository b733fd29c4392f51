/*
 * Starts the game and keeps a single persistent MonoBehaviour alive. Start loads the config and
 * prepares the sound cache. It then gets the static game data as JSON, either from Google Sheets
 * (only in the editor when Offline is off) or from a local resource, and hands it to
 * ProceedStaticDataAndLaunch. That method completes the data, registers it for text lookup and
 * calls ReLaunch, which sets the VR mode and starts the Launch coroutine. Launch builds a new
 * model, merges in the saved persistent data, wires the model, view and controller, saves, and
 * finally runs the controller. Static helpers load the config and static data outside play, and
 * saves are written on quit.
 */
using System;

using UnityEngine;
using Localization;
using Unity.Components.Scene;
using Unity.Components.Logs;
using Unity.Components.SoundsManager;
using ResourcesManager;
using GoogleDocs;
using HTTP;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using App.Controllers;
using App.Data;
using App.Models;
using App.Views;
using Utils;

/// <summary>
/// Entry point
/// </summary>
/// <seealso cref="MonoBehaviour" />
public class Program : MonoBehaviour
{
    /// <summary>
    /// Set in Start by the first instance; any later Program destroys its own GameObject.
    /// </summary>
    public static Program Instance;

    /// <summary>
    /// Only matters in the editor: when set, the local static data file is used instead of Google
    /// Sheets.
    /// </summary>
    public bool Offline;
    public OVRSwitcher.OVRMode OVRMode;

    private StaticData _staticData;
    private Config _config;

    /// <summary>
    /// Called on script init
    /// </summary>
    private void Start()
    {
        // A duplicate returns before loading anything, so the first instance's state and
        // coroutines are left untouched.
        if (Instance != null && this != Instance)
        {
            Log.Debug("trying to create another one program instance");
            Destroy(gameObject);
            return;
        }

        Log.Debug("program start #{0}", GetInstanceID());
        Instance = this;

        //object is not destroyed after map loading
        SceneData.MakeObjectPersistent(gameObject);

        //load config
        LoadConfig(out _config);
        // The mode set on the component overrides the one in the config file, and ReLaunch uses it
        // for the first VR switch.
        _config.OVRMode = OVRMode;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Volumes stay at zero while the sound cache is prepared and are set from the config only
        // afterwards.
        Sound.MusicVolume = 0;
        Sound.VoiceVolume = 0;
        Sound.UIVolume = 0;

        SoundProxy.PrepareCache();

        Sound.MusicVolume = _config.MusicVolume;
        Sound.VoiceVolume = _config.VoiceVolume;
        Sound.UIVolume = _config.UIVolume;

        Log.Debug("loading static data...");

        //load static data via google sheets api

        HTTP.HTTPLoader httpLoader = HTTP.HTTPLoader.Create(SceneData.SystemGObject);

        // Builds never reach Google Sheets. They always read StaticDataPath, and a missing
        // resource leaves json empty, which falls back to default data.
        if (Application.isEditor && !Offline)
        {
            GSLoader gsLoader = new GSLoader(httpLoader);
            // Asynchronous: the launch continues only when the loader calls back with the JSON and
            // a success flag.
            gsLoader.LoadAllSheets(_config.StaticDataSheetID, ProceedStaticDataAndLaunch);
        }
        else
        {
            //load static data local
            var sd = ResourcesManager.Resources.Load(_config.StaticDataPath) as TextAsset;

            string json = string.Empty;
            if (sd != null) json = sd.text;

            // ProceedStaticDataAndLaunch ignores the success flag; an empty string alone is what
            // selects default data.
            ProceedStaticDataAndLaunch(json, false);
        }
    }

    /// <summary>
    /// Loading static data from google docs web loader
    /// </summary>
    private void ProceedStaticDataAndLaunch(string json, bool success)
    {
        StaticData staticData;

        // On failure staticData is a new default StaticData, so the game still launches, without
        // sheet content.
        bool ok = LoadStaticData(json, out staticData);

        if (ok)
        {
            Log.Debug("loading static data...ok");
        }
        else
        {
            Log.Debug("loading static data...fail");
        }

        // The config is attached before the scene data is loaded and the format is updated, so
        // both steps see it.
        staticData.Config = _config;

        staticData.LoadDataFromScene();

        staticData.UpdateDataFormat();

        _staticData = staticData;

        // Localization text lookups are answered by this StaticData from now on.
        TextResources.SetResourcesAccessHandler(staticData.TryGetText);

        ReLaunch(null);
    }

    public void ReLaunch(InstanceModel im)
    {
        // The first launch uses the configured mode. Later relaunches repeat the last switched
        // state, so a mode switched at runtime survives a relaunch.
        if (OVRSwitcher.LastSwitchedState == OVRSwitcher.VRSwitchState.NotSwitched)
        {
            OVRSwitcher.Switch(_config.OVRMode);
        }
        else
        {
            OVRSwitcher.Switch(OVRSwitcher.LastSwitchedState);
        }

        StartCoroutine(Launch(im));
    }

    /// <summary>
    /// On static data loaded
    /// </summary>
    private IEnumerator Launch(InstanceModel im)
    {
        Log.Debug("relaunch");
        Log.Debug("init mvc...");

        Scene.DefaultComponentsBase = SceneData.SystemGObject;

        SceneData.MakeObjectPersistent(SceneData.SystemGObject);

        // init mvc and run
        Model model = new Model();
        // Passing an InstanceModel keeps it across a relaunch, so its LaunchNumber keeps counting
        // up. With null, the new Model's own instance model starts the count.
        if (im != null) model.InstanceModel = im;

        model.InstanceModel.LaunchNumber++;

        //load persistent data
        var loadedPersistent = ClientDataController.Load();

        // A null result (no save) keeps the Model's default PersistentModel.
        if (loadedPersistent != null)
        {
            model.PersistentModel = loadedPersistent;
        }

        // Counts every launch, relaunches included; UpdateSaves below writes it out before the
        // controller starts.
        model.PersistentModel.LaunchNumber++;

        Logic.FillModelWithInitialData(model);

        ViewModel viewModel = new ViewModel();

        Controller contr = Scene.FindOrCreate<Controller>();
        View view = Scene.FindOrCreate<View>();

        // Reset first so that components shared across relaunches drop the previous model, view
        // and controller before the new ones are set.
        ActiveComponent.ResetGeneralComponents();
        ActiveComponent.InitGeneralComponents(model, view, contr, viewModel, _staticData);

        // Saves straight away, so the incremented launch count and the initial data are stored
        // even if the session ends early.
        UpdateSaves();

        contr.Init();

        Log.Debug("init mvc...ok");

        yield return StartCoroutine(WaitForOVR());

        // Order matters: the controller is initialized before the view, and Run comes only after
        // both are ready.
        view.Init();

        contr.Run();
    }

    //Static data methods
    //Can use in editor mode
    //Loads static data from static data file.
    /// <summary>
    /// Loads static data via TextAsset
    /// </summary>
    /// <param name="json"> File loaded from resources </param>
    /// <param name="data"> Result data </param>
    /// <returns></returns>
    public static bool LoadStaticData(string json, out StaticData data)
    {
        // Null or empty input returns false with a default StaticData rather than throwing;
        // callers carry on with it.
        if (string.IsNullOrEmpty(json))
        {
            Log.Warning("loading static data...fail, using default data");

            data = new StaticData();
            return false;
        }

        // JsonConvert throws on malformed JSON, so only empty input takes the soft fallback.
        data = JsonConvert.DeserializeObject<StaticData>(json, GlobalSettings.SerializerSettings);

        return true;
    }

    public static bool LoadConfig(out Config config)
    {
        string content = string.Empty;

        // If configs/config.json cannot be read, a default Config is returned together with false;
        // callers here ignore the flag.
        if (ResourcesManager.Resources.LoadNotBakedText(GlobalSettings.CONFIG_FILE, out content))
        {
            config = JsonConvert.DeserializeObject<Config>(content, GlobalSettings.SerializerSettings);
            return true;
        }
        else
        {
            config = new Config();
            return false;
        }
    }

    /// <summary>
    /// Load static data from resources json file (static data file)
    /// </summary>
    /// <returns></returns>
    public static StaticData LoadStaticData()
    {
        // Unlike the startup path, this never contacts Google Sheets and does not attach the
        // Config to the returned data.
        Config cfg;
        LoadConfig(out cfg);

        var sd = ResourcesManager.Resources.Load(cfg.StaticDataPath) as TextAsset;

        string json = string.Empty;
        if (sd != null) json = sd.text;

        StaticData data;
        LoadStaticData(json, out data);
        data.LoadDataFromScene();

        data.UpdateDataFormat();

        TextResources.SetResourcesAccessHandler(data.TryGetText);

        return data;
    }

    public static void DownloadStaticData()
    {
        Config cfg;
        LoadConfig(out cfg);

        // A temporary GameObject hosts the loader, and the callback destroys it whether the
        // download succeeded or failed.
        HTTP.HTTPLoader httpLoader = HTTP.HTTPLoader.Create(new GameObject("downloader"));

        GSLoader gsLoader = new GSLoader(httpLoader);
        gsLoader.LoadAllSheets(cfg.StaticDataSheetID, (json, success) =>
        {
            if (success)
            {
                // Overwrites the not-baked JSON file at StaticDataPath, which local loads then
                // read.
                string filePath = ResourcesManager.Resources.GetNotBakedPath(cfg.StaticDataPath, "json");
                Log.Debug("caching static data to '{0}'...", filePath);
                System.IO.File.WriteAllText(filePath, json);
            }
            else
            {
                Log.Debug("error");
            }

            UnityEngine.Object.DestroyImmediate(httpLoader.gameObject);
        });
    }

    //IEnumerators
    /// <summary>
    /// Use by Launch enumerator
    /// </summary>
    private IEnumerator WaitForOVR()
    {
        yield break;
    }

    #region Utils & Dbg

    public static void UpdateSaves()
    {
        // Does nothing before the first launch has set a model, for example on a very early quit.
        if (ActiveComponent.Model != null)
        {
            ClientDataController.Save(ActiveComponent.Model.PersistentModel);
        }
    }

    private void OnApplicationQuit()
    {
        UpdateSaves();
    }

    #endregion
}
