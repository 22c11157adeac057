using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using UnityEngine;
using XLua;
using UnityEngine.UI;

public class StartUpCommand : SimpleCommand
{
    /// <summary>
    /// START_UP joins the Lua loader, runs the Lua entry script Lua/main when there is one, checks for
    /// an app update, connects the main server and waits for its battle-server list;
    /// CMD_CONNECT_BATTLE_SERVER connects the battle channel to the server picked and opens the battle scene.
    /// </summary>
    public override void Execute(INotification notification)
    {
        LuaGameMain main = LuaGameMain.instance;
        if (notification.Name == LuaGameMain.CMD_CONNECT_BATTLE_SERVER)
        {
            tagServerData server = GlobalData.instance.m_BattleServerData;
            if (main.m_BattleMsgHandler == null)
                main.m_BattleMsgHandler = new MsgHandler();
            main.m_BattleMsgHandler.ConnectServer(server.ip, server.port, null);
            UILoading.LoadNewScene("EatMain", null, null);
            return;
        }
        AppFacade.instance.RegisterCommand(LuaGameMain.CMD_CONNECT_BATTLE_SERVER, typeof(StartUpCommand));
        main.m_LuaEngine.AddLoader(LuaLoader);
        main.m_LuaEngine.DoFile("main");
        GameUtil.UpdateServison();
        main.RegBattleInfoEvent();
        tagServerData common = GlobalData.instance.m_CommonServerData;
        main.m_MsgHandler.ConnectServer(common.ip, common.port, null);
    }

    private void ScaleUIPlane(Transform trans, CanvasScaler scaler)
    {
    }

    private GameObject FindGameObject(GameObject parent, string name)
    {
        if (parent == null)
        {
            return null;
        }

        // Includes inactive objects and the parent itself. Returns the first match in depth-first
        // order, or null when nothing matches or the parent is null.
        Transform[] trans = parent.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < trans.Length; ++i)
        {
            if (trans[i].name == name)
            {
                return trans[i].gameObject;
            }
        }
        return null;
    }

    public static string luaDir = Application.dataPath + "/StreamingAssets/Lua";
    static byte[] LuaLoader(string fileName)
    {
        if (!fileName.EndsWith(".lua"))
            fileName += ".lua";
        // Absolute paths under luaDir become relative asset paths. For example, luaDir +
        // "/ui/main" loads "Lua/ui/main.lua". A missing asset yields null.
        fileName = fileName.Replace(luaDir, "Lua");

        TextAsset textAsset = AssetMgr.instance.LoadRes(fileName, typeof(TextAsset)) as TextAsset;
        if (textAsset != null)
            return textAsset.bytes;


        return null;
    }
}
