/*
 * Drives one entry in a skin list. Assigning Data from a JSON record decides whether the skin is
 * shown and whether it can be picked, then fills in its icon and name and syncs the in-use marker
 * with the toggle. SetGroup joins the toggle to a ToggleGroup, and Selected shows or hides the
 * in-use text.
 */
using DG.Tweening;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//皮肤item
public class UISkinItem : MonoBehaviour
{
    JsonData data;
    public JsonData Data
    {
        get { return data; }
        set
        {
            data = value;
            // The casts here and below expect id and isBaseSkin as ints and icon and skinName as
            // strings in the record.
            skinId = (int)data["id"];
            RankReward rankReward = new RankReward(eRankRewardType.NewSkin, (int)data["id"]);
            //处于解锁状态（已完成排行榜解锁任务）||处于可用状态（基础皮肤）
            m_bIsActive = GlobalRankMgr.MyRankHasReward(rankReward) || (int)data["isBaseSkin"] == 1;
            // A skin starts out unlocked; only an active skin that matches an entry in the saved
            // time list can be locked again.
            m_bIsUnLock = true;
            if (m_bIsActive)
            {
                // AddRankRewardTime is a comma-separated list of entries with three parts joined
                // by underscores. Empty entries and entries whose second part is 0 are skipped.
                // The first entry whose first part equals rankReward.reward decides the lock from
                // the date in its third part. Example: an entry dated today gives 0 days, so the
                // skin stays locked until at least one whole day has passed.
                string[] rewardTimes= PureSingleton<LocalDataMgr>.instance.GetString("AddRankRewardTime").Split(',');
                for(int i=0;i<rewardTimes.Length;i++)//保存领取的时间
                {
                    string[] parts = rewardTimes[i].Split('_');
                    if (rewardTimes[i]==string.Empty || int.Parse(parts[1]) == 0)
                    {
                        continue;
                    }
                    int type= int.Parse(rewardTimes[i].Split('_')[0]);
                    if (type == rankReward.reward)
                    {
                        DateTime time = Convert.ToDateTime(rewardTimes[i].Split('_')[2]);
                        double day = DateTime.Today.Subtract(time).TotalDays;
                        m_bIsUnLock = day >= 1;
                        break;
                    }
                }
            }            
            transform.Find("Lock").gameObject.SetActive(!m_bIsUnLock);
            GetComponent<Toggle>().enabled = m_bIsUnLock;
            Sprite skinIcon = GameUtil.GetSprite((string)data["icon"]);
            transform.Find("Skinpic").GetComponent<Image>().sprite = skinIcon;
            transform.Find("Text").GetComponent<Text>().text = (string)data["skinName"];
            // This later assignment overrides the one above, so the toggle works only for a skin
            // that is both active and unlocked.
            GetComponent<Toggle>().enabled = m_bIsActive && m_bIsUnLock;
            Selected(GetComponent<Toggle>().isOn);
            // Inactive skins are hidden entirely, so their lock state never shows.
            gameObject.SetActive(m_bIsActive);
        }
    }
    public bool m_bIsUnLock { get; private set; }
    public bool m_bIsActive { get; private set; }
    public int skinId { get; private set; }
    public void SetGroup(Transform group)
    {
        transform.GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
    }
    public void Selected(bool isOn)
    {        
        transform.Find("use/useText").gameObject.SetActive(isOn);
    }
}
