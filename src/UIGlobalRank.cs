/*
 * Global ranking window. Show loads the prefab under the UI root and attaches this component.
 * Start fills the player's own row from GlobalRankMgr.m_MyRank, then adds one row per entry of
 * GlobalRankMgr.m_RankList through a coroutine. Each row is a RankingListItem1 prefab with a
 * UIGlobalRankItem that fills itself when given its data.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGlobalRank : MySingleton<UIGlobalRank>
{
    public static UIGlobalRank Show()
    {
        GameObject obj = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_RankingList");
        // Passing false keeps the prefab's local position, rotation and scale under the new
        // parent.
        obj.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform, false);
        return obj.AddComponent<UIGlobalRank>();
    }

    public void Hide()
    {
        Destroy(gameObject);
    }

    void Start()
    {
        transform.Find("back").GetComponent<Button>().onClick.AddListener(() =>
        {
            Hide();
        });
        SetMyRank();
        StartCoroutine(HeavyAddItem());
     
    }

    void SetMyRank()
    {
        GlobalRank myRank = GlobalRankMgr.m_MyRank;
        // If the total score has no grade, the own row is hidden entirely.
        if (!GlobalRankMgr.HasGrade(GlobalRankMgr.m_MyRank.m_nTotalScore))
        {
            transform.Find("RankingItemself").gameObject.SetActive(false);
            return;
        }
        // The own row uses the grade's icon name with "b" appended.
        SetIcon((string)myRank.m_pCfg["icon"] + "b", transform.Find("RankingItemself/logo/logoimage"));
        transform.Find("RankingItemself/Text_playerName").GetComponent<Text>().text = myRank.m_sRoleName;
        transform.Find("RankingItemself/Text_rank").GetComponent<Text>().text = myRank.m_nRank.ToString();
        transform.Find("RankingItemself/logo/Text").GetComponent<Text>().text = myRank.m_nTotalScore + "";
        SetIcon(PureSingleton<LocalDataMgr>.instance.GetString("PlayerIcon"), transform.Find("RankingItemself/icon"));
    }


    /// <summary>
    /// Adds one row and then waits 0.01 s, so a long list is built over many frames instead of in
    /// one.
    /// </summary>
    IEnumerator HeavyAddItem()
    {
        List<GlobalRank> list = GlobalRankMgr.m_RankList;
        for (int i = 0; i < list.Count; i++)
        {
            AddItem(list[i]);
            yield return new WaitForSeconds(0.01f);
        }
    }

    void AddItem(GlobalRank data)
    {
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/UI/RankingListItem1");
        go.transform.SetParent(transform.Find("Scroll View/Viewport/Content"), false);
        UIGlobalRankItem item = go.AddComponent<UIGlobalRankItem>();
        item.Data = data;
    }

    void SetIcon(string name, Transform image)
    {
        Sprite sprite = GameUtil.GetSprite(name);
        image.GetComponent<Image>().sprite = sprite;
    }
}
