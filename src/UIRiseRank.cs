/*
 * Shows the player's grade after a match. Show loads UI_Dan under the UI root, stores the star
 * change and fills the panel through Init, then leaves it inactive, so Start runs only once it is
 * activated. Init uses the DanUp view when GlobalRankMgr.IsRise is set and the DanIcon view
 * otherwise, then stores the new rank as GlobalRankMgr.m_MyRank. Once active, the panel polls
 * until UIGameover.isShow, moves itself to the front and counts the score up from total minus the
 * star change. Hide destroys it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class UIRiseRank : MySingleton<UIRiseRank>
{
    GameObject oldObj;
    GameObject newObj;

    GlobalRank newRank;

    int m_nStarDelta;

    int scrollingScore;
    Text myScoreText;

    public static UIRiseRank Show(GlobalRank newRank, int starDelta)
    {
        GameObject root = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Dan");
        root.name = "UI_Dan";
        root.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform, false);
        var comp = root.AddComponent<UIRiseRank>();
        // Must be set before Init, because SetRankBase uses it to compute the starting score and
        // the star icons.
        comp.m_nStarDelta = starDelta;
        comp.Init(newRank);
        // Deactivated after Init, so the polling in Start does not begin until the object is
        // shown.
        root.SetActive(false);
        return comp;
    }

    void Init(GlobalRank newRank)
    {
        this.newRank = newRank;

        oldObj = transform.Find("DanIcon").gameObject;
        newObj = transform.Find("DanUp").gameObject;

        // Exactly one of the two views is visible, chosen by IsRise.
        oldObj.SetActive(!GlobalRankMgr.IsRise);
        newObj.SetActive(GlobalRankMgr.IsRise);

        myScoreText = transform.Find("Text/Text").GetComponent<Text>();

        if (GlobalRankMgr.IsRise)
        {
            SetRankBase(newObj.transform, newRank);
            SetNewRank();
            
            SetRankName(newObj.transform, "textbg/NEWText", (string)(newRank.m_pCfg)["rankName"]);
            SetRankName(newObj.transform, "textbg/Text", (string)(newRank.m_pCfg)["rankName"]);

            RankReward newReward = GlobalRankMgr.GetNewReward(newRank.m_RewardList);
        }
        else
        {
            SetRankBase(oldObj.transform, newRank);
            SetRankName(newObj.transform, "textbg/Text", (string)(newRank.m_pCfg)["rankName"]);
        }

        // The global rank is replaced when Show is called, not when the panel becomes visible.
        GlobalRankMgr.m_MyRank = newRank;
    }


    public void Hide()
    {
        GameObject.Destroy(gameObject);
    }

    void Start()
    {
        // First check after 0.01 s, then every 0.02 s, until CheckGameOverUIShow cancels it.
        InvokeRepeating("CheckGameOverUIShow", 0.01f, 0.02f);
    }

    void CheckGameOverUIShow()
    {
        if (UIGameover.isShow)
        {
            // Becoming the last sibling draws the panel above the other children of the same
            // parent.
            transform.SetAsLastSibling();
            CancelInvoke("CheckGameOverUIShow");
            StartCoroutine(ShowRiseStar());
        }
    }

    IEnumerator ShowRiseStar()
    {
        // A delta of zero or less hides AddText and ends the coroutine, so the score stays at its
        // starting value.
        if (m_nStarDelta > 0)
        {
            transform.Find("AddText").gameObject.SetActive(true);
            transform.Find("AddText/Text").GetComponent<Text>().text = m_nStarDelta + "";
        }
        else
        {
            transform.Find("AddText").gameObject.SetActive(false);
            yield break;
        }

        yield return new WaitForSeconds(2);
        // Counts up by one per frame after a 2 s pause. For example, with a total of 120 and a
        // delta of 2 the count starts at 118 and reaches 120 two frames later.
        while (scrollingScore < newRank.m_nTotalScore)
        {
            scrollingScore++;
            myScoreText.text = scrollingScore + "";
            yield return new WaitForEndOfFrame();
        }
    }
    
    void SetNewRank()
    {
        // An empty or missing rewardIcon destroys the reward icon, text and background instead of
        // merely hiding them.
        if (!string.IsNullOrEmpty((string)newRank.m_pCfg["rewardIcon"]))
        {
            newObj.transform.Find("Text").GetComponent<Text>().text = (string)newRank.m_pCfg["rewardText"];
            newRank.RewardPrefab(newObj.transform.Find("iconbg/icon"), newObj.transform.Find("Text").GetComponent<Text>());
            newObj.transform.Find("iconbg").gameObject.SetActive(true);
            newObj.transform.Find("Text").gameObject.SetActive(true);
            newObj.transform.Find("bg").gameObject.SetActive(true);
        }
        else
        {
            GameObject.Destroy(newObj.transform.Find("iconbg").gameObject);
            GameObject.Destroy(newObj.transform.Find("Text").gameObject);
            GameObject.Destroy(newObj.transform.Find("bg").gameObject);
        }
        // The sprite and name are written here as well as by SetRankBase and SetRankName.
        newObj.transform.Find("oldicon/Image").GetComponent<Image>().sprite = newRank.BigIcon;
        newObj.transform.Find("textbg/Text").GetComponent<Text>().text = (string)newRank.m_pCfg["rankName"];
    }

    void SetRankBase(Transform obj, GlobalRank rank)
    {
        //名字
        obj.Find("textbg/Text").GetComponent<Text>().text = (string)rank.m_pCfg["rankName"];
        //等级图标
        obj.Find("icon/Image").GetComponent<Image>().sprite = rank.BigIcon;
        obj.Find("idle/ICONidle").GetComponent<Image>().sprite = rank.BigIcon;
        //总积分
        scrollingScore = rank.m_nTotalScore - m_nStarDelta;
        // The starting value is the total score minus the star change; ShowRiseStar counts up from
        // here.
        myScoreText.text = scrollingScore + "";

        // Star1 shows only for a delta of exactly 1 and Star2 for more than 1. Zero or a negative
        // delta hides both.
        transform.Find("Star1").gameObject.SetActive(m_nStarDelta == 1);
        transform.Find("Star2").gameObject.SetActive(m_nStarDelta > 1);
    }

    void SetRankName(Transform obj, string textPath, string value)
    {
        obj.Find(textPath).GetComponent<Text>().text = value;
    }
}
