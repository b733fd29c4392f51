/*
 * Copies material properties in place when its BBTrigger is entered. Start first snapshots each
 * OriginalMaterial into BackupMaterial. Revert restores those snapshots on level load and, in the
 * editor only, on disable.
 */
using App.Data;
using App.Models;
using System;
using Unity.Components.Logs;
using UnityEngine;
using Unity.Components.Scene;

public class SwitchVisualEnvironment : MonoBehaviour
{
    [Serializable]
    public class MaterialSwitch
    {
        public string Name;
        public Material OriginalMaterial;
        public Material NewMaterial;
        public Material BackupMaterial;
    }

    public MaterialSwitch[] Items;

    public BBTrigger Trigger;
    
    void Start()
    {
        if (Trigger == null)
        {
            Trigger = Scene.GetOrCreate<BBTrigger>(gameObject);
        }
        Trigger.OnEnter.AddListener(OnTrigger);

        Log.Debug("backuping environment...");
        foreach (MaterialSwitch item in Items)
        {
            if (item.OriginalMaterial != null)
            {
                // A copy is created only when no backup is assigned; an assigned backup is
                // overwritten.
                if (item.BackupMaterial == null)
                {
                    item.BackupMaterial = new Material(item.OriginalMaterial);
                }
                else
                {
                    item.BackupMaterial.CopyPropertiesFromMaterial(item.OriginalMaterial);
                }
            }
        }
        Log.Debug("backuping environment...done");
    }

    void OnTrigger(Trigger sender)
    {
        Log.Debug("switching environment...");
        foreach (MaterialSwitch item in Items)
        {
            if (item.OriginalMaterial != null)
            {
                // Editing OriginalMaterial in place changes every renderer that shares that
                // material.
                item.OriginalMaterial.CopyPropertiesFromMaterial(item.NewMaterial);
            }
        }
        Log.Debug("switching environment...done");
    }

    void Revert()
    {
        Log.Debug("reverting environment...");
        foreach (MaterialSwitch item in Items)
        {
            if (item.OriginalMaterial != null)
            {
                // Restores the properties captured at Start, not those from before any earlier
                // switch.
                item.OriginalMaterial.CopyPropertiesFromMaterial(item.BackupMaterial);
            }
        }
        Log.Debug("reverting environment...done");
    }

    void OnDisable()
    {
        // Outside the editor, disabling the component leaves the switched properties in place.
        if (Application.isEditor)
        {
            Revert();
        }
    }

    void OnLevelWasLoaded()
    {
        Revert();
    }
}
