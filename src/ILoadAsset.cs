using System;

/// <summary>
/// A source of game assets (LocalAsset reads Resources); AssetMgr forwards to it.
/// </summary>
public interface ILoadAsset
{
    void Init();
    void SetErrorCallBack(Action<string> pFunc);
    UnityEngine.Object LoadRes(string assetPath, Type type);
    UnityEngine.GameObject LoadInstance(string assetPath);
    void LoadInstanceAsync(string assetPath, Action<string, UnityEngine.Object> loaded, Action<float> progress);
}
