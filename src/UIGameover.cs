/*
 * End-of-match panel with two entry points: Show with a rank list for the melee battle, and Show
 * with rank, kill count and live time for the escape mode. Both load the prefab under the UI root
 * and set the static isShow flag, which lets the WorldNumber setter write straight into the open
 * panel's texts. Start picks buttons and sections by fight mode and fills them in RefreshData;
 * Update then rolls the melee score up to its final value and hides the spectate button once one
 * player or fewer is left. OnDestroy clears the flag and resets the static values.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//游戏结束属性
public class UIGameover : MonoBehaviour
{
    GameObject m_pSettlePanel;               //结算界面
    int m_nScore = 0;                     //得分
    Text m_pShowScoreText;
    /// <summary>
    /// Score currently shown by RollNumber while it counts up to m_nScore.
    /// </summary>
    int m_nShownScore = 0;

    GameObject m_pReward01;                  //奖励一
    Text m_pShowGoldText;
    /// <summary>
    /// Static, so it can be set whether or not a panel exists; Start shows it only when it is not
    /// NaN.
    /// </summary>
    static float m_fWorldNumber;
    public static float WorldNumber
    {
        //关于没DestroyImmedite 没销毁当场的修改  || 现在改为static 1.检查是不是show / : 2. transform.find
        set
        {
            m_fWorldNumber = value;
            // When no panel is open only the value is stored, and Start writes it later.
            if (isShow)
            {
                LuaGameMain.instance.m_UIRoot.transform.Find("UIGameover/Scoretips/Text (3)").GetComponent<Text>().text = value.ToString() + "%";
                LuaGameMain.instance.m_UIRoot.transform.Find("UIGameover/MyMaxWeight/MyMaxWeight/Text").GetComponent<Text>().text = m_nMaxWeight.ToString();
            }
        }
    }

    /// <summary>
    /// Best weight compared with the melee score to decide whether the new-record mark shows; reset
    /// to 0 in OnDestroy.
    /// </summary>
    public static int m_nMaxWeight = 0;

    /// <summary>
    /// Read every frame by RefreshBtn; a value of 1 or less hides the spectate button.
    /// </summary>
    public static int m_nLeftPlayerCount = 0;

    #region 吃鸡模式

    int m_nRank;
    int m_nKillNum;
    int m_nLiveTime;

    #endregion


    GameObject btnView;
    public List<tagRankData> m_pRankList;
    public static bool isShow = false;
    /// <summary>
    /// 展示 battle 使用
    /// </summary>
    /// <param name="rankList"></param>
    public static void Show(List<tagRankData> rankList)
    {

        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Gameover");
        go.name = "UIGameover";
        go.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform);
        UIGameover gameover = go.AddComponent<UIGameover>();
        gameover.m_pRankList = rankList;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        isShow = true;
    }

    /// <summary>
    /// 展示 吃鸡等模式使用
    /// </summary>
    /// <param name="rank"></param>
    /// <param name="killNum"></param>
    /// <param name="liveTime"></param>
    public static void Show(int rank,int killNum,int liveTime)
    {
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Gameover");
        go.name = "UIGameover";
        go.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform);
        UIGameover gameover = go.AddComponent<UIGameover>();
        gameover.m_nRank = rank;
        gameover.m_nKillNum = killNum;
        gameover.m_nLiveTime = liveTime;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        isShow = true;
    }
    //断线时允许销毁
    public void OnDestroy()
    {
        // isShow is cleared before WorldNumber is reset, so the setter only stores 0 and does not
        // look up the panel being destroyed.
        isShow = false;
        if (UIRiseRank.instance != null)
        {
            UIRiseRank.instance.Hide();
        }
        m_nMaxWeight = 0;
        WorldNumber = 0;
    }

    //初始化
    void Start()
    {
        name = "UIGameover";
        Transform dan = LuaGameMain.instance.m_UIRoot.transform.Find("UI_Dan");
        if (dan)
            dan.gameObject.SetActive(true);

        // A visible death-tips panel is destroyed so that it does not overlay this one.
        Transform diePanel = LuaGameMain.instance.m_UIRoot.transform.Find("UI_Dietips");
        if (diePanel != null)
        {
            if (diePanel.gameObject.activeInHierarchy)
            {
                Destroy(diePanel.gameObject);
            }
        }

        UIEventListener.Get(transform.Find("Home/bg").gameObject).onClick = delegate(GameObject go, UnityEngine.EventSystems.PointerEventData data)
        {
            GameUtil.ReturnToMainHall();
        };

        GameObject btnRanking = transform.Find("Ranking/Ranking").gameObject;
        btnView = transform.Find("Ranking/Match").gameObject;

        UIEventListener.Get(btnRanking).onClick = delegate(GameObject go, UnityEngine.EventSystems.PointerEventData data)
        {
            OpenSettlement();
            Destroy(this.gameObject);
        };
        UIEventListener.Get(btnView).onClick = delegate(GameObject go, UnityEngine.EventSystems.PointerEventData data)
        {
            NetMsg_Game.SendChangeSight();
        };

        // Escape mode shows the spectate button and the escape stats; other modes show the ranking
        // button and the best-weight section. The win mark needs both escape mode and rank 1.
        bool escape = BattleMain.instance.FightMode == eFightMode.ESCAPE;
        if (escape)
        {
            btnRanking.SetActive(false);
            btnView.SetActive(true);
        }
        else
        {
            btnRanking.SetActive(true);
            btnView.SetActive(false);
        }

        transform.Find("MyMaxWeight").gameObject.SetActive(!escape);
        transform.Find("escapeModel").gameObject.SetActive(escape);
        transform.Find("Win").gameObject.SetActive(escape && m_nRank == 1);

        // With one character or fewer there is nobody to spectate.
        if (GameUtil.GetAllCharactor().Count <= 1)
        {
            btnView.SetActive(false);
        }
            
        RefreshData();

        if (!float.IsNaN(m_fWorldNumber))
        {
            transform.Find("Scoretips/Text (3)").GetComponent<Text>().text = m_fWorldNumber.ToString() + "%";
            transform.Find("MyMaxWeight/MyMaxWeight/Text").GetComponent<Text>().text = m_nMaxWeight.ToString();
        }
    }

    void Update()
    {
        RollNumber();
        RefreshBtn();
    }

    private void RefreshBtn()
    {
        if (!btnView)
        {
            return;
        }
        // This only ever hides the button; nothing here shows it again.
        if (m_nLeftPlayerCount <= 1)
        {
            btnView.SetActive(false);
        }
    }

    //刷新数据
    void RefreshData()
    {
        // Without the player's own role, no icon or stats are filled and m_pShowScoreText stays
        // null, so RollNumber does nothing.
        if (!UIBattle.instance.m_MyRole)
        {
            return;
        }
        string playerIcon = (string)UIBattle.instance.m_MyRole.m_pRoleCfg["model"];
        GameObject iconPanel = transform.FindChild("player").gameObject;

        // The role config's model value names a child of "player" holding the matching portrait,
        // which slides in from 600 units to the right over 0.8 s.
        GameObject iconImage = iconPanel.transform.FindChild(playerIcon).gameObject;
        iconImage.SetActive(true);
        Vector2 headImageInitPos = new Vector2(600, 0);
        Vector2 headImageEndPos = new Vector2(0, 0);
        DoTweenAnchorPos(iconImage, headImageInitPos, headImageEndPos, 0.8f);

        if (BattleMain.instance.FightMode == eFightMode.MELEE)
        {
            m_nScore = UIBattle.instance.m_MyRole.m_nExp;

            m_pShowScoreText = transform.FindChild("Score/Text").GetComponent<Text>();
            m_pShowScoreText.text = "";

            // A score equal to the best weight also counts as a record.
            bool isRecord = m_nScore >= m_nMaxWeight;
            transform.Find("MyMaxWeight/MyMaxWeight").GetComponent<Animator>().enabled = isRecord;
            var newText = transform.Find("MyMaxWeight/MyMaxWeight/NEWText");
            newText.gameObject.SetActive(isRecord);
            newText.GetComponent<Text>().text = m_nScore.ToString();

            //  金币图标动画设置
            Image  goldImg = transform.FindChild("levelicon/Image").GetComponent<Image>();
            goldImg.gameObject.SetActive(true);
            Vector3 goldImgBegin = new Vector3(4, 4, 4);
            Vector3 goldImgEnd = new Vector3(1, 1, 1);
            DOTweenScale(goldImg.gameObject, goldImgBegin, goldImgEnd, 0.4f);

            //  奖励一
            m_pReward01 = transform.FindChild("reward01").gameObject;
            m_pReward01.SetActive(false);
            m_pShowGoldText = transform.FindChild("reward01/Text").GetComponent<Text>();
        }
        else
        {
            transform.Find("escapeModel/Text_ranking").GetComponent<Text>().text = m_nRank.ToString();
            transform.Find("escapeModel/Text_survivaltime").GetComponent<Text>().text = m_nLiveTime.ToString();
            transform.Find("escapeModel/Text_devour").GetComponent<Text>().text = m_nKillNum.ToString();
        }
    }

    //缩放动画
    void DOTweenScale(GameObject target, Vector3 startScale, Vector3 endScale, float t)
    {
        Transform tempTransform = target.GetComponent<Transform>();
        if (tempTransform != null)
        {
            tempTransform.localScale = startScale;
            // SetUpdate(true) makes the DOTween tween ignore Time.timeScale, so it still plays
            // when time is scaled or paused.
            tempTransform.DOScale(endScale, t).SetUpdate(true);
        }
    }

    //坐标动画
    private Tweener DoTweenAnchorPos(GameObject target, Vector2 startpos, Vector2 endpos, float t)
    {
        RectTransform rtf = target.GetComponent<RectTransform>();
        Tweener ret = null;
        if (rtf != null)
        {
            rtf.anchoredPosition = startpos;
            ret = rtf.DOAnchorPos(endpos, t);
            ret.SetUpdate(true);
        }
        return ret;
    }

    float m_fRollTime = 0f;

    //数字滚入成功
    void RollNumber()
    {
        if (!m_pShowScoreText)
            return;
        // For the first 3 seconds the shown score grows each frame by m_nScore times deltaTime, so
        // it reaches the score in about one second: a score of 1000 at 0.02 s per frame adds 20
        // per frame. The int cast drops small steps: with a score of 40 each step is 0, so the
        // final value appears only after the 3 seconds.
        if (m_fRollTime <= 3)
        {
            m_fRollTime += Time.deltaTime;
            if (m_nShownScore < m_nScore)
            {
                m_nShownScore += (int)(m_nScore * Time.deltaTime);
                m_pShowScoreText.text = (m_nShownScore).ToString();
            }
            // Clamps any overshoot from the last step; with a score of 0 it shows 0 on the first
            // frame.
            if (m_nShownScore >= m_nScore)
            {
                m_nShownScore = m_nScore;
                m_pShowScoreText.text = (m_nShownScore).ToString();
            }
        }
        else
        {
            m_pShowScoreText.text = (m_nScore).ToString();
        }
    }

    void OpenSettlement()
    {
        m_pSettlePanel = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Settlement");
        // Parented to this panel's parent, so it remains after the ranking button destroys this
        // panel.
        m_pSettlePanel.transform.SetParent(transform.parent);
        UIRank rank = m_pSettlePanel.AddComponent<UIRank>();
        rank.RankList = m_pRankList;
        m_pSettlePanel.transform.localPosition = Vector3.zero;
        m_pSettlePanel.transform.localScale = new Vector3(0.97f, 0.95f, 1);
    }
}
