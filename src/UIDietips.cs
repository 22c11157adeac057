/*
 * Death screen with a revive countdown. ShowDeadTips starts a coroutine that waits
 * Charactor2D.DeadWaitTime, loads the panel and stores the attacker name. It is skipped in escape
 * mode, when UIBattle.LeftTime is below 2, or when it is below 1 after the wait. Update counts
 * m_fLeftTime down from 10, and RefreshData revives the role and destroys the panel at zero. Hide
 * removes a shown panel and stops a pending coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDietips : MySingleton<UIDietips>
{
    /// <summary>
    ///  记录玩家死亡的提示 （ 你被XX吃掉了 ）
    /// </summary>
    private Text m_pEnemyPlayer;
    /// <summary>
    /// Static so that the name set right after AddComponent is already there when Start runs.
    /// </summary>
    private static string m_sEnemyName;

    private Text m_pTimeText;
    private Image m_pTimeImage;
    private float m_fReviveTime = 10f;//自身死亡后复活时间
    private float m_fLeftTime = 10f;

	// Use this for initialization
    void Start()
    {
        m_pEnemyPlayer = transform.FindChild("tipsText").GetComponent<Text>();
        m_pEnemyPlayer.text = string.Empty;
        if(m_sEnemyName != null)
        {
            m_sEnemyName = "<color=#FDFF74FF>" + m_sEnemyName + "</color>";
            m_pEnemyPlayer.text = "你被 " + m_sEnemyName + " 吃掉了";
        }

        m_pTimeText = transform.FindChild("timeText").GetComponent<Text>();
        m_pTimeImage = transform.FindChild("timeimage").GetComponent<Image>();
        UIEventListener.Get(transform.Find("home/bg").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            GameUtil.ReturnToMainHall();
        };
        UIEventListener.Get(transform.Find("Resurrection/bg").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            MySingleton<UIBattle>.instance.m_MyRole.SetReborn();
            Destroy(gameObject);
        };
    }

    // Update is called once per frame
    void Update()
    {
        // The check passes from the start because both values begin at 10; the remaining time is
        // clamped at 0.
        if (m_fLeftTime <= m_fReviveTime)
        {
            m_fLeftTime -= Time.deltaTime;
            if (m_fLeftTime < 0)
            {
                m_fLeftTime = 0;
            }
        }
        RefreshData();
    }
    void RefreshData()
    {
        if (m_fLeftTime <= 0)
        {
            m_fLeftTime = 0;
            MySingleton<UIBattle>.instance.m_MyRole.SetReborn();
            Destroy(gameObject);
            return;
        }
        // Shows whole seconds and the remaining fraction; for example, 7.6 s gives the text 7 and
        // a fill of 0.76.
        m_pTimeText.text = Mathf.Floor(m_fLeftTime).ToString();
        m_pTimeImage.fillAmount = m_fLeftTime / m_fReviveTime;
    }
    public static void SetAttackerName(string Attackername)
    {
        if(Attackername != null)
        {
            m_sEnemyName = Attackername;
        }
    }

    private static string m_sAttackerName;
    private static Coroutine m_pShowDieTips;

    public static void ShowDeadTips(string name)
    {
        if (MySingleton<BattleMain>.instance.FightMode == eFightMode.ESCAPE)
        {
            return;
        }
        if (MySingleton<UIBattle>.instance.LeftTime < 2)
        {
            return;
        }
        m_sAttackerName = name;
        // The handle is kept so that Hide can stop a panel that has not appeared yet.
        m_pShowDieTips =  MySingleton<LuaGameMain>.instance.StartCoroutine(ShowDieTipPanel());
    }
    static System.Collections.IEnumerator ShowDieTipPanel()
    {
        yield return new WaitForSeconds(Charactor2D.DeadWaitTime);
        // The remaining time is checked again after the wait, since it may have dropped in the
        // meantime.
        if (MySingleton<UIBattle>.instance.LeftTime < 1)
        {
            yield break;
        }
        GameObject DieTipsPanel = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Dietips");
        DieTipsPanel.transform.SetParent(MySingleton<LuaGameMain>.instance.m_UIRoot.transform, false);
        DieTipsPanel.AddComponent<UIDietips>();
        SetAttackerName(m_sAttackerName);
        DieTipsPanel.transform.localPosition = Vector3.zero;
        DieTipsPanel.transform.localScale = Vector3.one;
        DieTipsPanel.name =  "UI_Dietips";
    }

    public static void Hide()
    {
        if (MySingleton<UIDietips>.instance)
            GameObject.Destroy(MySingleton<UIDietips>.instance.gameObject);
        if (m_pShowDieTips != null)
            MySingleton<LuaGameMain>.instance.StopCoroutine(m_pShowDieTips);
    }
}
