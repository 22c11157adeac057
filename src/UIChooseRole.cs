/*
 * Lobby screen for naming the player and starting a match. Start restores or generates the player
 * name, and InitName shows the role name, icon and id. Start also wires the reward, tips,
 * feedback, rank, notice and rename buttons, and binds both mode buttons to OnClickStartGame. That
 * handler rejects names in the invalid list, saves the name and requests a match;
 * OnMatchRoomComplete then opens hero selection and destroys this screen. While the screen is
 * enabled, the battle UI is hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 选择角色界面
/// </summary>
public class UIChooseRole : MySingleton<UIChooseRole>
{
    private InputField m_PlayerName;
    [SerializeField]
    private GameObject m_pUIAbout;
    private Text m_pMatchText;
    private int m_nMatchTime;
    private Transform m_pLoginTipEffect;
    private GameObject m_pInvailTip;
    public bool m_bEnableBarrage = true;
    private Transform m_pMask;

    void Start()
    {
        // The mask starts at the back. OnClickStartGame brings it to the front to block clicks
        // during the button animation and sends it back only if the name is rejected.
        m_pMask = transform.Find("mask");
        m_pMask.SetAsFirstSibling();
        GameUtil.OnPlayerEvent("3");
        m_PlayerName = transform.Find("gamestar/name/Input_Name").GetComponent<InputField>();

        if (PlayerPrefs.HasKey("PlayerName"))
        {
            m_PlayerName.text = PureSingleton<LocalDataMgr>.instance.GetString("PlayerName");
        }
        else
        {
            // With no saved name, one random left half and one random right half of the name table
            // are joined and saved. Each index is drawn separately from 0 to Count-1.
            int randomIndex = UnityEngine.Random.Range(0, GameUtil.m_pMonster_NameCfg.Count);
            string name1 = (string)GameUtil.m_pMonster_NameCfg[randomIndex]["liftname"];
            randomIndex = UnityEngine.Random.Range(0, GameUtil.m_pMonster_NameCfg.Count);
            string name2 = (string)GameUtil.m_pMonster_NameCfg[randomIndex]["rightname"];

            m_PlayerName.text = name1 + name2;
            PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", m_PlayerName.text);
        }
        m_pInvailTip = transform.Find("gamestar/name/Text").gameObject;
        m_pInvailTip.SetActive(false);

        this.m_pMatchText = this.transform.Find("gamestar/go/MatchingText").GetComponent<Text>();
        this.m_pLoginTipEffect = this.transform.Find("AboutLoginReward/effect");
        // The reward hint effect stays visible until the reward button is first clicked, which
        // sets HasOpenLoginRewardUI.
        this.m_pLoginTipEffect.gameObject.SetActive(!PlayerPrefs.HasKey("HasOpenLoginRewardUI"));
        UIEventListener.Get(transform.Find("AboutLoginReward/bg").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            PlayerPrefs.SetInt("HasOpenLoginRewardUI", 1);
            m_pLoginTipEffect.gameObject.SetActive(false);
            AppFacade.instance.SendNotification("CMD_SHOW_UI_LOGIN_REWARD");
        };
        UIEventListener.Get(transform.Find("AboutBattle").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            AppFacade.instance.SendNotification("CMD_SHOW_UI_GAME_TIPS");
        };

        UIEventListener.Get(transform.Find("feedback").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            UIFeedback.Show();
        };

        UIEventListener.Get(transform.Find("Rank").gameObject).onClick = (GameObject go, PointerEventData data) =>
        {
            UIGrade.Show();
        };

        UIEventListener.Get(transform.Find("Notice").gameObject).onClick = (GameObject go, PointerEventData data) => 
        {
            AppFacade.instance.SendNotification("CMD_NOTICE_SHOW", 0);
        };

        OpenNotice();
        InitName();
        // The battle-royale button reacts on click and the melee button on press; OnClickStartGame
        // tells them apart by the grandparent's name.
        UIEventListener.Get(transform.Find("BattleRoyaleMode/go/bg").gameObject).onClick = OnClickStartGame;
        UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onDown = OnClickStartGame;
        SetEscapeTip(eEscapeTip.StartGame);



        UIEventListener.Get(this.transform.Find("QQtipsText/QQ group").gameObject).onDown = (GameObject go, PointerEventData data) =>
        {
            // Opening the link is wrapped so that a failure is logged instead of escaping the
            // handler.
            try
            {
                string url = "http://qm.qq.com/cgi-bin/qm/qr?k=GROUP_KEY_PLACEHOLDER";
                Application.OpenURL(url);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        };
    }

    //用户名称图标
    private Transform m_Name;

    private GameObject changeBtn;


    void InitName()
    {
        m_Name = transform.Find("rank/player");
        //吧名字存到了localData里面
        string   roleName = PureSingleton<LocalDataMgr>.instance.GetString("RoleName");
        
        // A RoleName stored by ChangeNameSucceed takes priority; otherwise the rank data's name is
        // shown.
        roleName = string.IsNullOrEmpty(roleName) ? GlobalRankMgr.m_MyRank.m_sRoleName : roleName;
        m_Name.Find("Text_name").GetComponent<Text>().text = roleName;


        if (!PlayerPrefs.HasKey("PlayerIcon"))
        {
            // The first run picks one of icons 0 to 3 and keeps it for later runs; for example, 2
            // gives Prefabs/Icon/2_b.
            string iconName = "Prefabs/Icon/" + UnityEngine.Random.Range(0, 4) + "_b";
            PureSingleton<LocalDataMgr>.instance.SetString("PlayerIcon", iconName);
        }
        SetIcon(PureSingleton<LocalDataMgr>.instance.GetString("PlayerIcon"), m_Name.Find("icon"));

        Text idText = m_Name.Find("Text_id").GetComponent<Text>();
        idText.text = "ID:" + PureSingleton<GlobalData>.instance.m_nGUID;
      
        // bChangeName starts as YES and ChangeNameSucceed sets it to NO, so the rename button
        // appears only until one rename succeeds.
        if (!PlayerPrefs.HasKey("bChangeName"))
        {
            PureSingleton<LocalDataMgr>.instance.SetString("bChangeName", "YES");
        } 
            bool canChangeName = PureSingleton<LocalDataMgr>.instance.GetString("bChangeName") == "YES" ? true : false;
        
            changeBtn = m_Name.Find("modify").gameObject;

           changeBtn.SetActive(canChangeName);

        

        UIEventListener.Get(changeBtn).onClick =  ( GameObject go , PointerEventData data)=>
        {
            UIChangeName.Show();
        };
    }

    void SetIcon(string name , Transform image)
    {
        Sprite sp = GameUtil.GetSprite(name);

        image.GetComponent<Image>().sprite = sp;
    }

    /// <summary>
    /// Called by UIChangeName after a successful rename. The stored name is what InitName shows on
    /// later visits.
    /// </summary>
    public void ChangeNameSucceed(string name)
    {
        PureSingleton<LocalDataMgr>.instance.SetString("bChangeName", "NO");
        PureSingleton<LocalDataMgr>.instance.SetString("RoleName", name);
        m_Name.Find("Text_name").GetComponent<Text>().text = name;
        changeBtn.SetActive(false);
    }

    /// <summary>
    /// Shared by both mode buttons. The mask is raised and the parent scales to 0.85 and back, 0.2
    /// s each way; the name check and match request run only after the tween completes.
    /// </summary>
    private void OnClickStartGame(GameObject go, PointerEventData data)
    {
        GameUtil.OnPlayerEvent("4");
        m_pMask.SetAsLastSibling();
        go.transform.parent.DOScale(Vector3.one * 0.85f, 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
        {
            if (GameUtil.m_pInvaildNameList.Contains(m_PlayerName.text))
            {
                m_pInvailTip.SetActive(true);
                m_pMask.SetAsFirstSibling();
                return;
            }
            m_pInvailTip.SetActive(false);
            PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", m_PlayerName.text);
            PureSingleton<LocalDataMgr>.instance.Save();

            // Clears the onDown handler so that another press does not send a second match
            // request.
            UIEventListener.Get(go).onDown = null;
            if (go.transform.parent.parent.name == "gamestar")
            {
                NetMsg_Game.SendMatch(true, eFightMode.MELEE);
                transform.Find("gamestar/go/Text").gameObject.SetActive(false);
                m_pMatchText.gameObject.SetActive(true);
                // The first tick runs immediately and then one runs each second, so the text reads
                // 1 second, then 2, and so on.
                InvokeRepeating("Matching", 0, 1);
            }
            else
            {
                NetMsg_Game.SendMatch(true, eFightMode.ESCAPE);
                transform.Find("BattleRoyaleMode/go/Text").GetComponent<Text>().text = "正在进入";
            } 
        });
    }

    void Matching()
    {
        this.m_nMatchTime++;
        this.m_pMatchText.text = "匹配中...    " + this.m_nMatchTime + "秒";
    }

    /// <summary>
    /// 打开公告
    /// </summary>
    void OpenNotice()
    {
        // The OpenNotice key opens the notice once with argument 1 and is then deleted; without
        // the key, the login reward opens instead.
        if (PlayerPrefs.HasKey("OpenNotice"))
        {
            AppFacade.instance.SendNotification("CMD_NOTICE_SHOW", 1);
            PlayerPrefs.DeleteKey("OpenNotice");
        }
        else
        {
            AppFacade.Instance.SendNotification("CMD_LOGIN_REWARD_OPEN");
        }
    }

    /// <summary>
    /// Called when matching succeeds. The name is saved again, and destroying the screen also runs
    /// OnDestroy's cleanup.
    /// </summary>
    public void OnMatchRoomComplete()
    {
        UISelectHero.Show();
        PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", m_PlayerName.text);
        PureSingleton<LocalDataMgr>.instance.Save();

        Destroy(gameObject);
    }

    /// <summary>
    /// Closes the about object, the rise-rank panel if one exists, and the reward and tips panels
    /// that this screen may have opened.
    /// </summary>
    void OnDestroy()
    {
        Destroy(this.m_pUIAbout);
        if (MySingleton<UIRiseRank>.instance != null)
        {
            MySingleton<UIRiseRank>.instance.Hide();
        }
        AppFacade.instance.SendNotification("CMD_HIDE_UI_LOGIN_REWARD");
        AppFacade.instance.SendNotification("CMD_HIDE_UI_GAME_TIPS");
    }

    void Update()
    {
        CheckKeyInput();
    }

    // 检测
    void CheckKeyInput()
    {
        // 返回
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Sends the quit command each time Escape is released.
            AppFacade.instance.SendNotification("CMD_QUIT_GAME");
        }
    }

    void OnEnable()
    {
        // The battle UI is shown again in OnDisable, which also runs when this screen is
        // destroyed.
        MySingleton<UIBattle>.instance.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        MySingleton<UIBattle>.instance.gameObject.SetActive(true);
    }


    /// <summary>
    /// 入口
    /// </summary>
    public void SetEscapeTip(int tip)
    {
        // A positive value is the match tip and anything else the start-game tip.
        this.SetEscapeTip(tip > 0 ? eEscapeTip.Match : eEscapeTip.StartGame);
    }

    //战略逃生模式界面
    public void SetEscapeTip(eEscapeTip tip)
    {
        // Shows the tips object only for Match, then pulses it between scale 1 and 1.1 with no
        // end.
        var go = this.transform.Find("BattleRoyaleMode/tips").gameObject;
        go.SetActive(tip == eEscapeTip.Match);
        if (go.activeInHierarchy)
        {
            go.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetLoops(-1, LoopType.Yoyo);
        }
    }

}
