/*
 * Defines serializable bundle configuration: a ScriptableObject holds an array of scene bundle
 * entries and a version code, and each entry names a scene and links one resource bundle config.
 * Every property is a read-only getter over a public field.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SceneBundleConfig
{
    public string _name;
    public string _sceneName;
    public ResourceBundleConfig _resourceBundle;

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public string SceneName
    {
        get
        {
            return _sceneName;
        }
    }

    public ResourceBundleConfig ResourceBundle
    {
        get
        {
            return _resourceBundle;
        }
    }
}

[System.Serializable]
public class ResourceBundleConfig
{
    public string _name;

    public string Name
    {
        get
        {
            return _name;
        }
    }
}

/// <summary>
/// Bundles returns the stored array itself, so callers can change its elements.
/// </summary>
public class BundlesList : ScriptableObject
{
    public SceneBundleConfig[] _bundles;
    public int _versionCode;

    public SceneBundleConfig[] Bundles
    {
        get
        {
            return _bundles;
        }
    }
    public int VersionCode
    {
        get
        {
            return _versionCode;
        }
    }
}
