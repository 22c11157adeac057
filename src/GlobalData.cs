/*
 * Holds process-wide settings and session values in one singleton. Init fills them from three JSON
 * configs loaded through ConfigMgr: the SDK and debug flags, the web base URL, the main server
 * endpoint and the three test IPs for UIIPSelector. ConfigMgr must be initialised first, which
 * LuaGameMain.Start does just before calling Init.
 */
using LitJson;
using System;
using UnityEngine;

public class GlobalData : PureSingleton<GlobalData>
{
    public tagServerData m_BattleServerData;
    public tagServerData m_CommonServerData;
    public long m_nGUID = 0;
    public int m_nRoleId = 0;
    public string m_sName = null;
    public int m_nVersion = 0;
    public int m_nServerVersion = 0;

    public string m_ServerUrl = "http://203.0.113.10/";

    public int m_nOpenId = 0;

    public bool m_bIsXiaomi = false;

    public bool m_bIsDebug = false;

    public void Init()
    {
        JsonData publidData = ConfigMgr.instance.LoadConfig("Config/game/config_publish");
        // Any useSDK value other than 1 leaves the flag false; the same rule applies to openDebug
        // below.
        m_bIsXiaomi = ((int)publidData["useSDK"]) == 1 ? true : false;
        // The web base URL and the main server's address come from the settings.
        m_ServerUrl = (string)publidData["serverUrl"];
        // The port goes through int to short, so a configured value above 32767 wraps negative,
        // e.g. 40000 becomes -25536.
        m_CommonServerData = new tagServerData { ip = (string)publidData["commonServerIp"], port = (short)(int)publidData["commonServerPort"] };

        JsonData debugData = ConfigMgr.instance.LoadConfig("Config/game/config_debug");
        m_bIsDebug = ((int)debugData["openDebug"]) == 1 ? true : false;

        // The test servers of the manual picker (UIIPSelector) come from the settings too.
        JsonData testData = ConfigMgr.instance.LoadConfig("Config/game/config_testserver");
        UIIPSelector.m_sIp1 = (string)testData["ip1"];
        UIIPSelector.m_sIp2 = (string)testData["ip2"];
        UIIPSelector.m_sIp3 = (string)testData["ip3"];
    }
}

[XLua.LuaCallCSharp(XLua.GenFlag.No)]
[XLua.ReflectionUse]
public static class UnityEngineObjectExtention
{
    public static bool IsNull(this UnityEngine.Object o)
    {
        // UnityEngine.Object overloads ==, so this also reports destroyed objects as null, giving
        // Lua callers a usable check.
        return o == null;
    }
}
