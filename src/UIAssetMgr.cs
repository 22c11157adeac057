/// <summary>
/// Loads UI objects for the screens; the game's one is MyUIAssetMgr, which registers itself here.
/// </summary>
public abstract class UIAssetMgr
{
    public static UIAssetMgr m_UIAssetMgr_Instance;

    /// <summary>
    /// Makes an instance of the UI prefab at assetPath and hands it to handler.
    /// </summary>
    public abstract void UI_LoadObjectInstance(string assetPath, LoadHandler handler);
}
