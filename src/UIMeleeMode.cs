/*
 * Drives the melee-mode battle HUD. Start caches the start animation, the score text and eleven
 * ranking texts. Update copies the own role's m_nExp into the score every frame. RefreshRankList
 * rewrites the top ten rows and the player's own row from a dictionary keyed by 1-based rank. The
 * top three places get blank padding instead of a number, and the own row also shows a
 * SettlementNO sprite for them. Lower places are written as a number followed by the name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 大乱斗模式UI
/// </summary>
public class UIMeleeMode : MonoBehaviour, IUIFightMode
{
    //排行
    private UnityEngine.UI.Text[] m_pRankTextList;
    //玩家自己排名
    private UnityEngine.UI.Text m_pMyRankText;
    //积分
    private UnityEngine.UI.Text m_pScoreText;
    //动画组件
    private Transform m_pAnimator;

    void Start()
    {
        m_pAnimator = transform.Find("GameStar");
        // Transform.Find matches names exactly, so the leading spaces must stay as they appear in
        // the prefab.
        m_pScoreText = transform.Find(" scorebg/Text_ score").GetComponent<UnityEngine.UI.Text>();
        InitRankList();
    }

    void Update()
    {
        // The UnityEngine.Object bool test is false both when no role is set and when it has been
        // destroyed.
        if (UIBattle.instance.m_MyRole)
            m_pScoreText.text = UIBattle.instance.m_MyRole.m_nExp.ToString();
    }

    /// <summary>
    /// 初始化排行
    /// </summary>
    private void InitRankList()
    {
        //初始化10名排行
        m_pRankTextList = new Text[10];

        Transform parent = transform.Find("ranking");
        for (int i = 0; i < m_pRankTextList.Length; i++)
        {
            // `i + 1 + ""` adds first and then concatenates, so the children are named "1" to
            // "10"; child "11" is the own row.
            m_pRankTextList[i] = parent.Find(i + 1 + "").GetComponent<UnityEngine.UI.Text>();
            m_pRankTextList[i].text = "";
        }

        m_pMyRankText = parent.Find(11 + "").GetComponent<UnityEngine.UI.Text>();
        m_pMyRankText.text = "";
    }

    public void RefreshRankList(Dictionary<int, Charactor2D> rankList, int myRank)
    {
        if (!UIBattle.instance.m_MyRole)
            return;

        for (int i = 0; i < 10; ++i)
        {
            // Keys are 1-based ranks, and a missing rank clears its row. A present but null or
            // destroyed entry shows the placeholder name instead.
            if (rankList.ContainsKey(i + 1))
            {
                RankListRule(i, m_pRankTextList[i], rankList[i + 1] ? rankList[i + 1].GetName() : "神秘玩家");
            }
            else
            {
                m_pRankTextList[i].text = "";
            }

            // myRank arrives 1-based and is turned into the 0-based index that MyRankRule expects.
            MyRankRule(myRank - 1, UIBattle.instance.m_MyRole.GetName());
        }
    }

    /// <summary>
    /// 玩家列表排行规则
    /// </summary>
    private void RankListRule(int rank, UnityEngine.UI.Text rankText, string name)
    {
        string str;
        // rank is a 0-based index. Index 2 (third place) gives five spaces before the name. Index
        // 3 gives "4" plus three spaces; the extra space for indices below 9 lines single digits
        // up with two-digit ones. Index 9 gives "10" plus two spaces.
        if (rank > 2)
        {
            str = rank + 1 + "  ";
            if (rank < 9)
                str += " ";
        }
        else
        {
            str = "     ";
        }
        str += name;
        rankText.text = str;

        // When the row has a child, its first child is turned on whatever the rank.
        if (rankText.transform.childCount > 0)
            rankText.transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// 我自己的排行规则
    /// </summary>
    private void MyRankRule(int rank, string name)
    {
        Image numImage = m_pMyRankText.transform.Find("Image").GetComponent<UnityEngine.UI.Image>();
        if (rank > 2)
        {
            numImage.gameObject.SetActive(false);
            string str = rank + 1 + "  ";
            if (rank < 9)
                str += " ";
            str += name;
            m_pMyRankText.text = str;
        }
        else
        {
            m_pMyRankText.text = "     " + name;
            numImage.gameObject.SetActive(true);
            // Index 0 to 2 loads SettlementNO1 to SettlementNO3.
            var sp = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO" + (rank + 1), typeof(Sprite)) as Sprite;
            numImage.sprite = sp;
        }
    }

    public void OnStartGame()
    {
        // Only activates the GameStar object found in Start.
        m_pAnimator.gameObject.SetActive(true);
    }

    public void RefreshPlayerInfo(int weight, int killNum, int playerCount)
    {

    }

    public void ShowPollutiHurtEffect()
    {

    }
}
