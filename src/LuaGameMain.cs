/*
 * Boots the client and drives its per-frame network and Lua work. Start brings up analytics, the
 * Lua engine, asset loading, messages, sound, ConfigMgr and GlobalData in a fixed order. It then
 * picks either an on-screen console or remote error reporting, and fires START_UP once through
 * AppFacade so StartUpCommand runs. Message 180 from the main server carries the battle-server
 * list, which goes to a BattleIPSelector component. LateUpdate pumps the Lua engine, both message
 * handlers and the Lua MyLateUpdate each frame.
 */
using PureMVC.Core;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using XLua;

public class LuaGameMain : MySingleton<LuaGameMain>
{
    public LuaEngine m_LuaEngine;
    public const string CMD_START_UP = "START_UP";
    public const string CMD_CONNECT_BATTLE_SERVER = "CMD_CONNECT_BATTLE_SERVER";
    public const string CMD_SHOW_MSG_BOX = "CMD_SHOW_MSG_BOX";
    public const string CMD_UITIPS_SHOW = "CMD_UITIPS_SHOW";
    public const string CMD_AUTOOPTIMIZELOGIC_START = "CMD_AUTOOPTIMIZELOGIC_START";
    public const string CMD_LOGIN_REWARD_SHOW = "CMD_LOGIN_REWARD_SHOW";

    public const string CMD_SHOW_UI_LOGIN_REWARD = "CMD_SHOW_UI_LOGIN_REWARD";
    public const string CMD_HIDE_UI_LOGIN_REWARD = "CMD_HIDE_UI_LOGIN_REWARD";
    public const string CMD_LOGIN_REWARD_OPEN = "CMD_LOGIN_REWARD_OPEN";

    public const string CMD_SHOW_UI_GAME_TIPS = "CMD_SHOW_UI_GAME_TIPS";
    public const string CMD_HIDE_UI_GAME_TIPS = "CMD_HIDE_UI_GAME_TIPS";

    public const string CMD_NOTICE_SHOW = "CMD_NOTICE_SHOW";
    public const string CMD_QUIT_GAME = "CMD_QUIT_GAME";


    public MsgHandler m_MsgHandler = new MsgHandler();
    /// <summary>
    /// Stays null until CMD_CONNECT_BATTLE_SERVER creates it; OnDestory and UpdateNetwork
    /// null-check it for that reason.
    /// </summary>
    public MsgHandler m_BattleMsgHandler = null;
    public GameObject m_UIRoot;

    public Camera m_pUICam = null;
    /// <summary>
    /// Cached target resolution; 0 means either not yet computed or no downscale needed.
    /// </summary>
    private int scaleWidth = 0;
    private int scaleHeight = 0;

    MyUIAssetMgr m_MyUIAssetMgr = new MyUIAssetMgr();
    /// <summary>
    /// Cleared for good the first time MyLateUpdate throws.
    /// </summary>
    bool m_bShouldUpdate = true;
    /// <summary>
    /// Stretches a 960x640 design to the screen's aspect by widening the width or the height, and
    /// keeps the result only when it is smaller than the native width. Example: on 1920x1080 the
    /// aspect 1.778 exceeds 1.5, so designedW = floor(640*1.778) = 1137, and 1137/1920 &lt; 1
    /// caches 1137x640.
    /// </summary>
    public void setDesignContentScale()
    {
        if (scaleWidth == 0 && scaleHeight == 0)
        {
            int originW = Screen.currentResolution.width;
            int originH = Screen.currentResolution.height;
            int designedW = 960;
            int designedH = 640;
            float designedAspect = (float)designedW / designedH;
            float originAspect = (float)originW / originH;
            if (designedAspect < originAspect)
            {
                designedW = Mathf.FloorToInt(designedH * originAspect);
            }
            else if (designedAspect > originAspect)
            {
                designedH = Mathf.FloorToInt(designedW / originAspect);
            }
            float scale = (float)designedW / originW;
            if (scale < 1)
            {
                scaleWidth = designedW;
                scaleHeight = designedH;
            }
        }


        // Before applying, the width moves by one to the other parity: 1137 becomes 1136, while an
        // even 1136 would become 1137.
        if (scaleWidth > 0 && scaleHeight > 0)
        {
            if (scaleWidth % 2 == 0)
            {
                scaleWidth++;
            }
            else
            {
                scaleWidth--;
            }
            Screen.SetResolution(scaleWidth, scaleHeight, true);
            Debug.LogWarning("Resolution" + scaleWidth + ", " + scaleHeight);
        }
    }

    /// <summary>
    /// Only Error and Exception entries are sent. Each one posts time, GUID, version, message and
    /// stack trace to record.php under m_ServerUrl on a new thread, so the HTTP call does not block
    /// the frame that logged.
    /// </summary>
    void LogCallback(string condition, string stackTrace, LogType type)
    {
        Int32 t = (Int32)type;
        switch(type)
        {
            case LogType.Error:
            case LogType.Exception:
            {
                    string log = string.Format("time:{0}, GUID:{1}\r\n", DateTime.Now.ToString("HH:mm:ss"), GlobalData.instance.m_nGUID);
                    string detail = string.Format("ver:[{0}], condition : {1},\r\ntrace:{2}", GlobalData.instance.m_nVersion, condition, stackTrace);
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("log", log);
                    data.Add("LogDetail", detail);

                    System.Threading.Thread thread = new Thread(delegate (object obj)
                    {
                        HttpUtil.HttpPost(GlobalData.instance.m_ServerUrl + "record.php", (Dictionary<string, string>)obj);
                    });
                    thread.Start(data);
                }
                break;
        }
    }

    public void Start()
    {
        DCAgent.getInstance().initWithAppIdAndChannelId("YOUR_DC_APP_ID", "UNITY_CHANNELID_2");

        GameUtil.OnPlayerEvent("1");


        AppFacade.Init();
        m_LuaEngine = AppFacade.Instance.m_LuaEngine;
        m_LuaEngine.Init(new LuaEnvAdapter(new LuaEnv()));


        gameObject.AddComponent<DontDestroy>();
        LocalAsset asset = this.gameObject.AddComponent<LocalAsset>();
        AssetMgr.InitLoader(asset);


        AssetMgr.instance.SetErrorCallBack((string msg) => 
        {
            GameUtil.CheckError(false, msg);
        });


        //初始化消息模块
        NetMsg_Game.Init();
        //声音管理器
        this.gameObject.AddComponent<SoundMgr>();
        MySingleton<SoundMgr>.instance.InitAudioListener(null);

        // ConfigMgr must be ready before GlobalData.Init reads its config files, and the debug and
        // SDK checks below depend on the flags Init sets.
        ConfigMgr.instance.Init();
        PureSingleton<GlobalData>.instance.Init();

        GameUtil.Init();

        // The console appears only when debug is on and the SDK is off; otherwise errors are
        // reported remotely through LogCallback.
        if (PureSingleton<GlobalData>.instance.m_bIsDebug && !PureSingleton<GlobalData>.instance.m_bIsXiaomi)
        {
            //UnityGuiConsole
            this.gameObject.AddComponent<UnityGuiConsole>();
        }
        else {
            Application.RegisterLogCallback(LogCallback);
        }

        GameObject conn = GameObject.Find("/Effect_Connect");
        if (conn != null)
        {
            DestroyImmediate(conn);
        }
        this.gameObject.AddComponent<MyNotifycation>();

        // Both paths must exist under this object; if one is missing, Find returns null and the
        // member access throws.
        m_UIRoot = this.transform.Find("UIRoot/Canvas").gameObject;
        m_pUICam = this.transform.Find("UIRoot/UICamera").GetComponent<Camera>();

        if (PureSingleton<GlobalData>.instance.m_bIsXiaomi)
        {
            this.gameObject.AddComponent<SDKEventHandle>();
            DCAgent.getInstance().initWithAppIdAndChannelId("YOUR_DC_APP_ID", "XiaoMi");
        }

        // Registering, sending and removing in this order runs StartUpCommand exactly once for
        // START_UP; StartUpCommand then registers itself for CMD_CONNECT_BATTLE_SERVER.
        AppFacade.instance.StartUp();
        //先注册主命令
        AppFacade.instance.RegisterCommand(LuaGameMain.CMD_START_UP, typeof(StartUpCommand));
        AppFacade.instance.SendNotification(LuaGameMain.CMD_START_UP);
        //发了之后, 就可以移除了 ..
        AppFacade.instance.RemoveCommand(LuaGameMain.CMD_START_UP);
    }

    private tagServerData[] m_ServerList;
    /// <summary>
    /// Payload layout: an Int16 count, then per server a 16-byte ASCII IP, an Int16 port and an
    /// 80-byte key, 98 bytes each. Two servers therefore take 2 + 196 = 198 bytes. A count of 0
    /// hands an empty list on, and a negative count makes the array allocation throw.
    /// </summary>
    private void OnChooseIP(Int32 msgId, byte[] msgData)
    {
        Debug.Log("<color=lime>ON CHOOSE IP</color>");
        DataBuffer buff = new DataBuffer();
        buff.Attach(msgData);
        Int16 serverCount = buff.ReadInt16();
        m_ServerList = new tagServerData[serverCount];
        for (Int16 idx = 0; idx < serverCount; ++idx)
        {
            string sIP = buff.ReadASCIIString(16);
            Int16 port = buff.ReadInt16();
            byte[] key = buff.ReadBytes(80);
            Debug.Log("key:" + (key != null ? key.Length : 0) + " bytes");
            m_ServerList[idx] = new tagServerData { ip = sIP, port = port, key = key };
        }
        // Each message 180 adds another BattleIPSelector component to this object.
        StartPingBattleServerAndConnect();
    }
    public void RegBattleInfoEvent()
    {
        // StartUpCommand calls this before connecting the main server, so message 180 has a
        // handler when it arrives.
        m_MsgHandler.RegEvent(180, OnChooseIP);
    }
    public void StartPingBattleServerAndConnect()
    {
        BattleIPSelector iPSelector = this.gameObject.AddComponent<BattleIPSelector>();
        iPSelector.ServerList = m_ServerList;
    }

    /// <summary>
    /// Unity does not call this by name; it runs only from OnApplicationQuit.
    /// </summary>
    void OnDestory()
    {
        m_MsgHandler.RemoveAllEvent();
        m_MsgHandler.OnDestroy();
        if (m_BattleMsgHandler != null)
        {
            m_BattleMsgHandler.RemoveAllEvent();
            m_BattleMsgHandler.OnDestroy();
        }
    }

    void OnApplicationQuit()
    {
        OnDestory();
    }

    /// <summary>
    /// Runs every frame from LateUpdate: the Lua engine first, then the main handler, then the
    /// battle handler if any, and last the Lua MyLateUpdate.
    /// </summary>
    private void UpdateNetwork()
    {
        m_LuaEngine.Update();
        m_MsgHandler.Update();

        if (m_BattleMsgHandler != null)
        {
            m_BattleMsgHandler.Update();
        }
        if (m_bShouldUpdate)
        {
            // The first exception stops all later MyLateUpdate calls for the rest of the session.
            try
            {
                object[] result = m_LuaEngine.CallGlobleFunc("MyLateUpdate");
            }
            catch(Exception)
            {
                //例如UGUIButton报错.
                m_bShouldUpdate = false;
            }
           
        }
    }
    
    public void LateUpdate()
    {
        UpdateNetwork();
    }
}
