/*
 * Singleton that reads JSON configuration text assets through AssetMgr and parses them with
 * LitJson. LoadRawConfig returns the raw text and LoadConfig the parsed JsonData; both log an
 * error and return null when the asset or its text is missing.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConfigMgr
{
    public static ConfigMgr instance { get { return m_instance; } }
    /// <summary>
    /// Created once when the class initializes; instance always returns this object.
    /// </summary>
    private static readonly ConfigMgr m_instance = new ConfigMgr();

    public ConfigMgr()
    {

    }

    public void Init()
    {
        ReLoad();
    }

    public void ReLoad()
    {
        JsonData JData = null;

        ReLoadBattle();
    }

    public void InitBattle()
    {
        ReLoadBattle();
    }

    private void ReLoadBattle()
    {
        JsonData JData2 = null;
    }

    /// <summary>
    /// 获取Key对应的Json节点
    /// </summary>
    public JsonData GetJsonData(JsonData data, string strKey)
    {
        JsonData jsonNode = null;
        try
        {
            // Only a missing key is caught and turned into a null result; other exceptions from
            // the LitJson indexer still propagate to the caller.
            jsonNode = data[strKey];
        }
        catch (KeyNotFoundException) { }
        return jsonNode;
    }

    public string LoadRawConfig(string strPath)
    {
        // A missing asset gives null text, which the check below logs.
        TextAsset asset = (TextAsset)AssetMgr.instance.LoadRes(strPath, typeof(TextAsset));

        // Unity's bool conversion treats a missing asset as false.
        string strData = asset ? asset.text : null;
        if (strData == null)
        {
            Debug.LogError(strPath + " LoadConfig failed");
        }
        return strData;
    }

    public JsonData LoadConfig(string strPath)
    {
        TextAsset asset = (TextAsset)AssetMgr.instance.LoadRes(strPath, typeof(TextAsset));

        string strData = asset ? asset.text : null;
        if (strData == null)
        {
            Debug.LogError(strPath + " LoadConfig failed");
            return null;
        }

        return JsonMapper.ToObject(strData);
    }

    public void Clear()
    {
        
    }
}
