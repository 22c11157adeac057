/*
 * Builds the grade panel under the UI root, wires its back, about and more buttons, and on Start
 * asks the server for the global ranking. The rows are filled only when SetRank is called. SetRank
 * reads GlobalRankMgr's own rank and its top entries. SetMyRank shows either the player's grade
 * block or the noRank marker, and SetRankList fills up to seven rows plus a "me" row, both through
 * SetRankItem. SetRank relies on InitRank having cached m_List and m_MyRank first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class UIGrade : MySingleton<UIGrade>
{
    Transform m_List;
    Transform m_MyRank;
    GameObject m_AboutObj;

    public static void Show()
    {
        GameObject root = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Rank");
        // The component is added to a fresh instance, so its Start runs on a later frame.
        // Assigning transform.parent keeps the world position, which is why local scale and
        // position are reset right after.
        root.AddComponent<UIGrade>();
        root.transform.parent = LuaGameMain.instance.m_UIRoot.transform;
        root.transform.localScale = Vector3.one;
        root.transform.localPosition = Vector3.zero;
    }

    void Start()
    {
        InitRank();
        // Sent after InitRank so the list and myRank transforms are already cached when SetRank
        // needs them.
        NetMsg_Game.SendGlobalRank();
    }

    public void InitRank()
    {
        m_List = transform.Find("list");
        m_MyRank = transform.Find("myRank");
        // Destroying gameObject removes the whole loaded panel root, not only the button.
        UIEventListener.Get(transform.Find("back/Background").gameObject).onClick = (go, data) => { Destroy(gameObject); };
        UIEventListener.Get(transform.Find("aboutrank").gameObject).onClick = (go, data) => { UIAboutRank.Show(); };
        InitList();
    }

    public void HideRankAbout()
    {
        if (m_AboutObj != null)
        {
            GameObject.Destroy(m_AboutObj);
        }
    }

    private void SetMyRank()
    {
        GlobalRank myRank = GlobalRankMgr.m_MyRank;
        // Whether a grade exists is decided from the total score alone. The myRank block and the
        // noRank marker are always switched as an opposite pair.
        if (!GlobalRankMgr.HasGrade(myRank.m_nTotalScore))
        {
            m_MyRank.gameObject.SetActive(false);
            transform.Find("noRank").gameObject.SetActive(true);
        }
        else
        {
            m_MyRank.gameObject.SetActive(true);
            transform.Find("noRank").gameObject.SetActive(false);
            m_MyRank.Find("logo/logoimage").GetComponent<Image>().sprite = myRank.BigIcon;
            m_MyRank.Find("logo/Text1").GetComponent<Text>().text = (string)myRank.m_pCfg["rankName"];
            m_MyRank.Find("logo/Text").GetComponent<Text>().text = myRank.m_nTotalScore + "";
        }
    }


    void InitList()
    {
        Button MoreButton = transform.Find("Morebutton").GetComponent<Button>();
        MoreButton.onClick.AddListener(() =>
        {
            UIGlobalRank.Show();
        });
    }
    
    private void SetRankList()
    {
        var rankList = GlobalRankMgr.GetTop7();
        GlobalRank myRank = GlobalRankMgr.m_MyRank;
        // Rows are children named "1" to "7" under list/List, and row i+1 shows entry i. The loop
        // always runs seven times, so with four entries rows 5 to 7 are hidden.
        for (int i = 0; i < 7; i++)
        {
            Transform target = m_List.Find("List/" + (i + 1).ToString());
            target.gameObject.SetActive(rankList.Count > i);
            if (rankList.Count > i)
            {
                GlobalRank rank = rankList[i];
                SetRankItem(rank, target);
            }
        }
        // The "me" row repeats the same HasGrade test as SetMyRank, so both show or hide together.
        if (!GlobalRankMgr.HasGrade(GlobalRankMgr.m_MyRank.m_nTotalScore))
        {
            m_List.Find("me").gameObject.SetActive(false);
        }
        else
        {
            m_List.Find("me").gameObject.SetActive(true);
            SetRankItem(myRank, m_List.Find("me"));
        }
    }

    void SetRankItem(GlobalRank rank, Transform trans)
    {
        trans.Find("name").GetComponent<Text>().text = rank.m_sRoleName;
        trans.Find("Text").GetComponent<Text>().text = rank.m_nRank.ToString();
        trans.Find("logo/Text").GetComponent<Text>().text = rank.m_nTotalScore + "";
        // Name, rank and score are always written. Only the small icon depends on the player
        // having a grade.
        if (!GlobalRankMgr.HasGrade(rank.m_nTotalScore))
        {
            trans.Find("logo/logoimage").gameObject.SetActive(false);
        }
        else
        {
            trans.Find("logo/logoimage").gameObject.SetActive(true);
            trans.Find("logo/logoimage").GetComponent<Image>().sprite = rank.SmallIcon;
        }
    }

    public void SetRank()
    {
        // Own-grade block first, then the list.
        SetMyRank();
        SetRankList();
    }

    void SetIcon(string name, Transform image)
    {
        Sprite sp = GameUtil.GetSprite(name);
        image.GetComponent<Image>().sprite = sp;
    }
}
