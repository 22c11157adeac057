/*
 * Registers itself as the shared UI asset manager when constructed. It loads each asset
 * synchronously through AssetMgr, then passes the result to the handler.
 */
using UnityEngine;

public class MyUIAssetMgr : UIAssetMgr
{
    public MyUIAssetMgr()
    {
        m_UIAssetMgr_Instance = this;
    }

    public override void UI_LoadObjectInstance(string assetPath, LoadHandler handler)
    {
        UnityEngine.Object asset = AssetMgr.instance.LoadInstance(assetPath);

        handler(asset);
    }
}
