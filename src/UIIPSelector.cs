using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Test server picker: each button selects one address and hides the picker. All three use port
/// 9806; GlobalData.Init replaces the addresses with those of Config/game/config_testserver.
/// </summary>
public class UIIPSelector : MonoBehaviour 
{
    public static string m_sIp1 = "192.168.88.80";
    public static string m_sIp2 = "203.0.113.10";
    public static string m_sIp3 = "203.0.113.12";
    private string m_sSceneName = "EatMain";
    void Start()
    {
        // Buttons are found by scene object name, so renaming "001", "002" or "002 (1)" breaks the
        // binding.
        UIEventListener.Get(GameObject.Find("001")).onClick = (go, data) => { SelectIP1(); this.gameObject.SetActive(false); };
        UIEventListener.Get(GameObject.Find("002")).onClick = (go, data) => { SelectIP2(); this.gameObject.SetActive(false); };
        UIEventListener.Get(GameObject.Find("002 (1)")).onClick = (go, data) => { SelectIP3(); this.gameObject.SetActive(false); };
    }

    public void SelectIP1()
    {
        var data = new tagServerData()
        {
            ip = m_sIp1,
            port = 9806
        };

        SelectIp(data);
    }

    public void SelectIP2()
    {
        var data = new tagServerData()
        {
            ip = m_sIp2,
            port = 9806
        };

        SelectIp(data);
    }

    public void SelectIP3()
    {
        var data = new tagServerData()
        {
            ip = m_sIp3,
            port = 9806
        };

        SelectIp(data);
    }

    /// <summary>
    /// The picked server becomes the battle server; the battle channel connects to it and the battle
    /// scene opens.
    /// </summary>
    void SelectIp(tagServerData data)
    {
        GlobalData.instance.m_BattleServerData = data;
        AppFacade.instance.SendNotification(LuaGameMain.CMD_CONNECT_BATTLE_SERVER);
    }
}
