/*
 * Fills fields marked with SceneBindAttribute by reflection. For each instance field and each of
 * its attributes, it chooses the type and finds the object, by path under a base transform, by
 * path across the scene, or by type alone. It may create the component when allowed. Each value is
 * written to the field, and the bound objects that are not null are returned. The constructor
 * binds the container's own fields, so derived classes are filled on construction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Unity.Components.Scene;
using Unity.Components.Logs;

public class SceneBindContainer
{
    public SceneBindContainer()
    {
        BindObjects(this);
    }

    public static SceneBindAttribute[] GetAttributes(FieldInfo info)
    {
        // Includes attributes inherited along the member's inheritance chain.
        return info.GetCustomAttributes(typeof(SceneBindAttribute), true) as SceneBindAttribute[];
    }

    public static List<UnityEngine.Object> BindObjects(object o)
    {
        return BindObjects(o, null);
    }

    public static List<UnityEngine.Object> BindObjects(object o, UnityEngine.Transform bindingBase)
    {
        // A null target returns null rather than an empty list.
        if (o == null)
        {
            return null;
        }

        var type = o.GetType();
        BindingFlags flags = (BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        // GetFields with these flags does not return private fields declared on base classes, so
        // those are not bound.
        var fields = type.GetFields(flags);

        List<UnityEngine.Object> objects = new List<UnityEngine.Object>();

        foreach (var field in fields)
        {
            var attrs = GetAttributes(field);
            foreach (var a in attrs)
            {
                UnityEngine.Object toSet;

                var desiredType = a.Type;
                if (desiredType == null)
                {
                    desiredType = field.FieldType;
                }

                if (!string.IsNullOrEmpty(a.Path))
                {
                    UnityEngine.Transform child;
                    // With no base, or when the attribute forces it, the path is resolved from the
                    // scene root; otherwise it is resolved under bindingBase.
                    if (bindingBase == null || a.ForceToGlobalSearch)
                    {
                        child = Scene.GetObject(a.Path, typeof(UnityEngine.Transform)) as UnityEngine.Transform;
                    }
                    else
                    {
                        child = Scene.GetChild(bindingBase, a.Path, typeof(UnityEngine.Transform)) as UnityEngine.Transform;
                    }

                    // If the path is not found, the field is skipped: it keeps its old value and
                    // no warning is logged.
                    if (child == null)
                    {
                        continue;
                    }

                    var go = child.gameObject;

                    if (a.CreateIfNotExist)
                    {
                        toSet = Scene.GetOrCreate(go, desiredType);
                    }
                    else
                    {
                        toSet = Scene.Get(go, desiredType);
                    }
                }
                else
                {
                    // Without a path, the object is found by type, relative to bindingBase.
                    if (a.CreateIfNotExist)
                    {
                        toSet = Scene.FindOrCreate(desiredType, bindingBase);
                    }
                    else
                    {
                        toSet = Scene.Find(desiredType, bindingBase);
                    }
                }

                // The field is written even when nothing was found, which clears any earlier
                // value. The warning logs the path, which is empty for type-only bindings.
                field.SetValue(o, toSet);

                UnityEngine.Object v = field.GetValue(o) as UnityEngine.Object;
                if (v != null)
                {
                    objects.Add(v);
                }
                else
                {
                    Log.Warning("unable to bind '{0}', not found", new object[] { a.Path });
                }
            }
        }

        return objects;
    }
}
