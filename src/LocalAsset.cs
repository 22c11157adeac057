/*
 * Loads assets from Unity's Resources folders and caches each result by path, null results
 * included. LoadRes works synchronously; LoadResAsync runs a coroutine that reports progress and
 * can instantiate the asset before the callback. Failures are logged and forwarded to an optional
 * error callback, and ReleaseUnusedAssets empties the cache before asking Unity to unload
 * unreferenced assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LocalAsset : MonoBehaviour, ILoadAsset
{
    Action<string> m_pErrorFunc = null;
    /// <summary>
    /// Keyed by the path as given; a failed load stores null, so that path then returns null
    /// without another attempt or error.
    /// </summary>
    Dictionary<string, UnityEngine.Object> m_pAssetDict = new Dictionary<string, UnityEngine.Object>();

    public void Init()
    {
    }

    void MsgError(string msg)
    {
        Debug.LogError(msg);
        if (m_pErrorFunc != null)
        {
            m_pErrorFunc(msg);
        }
    }

    public void SetErrorCallBack(Action<string> pFunc)
    {
        m_pErrorFunc = pFunc;
    }

    public UnityEngine.Object LoadRes(string assetPath, System.Type type) // 这是同步加载
    {
        if (m_pAssetDict.ContainsKey(assetPath))
        {
            return m_pAssetDict[assetPath];
        }

        UnityEngine.Object asset = Resources.Load(assetPath, type);
        // Paths ending in .lua may be missing without an error report.
        if (asset == null && !assetPath.EndsWith(".lua"))
        {
            MsgError("资源路径不正确：" + assetPath);
        }
        SaveAsset(assetPath, asset);
        return asset;
    }

    public void LoadResAsync(string assetPath, System.Type type, Action<string, UnityEngine.Object> loaded, Action<float> progress) //异步加载
    {
        StartCoroutine(LoadResCoroutine(assetPath, type, loaded, progress));
    }

    /// <summary>
    /// Four-argument calls bind to the overload above, because C# prefers a candidate that needs no
    /// default arguments; both start the same coroutine.
    /// </summary>
    public void LoadResAsync(string assetPath, System.Type type, Action<string, UnityEngine.Object> loaded, Action<float> progress, bool needInstiate = false) //异步加载
    {
        StartCoroutine(LoadResCoroutine(assetPath, type, loaded, progress, needInstiate));
    }

    IEnumerator LoadResCoroutine(string assetPath, System.Type type, Action<string, UnityEngine.Object> loaded, Action<float> progress, bool needInstiate = false)
    {
        if (m_pAssetDict.ContainsKey(assetPath))
        {
            UnityEngine.Object asset = m_pAssetDict[assetPath];
            if (loaded != null)
            {
                UnityEngine.Object instance = null;
                if (needInstiate && asset)
                {
                    instance = Instantiate(asset);
                }
                loaded(assetPath, instance ?? asset);
            }
            yield break;
        }

        ResourceRequest request = Resources.LoadAsync(assetPath, type);

        // Reading request.asset before isDone makes Unity finish the load here, so this check and
        // the cache entry see the final result.
        if (request.asset == null)
        {
            MsgError("资源路径不正确：" + assetPath);
        }
        SaveAsset(assetPath, request.asset);

        while (!request.isDone)
        {
            yield return new WaitForEndOfFrame();
            if (progress != null)
            {
                progress(request.progress);
            }
        }

        if (loaded != null)
        {
            UnityEngine.Object instance = null;
            if (needInstiate && request.asset)
            {
                instance = Instantiate(request.asset);
            }
            loaded(assetPath, instance ?? request.asset);
        }
    }

    bool SaveAsset(string assetPath, UnityEngine.Object asset)
    {
        if (!m_pAssetDict.ContainsKey(assetPath))
        {
            m_pAssetDict.Add(assetPath, asset);
            return true;
        }
        return false;
    }

    public GameObject LoadInstance(string assetPath) // 这是同步加载
    {
        UnityEngine.Object asset = LoadRes(assetPath, typeof(GameObject));
        GameObject instance = null;
        try
        {
            // Instantiate throws for a null asset; the empty catch turns that into a null return.
            instance = Instantiate(asset) as GameObject;
        }
        catch { }
        return instance;
    }

    public void LoadInstanceAsync(string assetPath, Action<string, UnityEngine.Object> loaded, Action<float> progress) //异步加载
    {
        LoadResAsync(assetPath, typeof(GameObject), loaded, progress, true);
    }

    public void ReleaseUnusedAssets()
    {
        // Clearing the cache first drops its references, so UnloadUnusedAssets can free those
        // assets.
        m_pAssetDict.Clear();
        Resources.UnloadUnusedAssets();
    }
}
