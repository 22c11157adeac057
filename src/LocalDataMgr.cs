using UnityEngine;

/// <summary>
/// 存储到本地的数据管理类
/// 数据存储在本地一个文件中可以用来存账户信息（如上次登陆的账户密码）和游戏中的数据记录
/// </summary>
public class LocalDataMgr : PureSingleton<LocalDataMgr>
{
    /// <summary>
    /// Changing this value wipes all stored preferences the next time this class is constructed.
    /// </summary>
    private const string m_sVersion = "2";
    public LocalDataMgr()
    {
        //如果版本变更
        if (GetString("LocalDataMgr_Ver") != m_sVersion)
        {
            // This clears every PlayerPrefs key, not only those written here; the version is
            // rewritten so the wipe runs once per change.
            PlayerPrefs.DeleteAll();
            SetString("LocalDataMgr_Ver", m_sVersion);
        }
    }

    /// <summary>
    /// 保存数据到硬盘(不调用保存数据不写入硬盘,调用保存频率过高会有影响)
    /// </summary>
    public void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获得string
    /// </summary>
	/// <param name="key">key</param>
    public string GetString(string key)
    {
		string str = PlayerPrefs.GetString (key);
		str = Base64.Decode (str);
		return str;
    }

    /// <summary>
    /// 获得string
    /// </summary>
	/// <param name="key">key</param>
	/// <param name="defaultStr">默认值</param>
    public string GetString(string key, string defaultStr)
    {
		// Checked first so the default comes back as given, not passed through Base64.Decode.
		if (!PlayerPrefs.HasKey(key))
			return defaultStr;
		string str = PlayerPrefs.GetString(key, defaultStr);
		str = Base64.Decode (str);
		return str;
    }

    /// <summary>
    /// 设置string
    /// </summary>
	/// <param name="key">key</param>
	/// <param name="value">值对象</param>
    public void SetString(string key, string value)
    {
		value = Base64.Encode (value);
		PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// 设置object
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="value">值对象</param>
    public void SetObject(string key, object value)
    {
        SetString(key, LitJson.JsonMapper.ToJson(value));
    }

    /// <summary>
    /// 获取object
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <param name="key">key</param>
    /// <returns>返回对象</returns>
    public T GetObject<T>(string key)
    {
        string value = GetString(key);
        return LitJson.JsonMapper.ToObject<T>(value);
    }
}
