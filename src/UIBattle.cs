/*
 * Runs the in-battle HUD for the local player. Show loads the prefab under the UI root, and Start
 * wires up the skill buttons, joystick, minimap, role chooser, item-skill slot and spectator
 * buttons. Eight times a second, RefreshSkillIcons reads energy and cooldown values from m_MyRole
 * and draws them. Each assignment to LeftTime redraws the match timer, its red blinking and the
 * final countdown. Display that depends on the fight mode goes to the component chosen by
 * SetFightMode, so that must run before OnStartGame or the forwarding methods. LateUpdate sends a
 * ping every second and reacts once the battle connection closes.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;
using EatGameMsg;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using UnityEngine.Assertions;

public class UIBattle : MySingleton<UIBattle> {

    /// <summary>
    /// Number of skill buttons, named btSkill1 to btSkill3 in the prefab; a button's skill index is
    /// its number minus one.
    /// </summary>
    public static int CONST_MAX_SKILL_ICON = 3;

    public int m_nRoleId = -1;
    /// <summary>
    /// The local player's character; the button handlers use it without a null check, so it must be
    /// assigned before any skill button is pressed.
    /// </summary>
    public Charactor2D_My m_MyRole;
    public eCamp m_eCamp = eCamp.None;
    /// <summary>
    /// Holds float.MaxValue until LeftTime is first assigned, which keeps it above the 31 and 10
    /// second display thresholds.
    /// </summary>
    private float m_fLeftTime = float.MaxValue;
    private UnityEngine.UI.Text m_pTimeRecord;
    private UnityEngine.UI.Text m_pCountDown;
    /// <summary>
    /// Handle of the blink coroutine; while it is non-null ChangeTimeColor starts no new one, so
    /// blinking starts at most once.
    /// </summary>
    private Coroutine m_chColorCoName;
    private Image m_pBtnCircle;
    private Image m_pSprintEnergy;
    private Image m_pSprintEnergyItem;
    private GameObject m_pTouchEffect;
    public bool m_bShowRoleInfo;
    private GameObject m_pPlayerAttackCD;
    private Image m_pPlayerCDImage;
    private Transform m_pThumb;
    /// <summary>
    /// Filled only by SetFightMode; every method that forwards to it throws a
    /// NullReferenceException before that.
    /// </summary>
    private IUIFightMode m_pUIFightMode;
    private UIBattle_Voice m_pBaseVoice;
    private UIBattle_Voice m_pWatchVoice;
    public bool m_bHasStartGame = false;
    public eBattleState m_eBattleState;

    public float LeftTime
    {
        get { return m_fLeftTime; }
        // Each assignment redraws the timer, so assigning the same value again restarts the
        // countdown pulse.
        set
        {
            m_fLeftTime = value;
            RefreshTime();
        }
    }

    public static void Show()
    {
        GameObject pObj = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Battle");
        // Passing false keeps the prefab's local layout instead of its world position under the
        // new parent.
        pObj.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform, false);
        pObj.AddComponent<UIBattle>();
    }

    void Start()
    {
        // InitItemSkill must run before AddItemSkillIcon(-1) at the end of Start, because that
        // call uses m_IconObj.
        m_pBaseVoice = transform.Find("liveUI/voice").gameObject.AddComponent<UIBattle_Voice>();
        InitItemSkill();
        InitWatchUI();
        Transform pTransform = transform.Find("FPS");
        pTransform.gameObject.AddComponent<LTFPSPanel>().fpsText = pTransform.GetComponent<Text>();

        GameObject pJoyStickPrefab = (GameObject)AssetMgr.instance.LoadRes("Prefabs/UI/BattleJoystick", typeof(GameObject));
        Transform pJoyStick = GameObject.Instantiate(pJoyStickPrefab, transform.Find("liveUI")).transform;
        pJoyStick.name = "joystick";
        pJoyStick.gameObject.AddComponent<JoyStick>();
        pJoyStick.transform.localScale = Vector3.one * 0.7f;
        // Last sibling, so the joystick draws above the other children of liveUI.
        pJoyStick.SetAsLastSibling();

        GameObject pChooseRoleObj = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_ChooseRole");
        // The role chooser becomes a sibling of this HUD, not a child, so hiding the HUD does not
        // hide it.
        pChooseRoleObj.transform.SetParent(transform.parent, false);
        pChooseRoleObj.AddComponent<UIChooseRole>();

        m_pSprintEnergy = transform.Find("liveUI/contains/btSkill2/power").GetComponent<Image>();
        m_pSprintEnergyItem = transform.Find("liveUI/power/Image").GetComponent<Image>();
        m_pTouchEffect = transform.Find("liveUI/contains/btSkill2/touch").gameObject;

        for (int i = 1; i <= CONST_MAX_SKILL_ICON; ++i)
        {
            // A copy for each iteration, so each closure keeps its own slot index and not the
            // loop's final value.
            int nSkillIndex = i - 1;
            GameObject pBtnObj = transform.Find(string.Format("liveUI/contains/btSkill{0}", i)).gameObject;
            UIEventListener.Get(pBtnObj).onDown = (GameObject go, PointerEventData data) =>
            {
                if(this.m_MyRole.IsDead())
                {
                    return;
                }
                // Index 1 is btSkill2, the sprint button whose ring shows MP. Its touch animation
                // restarts from time 0, and Update(0) applies that first frame at once.
                if(nSkillIndex == 1)
                {
                    if(!m_pTouchEffect.activeInHierarchy)
                    {
                        m_pTouchEffect.SetActive(true);
                    }
                    m_pTouchEffect.transform.GetComponent<Animator>().Play("touch", -1, 0.0f);
                    m_pTouchEffect.transform.GetComponent<Animator>().Update(0);

                    // The sprint only fires if the role's size scale is strictly greater than the
                    // level-1 "size" of its profession. With a needed size of 1.0 and a scale of
                    // 1.0 it is blocked, but the touch effect has already played.
                    float fNeedWeight = (float)(double)GameUtil.m_pHerosLevelCfg[m_MyRole.m_nProfession][1]["size"];
                    if(m_MyRole.m_fSizeScale <= fNeedWeight)
                    {
                        return;
                    }
                }
                if (m_MyRole.IsDead() || m_MyRole.m_nHp <= 0)
                {
                    return;
                }
                int nSkill = m_MyRole.GetSkillIdByIndex(nSkillIndex);
                // The skill fires only when the slot holds a skill, its handle type is 1, and
                // CheckCanUseSkill returns null, meaning nothing refuses it.
                if(nSkill != -1 && m_MyRole.GetSkillHandleType(nSkill) == 1 && m_MyRole.CheckCanUseSkill(nSkill) == null)
                {
                    m_MyRole.UseSkill(nSkill);
                }

            };
        }

        Transform pRoleInfoToggle = transform.Find("Toggle_showRoleInfo");
        pRoleInfoToggle.gameObject.SetActive(false);
        m_bShowRoleInfo = false;
        // Runs every 0.125 seconds, starting now.
        InvokeRepeating("RefreshSkillIcons", 0.0f, 1.0f / 8);

        m_pTimeRecord = transform.Find("Image/Text_record").GetComponent<Text>();
        GameObject pMiniObj = transform.Find("MiniMap2").gameObject;
        pMiniObj.SetActive(true);
        pMiniObj.AddComponent<MiniMap>();
        m_pBtnCircle = transform.Find("liveUI/contains/btSkill1/power").GetComponent<Image>();

        m_pPlayerAttackCD = transform.Find("UI_AttackCD").gameObject;
        m_pPlayerCDImage = m_pPlayerAttackCD.transform.Find("attackcd/cd").GetComponent<Image>();

        // -1 hides the item slot until an item is granted.
        AddItemSkillIcon(-1);
        m_pCountDown = transform.Find("CountDown").GetComponent<Text>();
        m_pCountDown.gameObject.SetActive(false);
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Removes an object named joystick found under the parent, if there is one, and stops the
    /// timer blink.
    /// </summary>
    void OnDestroy()
    {
        Transform pTransform = transform.parent.Find("joystick");
        if(pTransform)
        {
            UnityEngine.Object.Destroy(pTransform.gameObject);
        }

        if (m_chColorCoName != null)
        {
            StopCoroutine(m_chColorCoName);
        }
    }

    /// <summary>
    /// Each call adds a new mode component to the chosen panel and points m_pUIFightMode at it. A
    /// value that is neither MELEE nor ESCAPE throws.
    /// </summary>
    public void SetFightMode(int mode = (int)eFightMode.MELEE)
    {
        switch ((eFightMode)mode)
        {
            case eFightMode.MELEE:
                transform.Find("MeleeMode").gameObject.SetActive(true);
                transform.Find("EscapeMode").gameObject.SetActive(false);
                m_pUIFightMode = transform.Find("MeleeMode").gameObject.AddComponent<UIMeleeMode>();
                break;
            case eFightMode.ESCAPE:
                transform.Find("MeleeMode").gameObject.SetActive(false);
                transform.Find("EscapeMode").gameObject.SetActive(true);
                m_pUIFightMode = transform.Find("EscapeMode").gameObject.AddComponent<UIEscapeMode>();
                break;
            default:
                throw new System.Exception("战斗模式参数错误");
        }
    }

    /// <summary>
    /// In melee, choosing a role starts the game at once; in escape, OnStartGame has to be called
    /// some other way.
    /// </summary>
    public void OnChooseRole()
    {
        if (BattleMain.instance.FightMode == eFightMode.MELEE)
        {
            OnStartGame();
        }
    }

    /// <summary>
    /// Needs m_MyRole and SetFightMode to have run; it unlocks attacking, shows the timer bar and
    /// name, and marks the state as started.
    /// </summary>
    public void OnStartGame()
    {
        m_MyRole.m_bCanAttack = true;
        m_bHasStartGame = true;
        MiniMap.instance.OnStartGame();
        m_pTimeRecord.transform.parent.gameObject.SetActive(true);
        m_pUIFightMode.OnStartGame();
        m_MyRole.SetNameVisiable(true);
        m_eBattleState = eBattleState.START_GAME;
    }

    public void ShowPollutiHurtEffect()
    {
        // Skipped while the HUD is hidden, for example after the game-end effect.
        if (this.gameObject.activeInHierarchy)
        {
            m_pUIFightMode.ShowPollutiHurtEffect();
        }
    }

    public void RefreshPlayerInfo(int weight, int killNum, int playerCount)
    {
        m_pUIFightMode.RefreshPlayerInfo(weight, killNum, playerCount);
    }

    /// <summary>
    /// Only valid in escape mode; in melee the as-cast yields null and the call throws.
    /// </summary>
    public void ShowMapTips(float delay, int id)
    {
        (m_pUIFightMode as UIEscapeMode).ShowMapTips(delay, id);
    }


    public void ShowGameEndEffect(List<tagRankData> rankList, int rank, int killCount, int liveTime)
    {
        GameObject pFx = transform.Find("GameEnd").gameObject;
        pFx.SetActive(true);
        Animator pAnim = pFx.GetComponent<Animator>();

        // The coroutine runs on this component, so the HUD must still be active when this is
        // called.
        StartCoroutine(CheckEffectEnd(pAnim, rankList, rank, killCount, liveTime));
    }
    IEnumerator CheckEffectEnd(Animator anim, List<tagRankData> rankList, int rank, int killCount, int liveTime)
    {
        // Waits until layer 0 has played its current state once (normalized time reaches 1),
        // checking at the end of each frame.
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return new WaitForEndOfFrame();
        }
        if (BattleMain.instance.FightMode == eFightMode.ESCAPE)
        {
            // Escape shows only the local player's rank, kills and survival time; melee shows the
            // whole rank list.
            UIGameover.Show(rank, killCount, liveTime);
        }
        else
        {
            UIGameover.Show(rankList);
        }

        // Hides the HUD; ShowWatchUI turns it back on.
        this.gameObject.SetActive(false);
    }

    private void RefreshTime()
    {
        m_pTimeRecord.text = GameUtil.GetTimeFormat(m_fLeftTime);
        ChangeTimeColor();
        // Example: LeftTime 9.7 in melee hides the timer bar and shows "9" on the countdown. Its
        // scale resets to 1 and tweens down to 0.4 over 0.3 seconds, so each update makes a pulse.
        if(m_fLeftTime <= 10.0f && BattleMain.instance.FightMode == eFightMode.MELEE)
        {
            m_pTimeRecord.transform.parent.gameObject.SetActive(false);
            m_pCountDown.gameObject.SetActive(true);
            m_pCountDown.text = (int)m_fLeftTime + string.Empty;
            m_pCountDown.transform.localScale = Vector3.one;
            m_pCountDown.transform.DOScale(0.4f, 0.3f);
        }
    }

    private void ChangeTimeColor()
    {
        if (BattleMain.instance.FightMode == eFightMode.ESCAPE)
        {
            return;
        }
        // Skipped while the component is disabled.
        if(!enabled)
        {
            return;
        }
        if(m_fLeftTime < 31.0f && m_chColorCoName == null)
        {
            m_chColorCoName = StartCoroutine(ChangeTimeColorTwice());
        }
    }

    /// <summary>
    /// Blinks red and white with 0.5 seconds per colour, a one-second cycle. Once under 11 seconds
    /// it switches to 0.25 seconds and stays there.
    /// </summary>
    IEnumerator ChangeTimeColorTwice()
    {
        float seconds = 0.5f;
        while (true)
        {
            if (m_fLeftTime < 11.0f)
            {
                seconds = 0.25f;
            }
            m_pTimeRecord.color = Color.red;
            yield return new WaitForSeconds(seconds);
            m_pTimeRecord.color = Color.white;
            yield return new WaitForSeconds(seconds);
        }
    }

    public void RefreshRankList(Dictionary<int, Charactor2D> rankList, int myRank)
    {
        // Only melee has a rank list panel; in other modes the call does nothing.
        if(BattleMain.instance.FightMode == eFightMode.MELEE)
        {
            (m_pUIFightMode as UIMeleeMode).RefreshRankList(rankList, myRank);
        }
    }

    void RefreshSkillIcons()
    {
        // Unity's null check, so a destroyed role also ends the refresh early.
        if (!m_MyRole)
        {
            return;
        }
        SkillCircleValue(m_pBtnCircle, m_MyRole.m_fSp, m_MyRole.m_fMaxSp);
        SkillCircleValue(m_pSprintEnergy, m_MyRole.m_fMp, m_MyRole.m_fMaxMp);
        // The item-bar fill is the raw MP ratio, while the rings above only step in quarters.
        m_pSprintEnergyItem.fillAmount = m_MyRole.m_fMp / m_MyRole.m_fMaxMp;

        for (int i = 1; i <= CONST_MAX_SKILL_ICON; ++i)
        {
            if (m_MyRole == null)
            {
                break;
            }
            int index = i - 1;
            int nSkill = m_MyRole.GetSkillIdByIndex(index);
            if (nSkill < 0)
            {
                continue;
            }

            // GameObject.Find searches only active objects in the scene, so a hidden button is
            // skipped for this tick.
            GameObject pSkillIconObj = GameObject.Find(string.Format("liveUI/contains/btSkill{0}/Image", i));
            if (pSkillIconObj == null)
            {
                continue;
            }
            Image pSkillImage = pSkillIconObj.GetComponent<Image>();

            Text pSkillTime = GameObject.Find(string.Format("liveUI/contains/btSkill{0}/Text", i)).GetComponent<Text>();
            pSkillImage.color = Color.blue;
            tagSkillInfoData skillInfo = m_MyRole.GetSkillCDInfo(nSkill);

            string strCDTime = string.Empty;
            // A ratio below 1 means the skill is cooling down. The remaining time is rounded up,
            // so 2.3 seconds shows "3"; a ready skill shows no text.
            if (skillInfo.fCDRatio < 1)
            {
                strCDTime = Math.Ceiling(skillInfo.fCDLeft) + string.Empty;
            }
            pSkillTime.text = strCDTime;
            // A ratio of 0.25 gives an overlay fill of 0.75; a ready skill gives 0.
            pSkillImage.fillAmount = 1 - skillInfo.fCDRatio;

            if (i == 1)
            {
                // The first skill's cooldown also drives the marker that follows the player.
                ShowPlayerAttackCD(skillInfo.fCDRatio);
            }
        }
    }

    /// <summary>
    /// Leaves the marker alone while the role attacks and hides it while the role is protected. A
    /// finished cooldown hides a visible marker after 0.2 seconds; a running one makes it visible.
    /// </summary>
    private void ShowPlayerAttackCD(float fillamount)
    {
        if(m_MyRole.IsAttacking())
        {
            return;
        }
        if(m_pPlayerAttackCD == null)
        {
            return;
        }
        if(m_MyRole.m_bIsProtected)
        {
            m_pPlayerAttackCD.gameObject.SetActive(false);
            return;
        }
        if (fillamount >= 1)
        {
            if(!m_pPlayerAttackCD.activeInHierarchy)
            {
                return;
            }
            Invoke("DelayToHideAttackCD", 0.2f);
        }
        else
        {
            if(!m_pPlayerAttackCD.activeInHierarchy)
            {
                m_pPlayerAttackCD.SetActive(true);
            }
        }

        m_pPlayerCDImage.fillAmount = 1 - fillamount;

    }

    //让提示跟随自己
    void ChasePlayerPosition()
    {
        if (m_pPlayerAttackCD && m_MyRole != null)
        {
            Vector2 pos = m_MyRole.gameObject.transform.position;
            // Turns the role's world x and y into an anchored position on the canvas of the HUD's
            // parent, so the marker tracks the player on screen.
            m_pPlayerAttackCD.transform.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(pos.x, pos.y, 0));
        }
    }

    void DelayToHideAttackCD()
    {
        m_pPlayerAttackCD.SetActive(false);
    }

    /// <summary>
    /// Buckets the ratio into sprites: above 0.75 is power100, above 0.5 is power75, above 0.25 is
    /// power50, otherwise power25. For example, 60 of 100 gives 0.6, which loads power75. A max of
    /// zero or less leaves the sprite unchanged.
    /// </summary>
    void SkillCircleValue(Image circleImage, float current, float max)
    {
        if (max <= 0)
        {
            return;
        }

        float fPercent = current / max;
        int nPowerLevel = 0;
        if (fPercent > 0.75f)
        {
            nPowerLevel = 100;
        }
        else if (fPercent > 0.5f)
        {
            nPowerLevel = 75;
        }
        else if (fPercent > 0.25f)
        {
            nPowerLevel = 50;
        }
        else
        {
            nPowerLevel = 25;
        }

        Sprite pSprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/power" + nPowerLevel, typeof(Sprite));
        circleImage.overrideSprite = pSprite;
    }

    void Update()
    {
    }

    public void RefreshSkillBtns()
    {
        for (int i = 1; i <= 3; ++i)
        {
            if(i == 1)
            {
                // The SP ring shows only for roles that have SP at all.
                m_pBtnCircle.transform.gameObject.SetActive(m_MyRole.m_fMaxSp > 0);
            }

            int nSkillId = (int)GameUtil.m_pHerosLevelCfg[m_MyRole.m_nProfession][1]["skill_" + i];
            if (nSkillId < 0)
            {
                // A slot with no skill in the config is moved far off-screen rather than
                // deactivated; nothing here moves it back.
                transform.Find("liveUI/contains/btSkill" + i).position = Vector3.one * 10000;
                continue;
            }
        }
    }


    private float fLastPingTime;
    private float fPingTime;
    private bool bInitTest;
    private Text Debug_Text;
    int nGameInstanceId;
    /// <summary>
    /// The first call registers the ping reply handler once. nGameInstanceId tags each ping with a
    /// timestamp, so replies meant for other HUD instances are ignored.
    /// </summary>
    void LateUpdate()
    {
        if (!bInitTest)
        {
            bInitTest = true;

            nGameInstanceId = GameUtil.GetTimeStamp();

            LuaGameMain.instance.m_BattleMsgHandler.RegEvent((int)MSGID.ID_MS_PING, (int nMsgId, byte[] MsgData) =>
            {
                MsgPing kMsg = ProtobufHelper.DeSerialize<MsgPing>(MsgData);
                if (kMsg.nId != nGameInstanceId)
                {
                    return;
                }
                // The round trip is the current time minus the time echoed in the reply. For
                // example, 0.0456 seconds rounds to 0.046 and shows as 46 milliseconds.
                fPingTime = Time.time - kMsg.fTime;
                FPSAndPingRecord.SetPing(fPingTime);
                if (Debug_Text == null)
                {
                    Debug_Text = this.transform.Find("Debug_Text").GetComponent<Text>();
                }
                Debug_Text.text = "网络延迟:" + (Math.Round(fPingTime, 3) * 1000).ToString();
            });
        }

        // One ping per second. fLastPingTime starts at 0, so the first ping goes out once
        // Time.time passes 1.
        if (Time.time - fLastPingTime > 1)
        {
            fLastPingTime = Time.time;
            NetMsg_Game.SendPingMsg(nGameInstanceId);
        }

        if (!LuaGameMain.instance.m_BattleMsgHandler.IsOpen())
        {
            // nShowErrCount starts at 2, so once the connection closes the last errors are logged
            // on two frames. OnDisconnect runs only on the second of them, when the count is 1,
            // and after that nothing more happens.
            if (nShowErrCount > 0)
            {
                if (nShowErrCount == 1)
                {
                    GameUtil.OnDisconnect();
                }
                List<string> lastErrMsgs = LuaGameMain.instance.m_BattleMsgHandler.GetLastErrMsg();
                foreach (string strTemp in lastErrMsgs)
                {
                    Debug.LogError(strTemp);
                }
                nShowErrCount--;
            }
        }

        ChasePlayerPosition();
        
    }

    private int nShowErrCount = 2;

    public void CreateSurprisedFishTip(Charactor2D pOwner)
    {
        if (!m_pSurpriseFishRoot)
        {
            // Found on first use and moved to the first sibling, so the tips draw beneath the rest
            // of the HUD.
            m_pSurpriseFishRoot = transform.Find("SurprisedFishTipsRoot");
            m_pSurpriseFishRoot.SetAsFirstSibling();
        }
        SurprisedFishTips pSurpriseTips = AssetMgr.instance.LoadInstance("Prefabs/UI/surprisedfishtips").GetComponent<SurprisedFishTips>();
        // Assigning transform.parent keeps the tip's world position.
        pSurpriseTips.transform.parent = m_pSurpriseFishRoot;
        pSurpriseTips.Owner = pOwner;
    }

    private Transform m_pSurpriseFishRoot;

    private GameObject m_IconObj;
    private GameObject m_TipObj;
    private bool m_bShowTip = false;
    private int m_nShowTime;
    private float m_fCurTime;

    void InitItemSkill()
    {
        m_IconObj = transform.Find("liveUI/Item/Item").gameObject;
        m_TipObj = transform.Find("liveUI/Item/tips").gameObject;
        m_TipObj.SetActive(false);
    }
    public void SetItemSkillTip(int nTemplateId)
    {
        // A template id of zero or less leaves any visible tip as it is; it does not hide it.
        m_bShowTip = nTemplateId > 0;

        if (m_bShowTip)
        {
            m_TipObj.SetActive(m_bShowTip);
            JsonData info = GameUtil.m_pItemCfg[nTemplateId.ToString()] as JsonData;
            SetIcon((string)info["icon"], m_TipObj.transform.Find("icon").gameObject);
            m_TipObj.transform.Find("Text").GetComponent<Text>().text = (string)info["name"];

            //find the buff
            JsonData skillData = GameUtil.m_pSkillCfg[((int)info["skillID"]).ToString()] as JsonData;
            JsonData buffData = GameUtil.m_pBuffCfg[((int)skillData["buffId"]).ToString()] as JsonData;
            m_nShowTime = (int)((double)buffData["time"]);

            Text timeText = m_TipObj.transform.Find("time").GetComponent<Text>();
            timeText.text = m_nShowTime.ToString();
            //start the timer.
            TimerManager.GetTimer(m_TipObj).StartTimer((uint)m_nShowTime, (nTime) =>
            {
                timeText.text = nTime.ToString();

            }, () =>
            {
                m_TipObj.SetActive(false);
            });
        }
    }

    public void AddItemSkillIcon(int nTemplateId)
    {
        // A template id of zero or less just hides the slot, as Start does with -1.
        m_IconObj.SetActive(nTemplateId > 0);
        if (nTemplateId > 0)
        {
            JsonData info = GameUtil.m_pItemCfg[nTemplateId.ToString()] as JsonData;
            SetIcon((string)info["icon"], m_IconObj.transform.Find("icon").gameObject);

            int skillId = (int)info["skillID"];
            // Clicking grants the item's skill to the role and uses it straight away.
            UIEventListener.Get(m_IconObj).onClick = (go, data) =>
            {
                if (skillId > 0)
                {
                    MySingleton<UIBattle>.instance.m_MyRole.AddSkill(skillId);
                    MySingleton<UIBattle>.instance.m_MyRole.UseSkill(skillId);
                }
            };
            // Replaces any earlier finish handler. When the item's skill finishes, the skill is
            // removed from the role and the slot is hidden.
            MySingleton<UIBattle>.instance.m_MyRole.m_OnFinishUseSkill = (id) =>
            {
                if (id == skillId)
                {
                    MySingleton<UIBattle>.instance.m_MyRole.DelSkill(id);
                    m_IconObj.SetActive(false);
                }
            };
        }
    }

    void SetIcon(string name, GameObject image)
    {
        // If no sprite is found, the image keeps its current sprite.
        Sprite sp = GameUtil.GetSprite(name);
        if (sp != null)
        {
            image.GetComponent<Image>().sprite = sp;
        }
    }

    public Vector3 ItemSkillIconPos
    {
        get
        {
            return m_IconObj.transform.position;
        }
    }

    public Vector3 ItemSkillTipPos
    {
        get
        {
            return m_TipObj.transform.Find("icon").position;
        }
    }


    /// <summary>
    /// Switches from the live controls to the spectator panel and reactivates the HUD, which
    /// ShowGameEndEffect may have hidden.
    /// </summary>
    public void ShowWatchUI()
    {
        transform.Find("liveUI").gameObject.SetActive(false);
        transform.Find("dieUI").gameObject.SetActive(true);
        gameObject.SetActive(true);
    }

    void InitWatchUI()
    {
        // The spectator panel gets its own voice component, separate from the one in liveUI.
        m_pWatchVoice = transform.Find("dieUI/voice").gameObject.AddComponent<UIBattle_Voice>();

        UIEventListener.Get(transform.Find("dieUI/Home").gameObject).onClick = (go, data) =>
        {
            GameUtil.ReturnToMainHall();
        };
        UIEventListener.Get(transform.Find("dieUI/SwitchingAngle").gameObject).onClick = (go, data) =>
        {
            NetMsg_Game.SendChangeSight();
        };
    }
}
