/*
 * Keeps the player's own rank and the rank list in static fields, with helpers for the top seven,
 * rewards and tier rises. GlobalRank parses a reward string of type_value pairs and finds its tier
 * in GameUtil.m_pRankCfg from the total score. That tier supplies the icons, the reward display
 * and the stars needed to rise. Both CheckRise and the tier lookup treat a tier's totalStars as
 * the score at which that tier begins.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;
using LitJson;

public class GlobalRankMgr
{
    /// <summary>
    /// Built once, when the class is first used, from GlobalData's GUID, with rank 1, score 0 and
    /// no rewards.
    /// </summary>
    public static GlobalRank m_MyRank = new GlobalRank(1, 0, "游客" + PureSingleton<GlobalData>.instance.m_nGUID, String.Empty, PureSingleton<GlobalData>.instance.m_nGUID);
    public static List<GlobalRank> m_RankList = new List<GlobalRank>();
    public static bool IsRise;

    /// <summary>
    /// Only the first seven list entries are read, and of those only ranks up to 7 are kept, then
    /// sorted ascending; entries ranked 3, 1 and 9 give 1 and 3.
    /// </summary>
    public static List<GlobalRank> GetTop7()
    {
        List<GlobalRank> top7 = new List<GlobalRank>();
        int count = 7;
        for(int i=0;i<count;i++)
        {
            if(m_RankList.Count>i)
            {
                if(m_RankList[i].m_nRank <= count)
                {
                    top7.Add(m_RankList[i]);
                }
            }
        }

        top7.Sort((a, b) =>
        {
            return a.m_nRank - b.m_nRank;
        });

        return top7;   
    }

    public static bool MyRankHasReward(RankReward reward)
    {
        if (m_MyRank == null) 
        {
            return false;
        }
        RankReward value = m_MyRank.m_RewardList.Find(r=>reward.type == r.type&&reward.reward == r.reward);
        if (value == null)
        {
            return false;
        }
        return true;
    }

    public static bool MyRankHasReward()
    {
        if (m_MyRank == null) 
        {
            return false;
        }
        return m_MyRank.m_RewardList.Count > 0;
    }

    public static void SetMyInListName(string name)
    {
        // Only the first entry with the own GUID is renamed; without one nothing changes.
        GlobalRank find = m_RankList.Find(r=>r.m_GUID == m_MyRank.m_GUID);
        if (find != null) 
        {
            find.m_sRoleName = name;
        }
    }

    /// <summary>
    /// Returns the first reward in list that the own rank doesn't hold yet, matched on type and
    /// value, or null when all are held or list is empty.
    /// </summary>
    public static RankReward GetNewReward(List<RankReward> list)
    {
        for (int i = 0; i < list.Count; i++) 
        {
            RankReward list_reward = list [i];
            RankReward reward = m_MyRank.m_RewardList.Find (r => 
            {
                    return list_reward.reward == r.reward && list_reward.type == r.type;
            });

            if (reward == null)
            {
                return list_reward;
            }
        }

        return null;
    }

    public static bool HasGrade(int totalScore)
    {
        // True once the score reaches the totalStars of the config entry keyed "1".
        return totalScore >= (int)GameUtil.m_pRankCfg["1"]["totalStars"]; 
    }

    public static bool CheckRise(GlobalRank rank , int scoreDelta)
    {
        if (scoreDelta <= 0) 
        {
            return false;
        }
        if(rank.m_pCfg == null) {
            return false;
        }
        int inCfgScore = (int)rank.m_pCfg["totalStars"];
        // A rise means the score before this gain was below the current tier's start. With
        // totalStars 100 and a total of 105, a gain of 10 (from 95) is a rise, and a gain of 3
        // (from 102) isn't.
        return rank.m_nTotalScore - scoreDelta < inCfgScore;
    }
}

public class GlobalRank
{
    public GlobalRank(int rank, int score, string name   , string reward , long guid)
    {
        m_nRank = rank;
        m_nTotalScore = score;
        m_sRoleName = name;

        m_GUID = guid;

        m_RewardList = new List<RankReward>();

        // Reward text like "2_7,3_1," yields (2, 7) and (3, 1). Empty pieces, such as the one
        // after a trailing comma, are skipped, and a piece not of the form number_number throws.
        if(reward != null && reward != String.Empty)
        {
            string[] rewardsStr = reward.Split(new char[] { ',' });
            for(int i=0;i<rewardsStr.Length;i++)
            {
                if(rewardsStr[i] == String.Empty)
                {
                    continue;
                }
                eRankRewardType type = (eRankRewardType)int.Parse(rewardsStr[i].Split(new char[] { '_' })[0]);
                int value = int.Parse(rewardsStr[i].Split(new char[] { '_' })[1]);
                m_RewardList.Add(new RankReward(type, value));
            }
        }


        // Tiers are walked from the last index down, and the lookup relies on totalStars rising
        // with the index. With totalStars 5, 10 and 30, a score of 15 gets tier 1 and 40 gets tier
        // 2. A score of 3 gets no tier, and RiseNeedScore and nTemplateId become -1.
        int count = GameUtil.m_pRankCfg.Count - 1;

        for (int i = count; i >= 0; i--)
        {
            JsonData upperCfg = GameUtil.m_pRankCfg[i];
            int upperNeedScore = (int)upperCfg["totalStars"];

            if (score < upperNeedScore && i == 0)
            {
                m_pCfg = null;
                RiseNeedScore = -1;
                nTemplateId = -1;
                break;
            }
            if (score >= upperNeedScore && i == count)
            {
                m_pCfg = upperCfg;
                RiseNeedScore = (int)m_pCfg["curStars"];
                nTemplateId = (int)m_pCfg["id"];
                break;
            }

            JsonData lowerCfg = GameUtil.m_pRankCfg[i-1];
            int lowerNeedScore = (int)lowerCfg["totalStars"];
            if (score < upperNeedScore && score >= lowerNeedScore)
            {
                m_pCfg = lowerCfg;
                RiseNeedScore = (int)m_pCfg["curStars"];
                nTemplateId = (int)m_pCfg["id"];

                break;
            }
        }
    }

    /// <summary>
    /// Both icons use the tier's icon name with a b or s suffix; there is no icon without a tier.
    /// </summary>
    public Sprite BigIcon
    {
        get
        {
            if(m_pCfg == null) {
                return null;
            }
            return GameUtil.GetSprite((string)m_pCfg["icon"] + "b");
        }
    }

    public Sprite SmallIcon
    {
        get
        {
            if(m_pCfg == null) {
                return null;
            }
            return GameUtil.GetSprite((string)m_pCfg["icon"] + "s");
        }
    } 

    /// <summary>
    /// Shows the last reward in the list. For a NewSkin reward, the skin id is appended to the icon
    /// path and the skin's name to the text. An empty reward list or no tier throws into the catch,
    /// which only logs.
    /// </summary>
    public void RewardPrefab(Transform parent , Text text)
    {
        try 
        {
            RankReward reward = m_RewardList[m_RewardList.Count - 1];
            string str=(string)m_pCfg["rewardIcon"];
            
            string iconName = reward.type == eRankRewardType.NewSkin ? str + reward.reward : str;
         
            GameObject rewardIcon = AssetMgr.instance.LoadInstance(iconName);
            rewardIcon.transform.SetParent(parent , false);

            string iconText = (string)m_pCfg["rewardText"];
            if (reward.type == eRankRewardType.NewSkin)
            {
                JsonData skinCfg = GameUtil.m_pSkinCfg[reward.reward.ToString()];
                iconText += skinCfg["skinName"];
            }
           
            text.text = iconText;
        }
        catch(Exception ex)
        {
            Debug.Log(ex.StackTrace);
            Debug.Log("奖励加载不到");
        }
    }

    public int m_nRank { get; private set; }
    public int m_nTotalScore { get; private set; }
    public List<RankReward> m_RewardList {get;private set;}
    public int nTemplateId {get;private set;}
    public long m_GUID { get; private set; }
    public int RiseNeedScore { get; private set; }

    /// <summary>
    /// A plain field, unlike the others, so SetMyInListName can rename a listed entry.
    /// </summary>
    public string m_sRoleName;
    public JsonData m_pCfg { get; private set; }
}

public class RankReward
{
    public RankReward(eRankRewardType type,int reward)
    {
        this.type = type;
        this.reward = reward;
    }
    public eRankRewardType type{get;private set;}
    public int reward { get; private set; }
}
