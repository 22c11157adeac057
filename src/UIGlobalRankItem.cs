/*
 * One row of the global ranking list, filled entirely by the Data setter, which needs the
 * component to already sit on a row prefab with the expected children.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGlobalRankItem : MonoBehaviour
{
    GlobalRank data;

    public GlobalRank Data
    {
        get { return data; }
        set
        {
            data = value;
            string icon = string.Empty;
            // Only the player's own entry, matched by GUID, shows the stored player icon; the
            // others get a random icon from 0_s to 3_s, because Random.Range with ints excludes
            // the upper bound.
            if (data.m_GUID == GlobalRankMgr.m_MyRank.m_GUID)
            {
                icon = PureSingleton<LocalDataMgr>.instance.GetString("PlayerIcon");
            }
            else
            {
                icon = "Prefabs/Icon/" + UnityEngine.Random.Range(0, 4) + "_s";
            }
            SetIcon(icon, transform.Find("icon"));

            Transform rankText = transform.Find("Text_rank");
            // Ranks below 4 show a medal sprite with empty text: rank 2 uses SettlementNO2, while
            // rank 4 shows the number.
            bool showMedal = data.m_nRank < 4;
            if (showMedal)
            {
                SetIcon("Prefabs/Icon/SettlementNO" + data.m_nRank, rankText.Find("Image"));
            }
            rankText.Find("Image").gameObject.SetActive(showMedal);
            rankText.GetComponent<Text>().text = showMedal ? string.Empty : data.m_nRank.ToString();

            transform.Find("Text_playerName").GetComponent<Text>().text = data.m_sRoleName;
            transform.Find("logo/Text").GetComponent<Text>().text = data.m_nTotalScore + "";
            transform.Find("logo/logoimage").GetComponent<Image>().sprite = data.SmallIcon;
        }
    }

    void SetIcon(string name, Transform image)
    {
        Sprite sprite = GameUtil.GetSprite(name);
        image.GetComponent<Image>().sprite = sprite;
    }
}
