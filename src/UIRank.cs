/*
 * Shows the end-of-match ranking. Assigning RankList stores the list and immediately builds one
 * RankingItem prefab per entry under the scroll view content. Each item gets a name, score, kill
 * count, role name, an alternating background and a randomly drawn icon. The entry flagged
 * isMainRole is also copied into the fixed RankingItemself row. The shown rank comes from the list
 * position, not from nRank, and the top three are shown as SettlementNO images. Start clears all
 * players and wires the exit button back to the main hall.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;

#region 排行榜信息
/// <summary>
/// Plain record for one ranking row, filled by the caller before RankList is set.
/// </summary>
public class tagRankData
{
    public string name;             //玩家昵称
    public int nKillNum;            //击杀数量
    public int nRank;               //排名
    public int exp;                 //经验
    public bool isMainRole;         //是否主角
    public int profession;          //玩家职业
    public string roleName;
}
#endregion

public class UIRank : MonoBehaviour
{
    //排行列表
    List<tagRankData> m_pRankList = new List<tagRankData>();
    /// <summary>
    /// Write-only: setting it is what triggers ShowRankList, so the list order must already be the
    /// ranking order.
    /// </summary>
    public List<tagRankData> RankList
    {
        set
        {
            m_pRankList = value;
            ShowRankList();
        }
    }

    void Start()
    {       
        GameUtil.OnPlayerEvent("6");

        // Runs when the panel starts, before any exit click, so players are cleared as soon as the
        // ranking opens.
        MySingleton<PlayerMgr>.instance.ClearAllPlayer();

        UIEventListener.Get(transform.Find("exit").gameObject).onClick = (go, data) =>
        {
            // Destroy takes effect at the end of the frame, so ReturnToMainHall still runs after
            // it.
            Destroy(gameObject);
            GameUtil.ReturnToMainHall();
        };
    }

    /// <summary>
    /// 显示排行列表
    /// </summary>
    private void ShowRankList()
    {
        // An empty list leaves both the scroll content and the self row untouched.
        if (m_pRankList.Count <= 0)
            return;

        Transform target = transform.Find("Scroll View/Viewport/Content");

        for (int i = 0; i < m_pRankList.Count; i++)
        {
            tagRankData data = m_pRankList[i];

            Transform item = AssetMgr.instance.LoadInstance("Prefabs/UI/RankingItem").transform;
            // SetParent keeps world position by default, so the scale is reset to one afterwards.
            item.SetParent(target);
            item.localScale = Vector3.one;

            //我的排名
            GameObject rankObj = item.transform.Find("Text_rank").gameObject;
            // The 0-based position i is the rank: index 0 is shown as first place.
            ShowRankImageOrText(i, rankObj);

            //角色名字
            item.Find("Text_playerName").GetComponent<Text>().text = data.name;

            //角色头像
            item.Find("icon").GetComponent<Image>().overrideSprite = AssetMgr.instance.LoadRes("Prefabs/Icon/" + UnityEngine.Random.Range(0, 3) + "_s", typeof(Sprite)) as Sprite;

            //总经验
            item.Find("Text_score").GetComponent<Text>().text = data.exp + "";

            //背景图
            Sprite pSprite1 = AssetMgr.instance.LoadRes("Prefabs/Icon/Settlementbg01", typeof(Sprite)) as Sprite;
            Sprite pSprite2 = AssetMgr.instance.LoadRes("Prefabs/Icon/Settlementbg02", typeof(Sprite)) as Sprite;
            // Even rows get Settlementbg01 and odd rows Settlementbg02; both sprites are loaded on
            // every iteration.
            item.Find("bg").GetComponent<Image>().overrideSprite = i % 2 == 0 ? pSprite1 : pSprite2;

            //击杀数量
            item.Find("Text_killnumber").GetComponent<Text>().text = data.nKillNum + "";

            //人物名字
            item.Find("Text_fishName").GetComponent<Text>().text = data.roleName;

            // The self row takes its role name from UIBattle's role config rather than
            // data.roleName. It draws its own random icon, which can differ from the icon of the
            // same player's list item.
            if (m_pRankList[i].isMainRole)
            {
                GameObject selfRankObj = transform.Find("RankingItemself/Text_rank").gameObject;
                ShowRankImageOrText(i, selfRankObj);
                transform.Find("RankingItemself/Text_fishName").GetComponent<Text>().text = (string)UIBattle.instance.m_MyRole.m_pRoleCfg["name"];
                transform.Find("RankingItemself/Text_playerName").GetComponent<Text>().text = data.name;
                transform.Find("RankingItemself/icon").GetComponent<Image>().overrideSprite = AssetMgr.instance.LoadRes("Prefabs/Icon/" + UnityEngine.Random.Range(0, 3) + "_s", typeof(Sprite)) as Sprite;
                transform.Find("RankingItemself/Text_score").GetComponent<Text>().text = data.exp + "";
                //击杀
                transform.Find("RankingItemself/Text_killnumber").GetComponent<Text>().text = data.nKillNum + "";
            }
        }
    }

    /// <summary>
    /// 根据名词展示图片或者数字
    /// </summary>
    /// <param name="rank">名词</param>
    /// <param name="rankObj">名词对象</param>
    private void ShowRankImageOrText(int rank, GameObject rankObj)
    {
        Text rank_text = rankObj.transform.GetComponent<UnityEngine.UI.Text>();
        Image rank_image = rankObj.transform.Find("Image").GetComponent<Image>();

        //展示数字
        if (rank > 2)
        {
            rank_text.text = (rank + 1) + "";
            rank_image.gameObject.SetActive(false);
        }
        //展示图片
        else
        {
            rank_text.text = "";
            rank_image.gameObject.SetActive(true);
            // Indices 0, 1 and 2 map to SettlementNO1, 2 and 3. Only a negative index would leave
            // the sprite null.
            Sprite rank_sprite = null;
            if (rank == 0)
            {
                rank_sprite = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO1", typeof(Sprite)) as Sprite;
            }
            else if (rank == 1)
            {
                rank_sprite = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO2", typeof(Sprite)) as Sprite;
            }
            else if (rank == 2)
            {
                rank_sprite = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO3", typeof(Sprite)) as Sprite;
            }

            rank_image.sprite = rank_sprite;
        }
    }
}
