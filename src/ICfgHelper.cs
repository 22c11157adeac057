/*
 * Generic base for string-keyed configuration tables: a lazily created singleton of T holds a
 * dictionary of U records filled from one LitJson object. ReLoad converts each member with
 * JsonUtil.ToObject, then calls the virtual Init hook so subclasses can build derived data.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 一个主键的Cfg Helper
/// </summary>
public abstract class ICfgHelper<T, U> where T : new() where U : class, new()
{
    private static T m_Instance = default(T);
    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }

    protected Dictionary<string, U> m_Dictionary = new Dictionary<string, U>();

    protected ICfgHelper()
    {
    }

    public void ReLoad(JsonData jsonData)
    {
        IDictionary data = jsonData;
        if (data != null)
        {
            foreach (string key in data.Keys)
            {
                U cfg = JsonUtil.ToObject<U>(jsonData[key]);
                // A key seen before is overwritten; keys missing from the new data keep their old
                // records, since the dictionary is never cleared.
                if (m_Dictionary.ContainsKey(key))
                {
                    m_Dictionary[key] = cfg;
                }
                else
                {
                    m_Dictionary.Add(key, cfg);
                }
            }
        }
        Init();
    }

    protected virtual void Init()
    {
    }

    public U GetCfg(string key)
    {
        if (!m_Dictionary.ContainsKey(key))
        {
            return null;
        }
        return m_Dictionary[key];
    }

    public Dictionary<string, U> GetAllCfg()
    {
        return this.m_Dictionary;
    }

    public bool Contains(string key)
    {
        if (m_Dictionary.ContainsKey(key))
        {
            return true;
        }
        return false;
    }
}
