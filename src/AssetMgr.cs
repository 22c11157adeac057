using System;
using UnityEngine;

/// <summary>
/// Where the game loads its assets: every load goes to the loader given to InitLoader.
/// </summary>
public class AssetMgr
{
    public static AssetMgr instance { get; private set; }

    ILoadAsset m_pLoader;

    /// <summary>
    /// Makes the one AssetMgr on the given loader; a later call replaces it.
    /// </summary>
    public static void InitLoader(ILoadAsset loader)
    {
        loader.Init();
        instance = new AssetMgr();
        instance.m_pLoader = loader;
    }

    public void SetErrorCallBack(Action<string> pFunc)
    {
        m_pLoader.SetErrorCallBack(pFunc);
    }

    public UnityEngine.Object LoadRes(string assetPath, Type type)
    {
        return m_pLoader.LoadRes(assetPath, type);
    }

    /// <summary>
    /// A new copy of the prefab at assetPath, or null when there is none.
    /// </summary>
    public GameObject LoadInstance(string assetPath)
    {
        return m_pLoader.LoadInstance(assetPath);
    }

    /// <summary>
    /// Hands a new copy of the prefab to loaded(assetPath, copy) once it is loaded.
    /// </summary>
    public void LoadInstanceAsync(string assetPath, Action<string, UnityEngine.Object> loaded, Action<float> progress = null)
    {
        m_pLoader.LoadInstanceAsync(assetPath, loaded, progress);
    }
}
