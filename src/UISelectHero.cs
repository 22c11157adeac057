/*
 * Role and skin selection before a match, under a countdown. Start wires the back button (leave
 * the room and open UIChooseRole) and the go button, and starts a timer of m_nTotalTime seconds
 * that selects automatically when it runs out. CheckOnRole always shows the first role toggle and
 * shows the others only when they are unlocked by a login reward or a rank reward. Turning a role
 * on rebuilds its skin items through InitSkin, and each skin toggle swaps the preview model.
 * SelectHero reads the toggles that are on and sends the choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class UISelectHero : MySingleton<UISelectHero>
{
    private UnityEngine.UI.Text m_pTextRecordTime;

    // 总时间
    uint m_nTotalTime = 10;

    /// <summary>
    /// Set only after a choice is sent; both the go button and the timer's end check it, so at most
    /// one choice goes out.
    /// </summary>
    private bool m_bHasSelectHero = false;

    List<UISkinItem> skinList = new List<UISkinItem>();


    public static void Show()
    {
        GameObject root = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_SelectHero");
        root.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform, false);
        root.AddComponent<UISelectHero>();
    }

    void Start()
    {
        UIEventListener.Get(transform.Find("back").gameObject).onClick = (go, data) =>
        {
            NetMsg_Game.SendLeaveRoom();
            GameObject root = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_ChooseRole");
            root.transform.SetParent(transform.parent, false);
            root.AddComponent<UIChooseRole>();
            Destroy(gameObject);
        };
        UIEventListener.Get(transform.Find("go").gameObject).onClick = (go, data) =>
        {
            if (!m_bHasSelectHero)
            {
                SelectHero();
            }
        };

        m_pTextRecordTime = transform.Find("CountDown/Text").GetComponent<UnityEngine.UI.Text>();
        m_pTextRecordTime.text = m_nTotalTime.ToString();
        // The tick callback writes the remaining time. On completion the text is forced to "0",
        // its Animator stops, and a hero is picked if none was sent yet.
        TimerManager.GetTimer(m_pTextRecordTime.gameObject).StartTimer(m_nTotalTime, (time) =>
        {
            m_pTextRecordTime.text = time.ToString();
        }, () =>
        {
            m_pTextRecordTime.text = "0";
            m_pTextRecordTime.GetComponent<Animator>().enabled = false;
            if (!m_bHasSelectHero)
            {
                SelectHero();
            }
        });

        CheckOnRole();
    }

    void CheckOnRole()
    {
        GlobalRank myRank = GlobalRankMgr.m_MyRank;

        Toggle[] toggles = transform.Find("Role").GetComponentsInChildren<Toggle>();
        string[] loginReward = GetLoginReward();
        for (int i = 0; i < toggles.Length; i++)
        {
            var toggle = toggles[i];
            // The role id is the first two characters of the id text, so an id text of "1203"
            // gives role 12. SelectHero applies the same rule when matching skins.
            int roleId = int.Parse(toggle.transform.Find("id").GetComponent<UnityEngine.UI.Text>().text.Substring(0,2));
            toggle.onValueChanged.AddListener((value) =>
            {
                // The listener checks isOn, so a toggle being switched off does not rebuild the
                // skins.
                if(toggle.isOn){
                    InitSkin(roleId);
                }
            });
            // The lock marker is hidden for every role.
            toggle.transform.Find("lock").gameObject.SetActive(false);
            if (i == 0)
            {
                toggle.gameObject.SetActive(true);
                toggle.isOn = true;
                InitSkin(roleId);
            }
            else
            {
                // A role is unlocked if its id appears in the login reward list, or failing that
                // if the rank grants a NewRole reward for it. index serves only as a shown or
                // hidden flag.
                int index = Array.IndexOf(loginReward, roleId.ToString());
                if(index == -1){
                    bool hasReward = GlobalRankMgr.MyRankHasReward(new RankReward(eRankRewardType.NewRole, roleId));
                    index = hasReward ? 0 : -1;
                }
                toggle.gameObject.SetActive(index != -1);
            }
        }
    }

    string[] GetLoginReward()
    {
        // GetLoginReward returns no ids when the LoginReward key is missing or when any entry of
        // OpenLoginRewardView equals "1".
        if (!PlayerPrefs.HasKey("LoginReward"))
        {
            return new string[]{};
        }

        var values = PureSingleton<LocalDataMgr>.instance.GetString("OpenLoginRewardView").Split(',');
        var item = Array.Find(values,(f)=>{
            return f == "1";
        });
        if (item == "1")
        {
            return new string[]{};
        }

        var rewardIdArr = PureSingleton<LocalDataMgr>.instance.GetString("LoginReward").Split(',');
        string roleIds = string.Empty;
        // Each non-empty reward id is mapped to its config "reward" value and joined with commas.
        // For example, "3,5," skips the trailing empty entry, and rewards "11" and "12" give
        // "11,12," before the last comma is trimmed.
        for (var i = 0; i < rewardIdArr.Length; i++)
        {
            if (rewardIdArr[i] == string.Empty)
                continue;
            JsonData data = GameUtil.GetLoginRewardCfg(int.Parse(rewardIdArr[i]));
            roleIds += (string)data["reward"] + ",";
        }

        if (roleIds.Length > 0)
            roleIds = roleIds.Substring(0,roleIds.Length-1);

        // With no ids, splitting "" yields a single empty string, which matches no role id.
        return roleIds.Split(',');
    }

    void SelectHero()
    {
        int nTemplateId = -1;
        int skinId = -1;
        Toggle[] toggles = transform.Find("Role").GetComponentsInChildren<Toggle>();
        foreach (var elem in toggles)
        {
            Transform id = elem.transform.Find("id");
            if (elem.isOn && id)
            {
                // The full id text is the template id, and only its first two digits are compared
                // with the skin's roleType. If no role toggle is on, the id stays -1.
                nTemplateId = int.Parse(id.GetComponent<UnityEngine.UI.Text>().text);
                break;
            }
        }
        Toggle[] skinToggles = transform.Find("Skin").GetComponentsInChildren<Toggle>();
        foreach (var elem in skinToggles)
        {
            UISkinItem skinItem = elem.GetComponent<UISkinItem>();
            if (elem.isOn && (int)skinItem.Data["roleType"] == int.Parse(nTemplateId.ToString().Substring(0, 2)))
            {
                skinId = skinItem.skinId;
                break;
            }
        }

        // An invalid id shows the message box and is not sent.
        if (nTemplateId <= 0)
        {
            GameUtil.ShowMsgBox("TemplateID:" + nTemplateId + " 格式错误", "提示", "", "确定");
            return;
        }

        // Sends the role id, the template id, the stored player name and the skin id.
        NetMsg_Game.SendChooseRole(UIBattle.instance.m_nRoleId, nTemplateId, PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"),skinId);
        m_bHasSelectHero = true;

        GameUtil.OnPlayerEvent("5");
    }

    void InitSkin(int roleId)
    {
        Transform parent = transform.Find("Skin");
        Transform modelCon = transform.Find("roleBody/model");
        // Clears the previous role's skin items before building the new set.
        GameUtil.DestroyAllChild(parent);
        skinList.Clear();

        List<JsonData> pSkinList = new List<JsonData>();
        for (int i = 0; i < GameUtil.m_pSkinCfg.Count; i++)
        {
            var skinData = GameUtil.m_pSkinCfg[i];
            if ((int)skinData["roleType"] == roleId)
            {
                pSkinList.Add(skinData);
            }
        }

        for (var i = 0; i < pSkinList.Count; i++)
        {
            JsonData skinCfg = pSkinList[i];
            var skin = AssetMgr.instance.LoadInstance("Prefabs/UI/skinItem");
            skin.transform.SetParent(parent,false);
            // Items are stacked downward 140 units apart, so the third item sits at y = -280.
            skin.transform.localPosition = new Vector3(0,-140*i,0);
            var skinItem = skin.AddComponent<UISkinItem>();
            skinItem.Data = skinCfg;
            skinItem.SetGroup(parent);
            skinList.Add(skinItem);
            skin.GetComponent<Toggle>().onValueChanged.AddListener((isOn)=>{
                skinItem.Selected(isOn);
                if(isOn){
                    GameUtil.DestroyAllChild(modelCon);
                    string path = "Prefabs/Role/"+(string)skinItem.Data["prefabs"];
                    // The selected skin's "prefabs" value names the model under Prefabs/Role, and
                    // it replaces the current preview.
                    var obj = AssetMgr.instance.LoadInstance(path);
                    var rd = obj.GetComponent<Rigidbody>();
                    if (rd != null){
                        // Removing the Rigidbody keeps physics from moving the preview model.
                        GameObject.Destroy(rd);
                    }
                    obj.transform.SetParent(modelCon,false);
                    transform.Find("roleBody/Text").GetComponent<Text>().text = (string)skinItem.Data["skinName"];
                }

            });
            
            // Set after the listener is attached, so a skin that is both active and unlocked loads
            // its preview model right away.
            skin.GetComponent<Toggle>().isOn = (skinItem.m_bIsActive && skinItem.m_bIsUnLock);
            
        }
    }
}
