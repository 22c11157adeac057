/*
 * Base for config readers that look up entries in a LitJson object by id. GetCfg logs an error and
 * returns null for an unknown id; otherwise it re-serializes the entry to JSON and maps it onto T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public abstract class IConfig
{
    public IConfig()
    {

    }

    public virtual void ReLoad()
    {

    }

    /// <summary>
    /// 判断id是否在表中
    /// </summary>
    public bool IsContains(string Id, JsonData jsonCfg)
    {
        IDictionary dict = jsonCfg;
        return dict.Contains(Id);
    }

    /// <summary>
    /// 获取ID对应的对象
    /// </summary>
    /// <typeparam name="T">属性类型名</typeparam>
    public System.Object GetCfg<T>(string Id, JsonData jsonCfg)
    {
        if (IsContains(Id, jsonCfg) == false)
        {
            Debug.LogError(this + " error id:" + Id);
            return null;
        }

        string strData = jsonCfg[Id].ToJson();
        return JsonMapper.ToObject<T>(strData);
    }
}
