/*
 * Marks a field or property to be filled with a scene object by SceneBindContainer. It can carry a
 * path to look up, whether to add the component if it is missing, whether to search the whole
 * scene instead of under a base, and a type to use instead of the field's own.
 */
using System;


[AttributeUsage((AttributeTargets.Field | AttributeTargets.Property), AllowMultiple = false)]
public class SceneBindAttribute : Attribute
{
    public SceneBindAttribute(System.Type type)
    {
        this.Type = type;
    }

    /// <summary>
    /// Without arguments, missing components are created. The type-only and path-only forms leave
    /// CreateIfNotExist false.
    /// </summary>
    public SceneBindAttribute()
    {
        this.CreateIfNotExist = true;
    }

    public SceneBindAttribute(bool createIfNotExist)
    {
        this.CreateIfNotExist = createIfNotExist;
    }

    public SceneBindAttribute(string path)
    {
        this.Path = path;
    }

    public SceneBindAttribute(string path, bool createIfNotExist)
    {
        this.Path = path;
        this.CreateIfNotExist = createIfNotExist;
    }

    public SceneBindAttribute(string path, bool createIfNotExist, bool forceToGlobalSearch)
    {
        this.Path = path;
        this.CreateIfNotExist = createIfNotExist;
        this.ForceToGlobalSearch = forceToGlobalSearch;
    }

    public string Path { get; private set; }
    public bool CreateIfNotExist { get; private set; }
    public bool ForceToGlobalSearch { get; private set; }
    /// <summary>
    /// When null, the binder uses the field's declared type.
    /// </summary>
    public System.Type Type { get; private set; }
}
