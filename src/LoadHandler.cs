/// <summary>
/// Receives an asset that UIAssetMgr has loaded.
/// </summary>
public delegate void LoadHandler(UnityEngine.Object asset);
