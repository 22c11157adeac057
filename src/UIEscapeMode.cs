/*
 * Drives the escape-mode battle HUD: a waiting animation during matching, the match-complete black
 * screen, the score panel, and the pollution warning countdown. Start caches child widgets, starts
 * the waiting text loop, and hides the score panel and minimap; OnStartGame later stops that loop
 * and shows them. The match-complete message is handled only while this HUD is enabled, and it
 * fades out a black mask once the battle reports the game has started. ShowMapTips starts a
 * once-per-second countdown whose end calls OnRefreshSafeArea with the pollution id it stored, and
 * Update removes the spawned tip once its animation has played through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

public class UIEscapeMode : MonoBehaviour, IUIFightMode
{
    Animator m_pAnimatorStartGame;
    Text m_pScoreText;
    GameObject m_pTimeDelay;
    Text m_pTipTimeText;
    Text m_pTipText;
    Text m_pWeight;
    Text m_pKillNum;
    Text m_pPlayerCount;
    /// <summary>
    /// Seconds left on the pollution countdown; ShowMapTips overwrites it before ResetDelayTime
    /// counts it down.
    /// </summary>
    float m_fDelay = 30f;
    Text m_pWaitText;
    Coroutine m_pCoroutineWaiting;
    GameObject m_pBattleInfo;
    Animator m_pAnimatorPollutionTip;
    GameObject m_pPollutionHurtEffect;
    Coroutine m_pCoroutineHurtEffect;
    /// <summary>
    /// Pollution config id saved by ShowMapTips and read by OnRefreshSafeArea when the countdown
    /// ends.
    /// </summary>
    int m_nPollutionId;

    void Start()
    {
        m_pAnimatorStartGame = transform.Find("GameStar").GetComponent<Animator>();
        m_pTipTimeText = transform.Find("waitTime/time").GetComponent<Text>();
        m_pTipText = transform.Find("waitTime/Text").GetComponent<Text>();

        m_pTimeDelay = transform.Find("waitTime").gameObject;
        m_pTimeDelay.SetActive(false);

        m_pWeight = transform.Find("scorebg/Text_ score").GetComponent<Text>();
        m_pKillNum = transform.Find("scorebg/Text_ kill").GetComponent<Text>();
        m_pPlayerCount = transform.Find("scorebg/Text_ player").GetComponent<Text>();

        m_pWaitText = transform.Find("MatchTime/MatchTimeTips/WaitText").GetComponent<Text>();
        m_pPollutionHurtEffect = transform.Find("pollutionhurt").gameObject;
        // The handle is kept so that OnStartGame can stop this endless loop.
        m_pCoroutineWaiting = StartCoroutine(ShowWaitingAnim());

        m_pBattleInfo = transform.Find("scorebg").gameObject;
        m_pBattleInfo.SetActive(false);

        // 因为UIBattle start比此函数后执行，会把小地图打开 所以这里需要关掉 报名阶段小地图不需要显示
        MiniMap.instance.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Registration follows the enabled state, so the match-complete message is only handled
        // while this HUD is enabled; OnDisable removes it by message id.
        LuaGameMain.instance.m_BattleMsgHandler.RegEvent(eBattleMsg.ESCAPE_MATCH_COMPLETE, OnMsgEscapeMatchComplete);
    }

    void OnDisable()
    {
        LuaGameMain.instance.m_BattleMsgHandler.RemoveEvent(eBattleMsg.ESCAPE_MATCH_COMPLETE);
    }

    void Update()
    {
        if (m_pAnimatorPollutionTip)
        {
            // A normalizedTime of 1 or more on layer 0 means the tip's current state has played
            // through once; the reference is cleared so the check stops after destruction.
            if (m_pAnimatorPollutionTip.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                Destroy(m_pAnimatorPollutionTip.gameObject);
                m_pAnimatorPollutionTip = null;
            }
        }
    }

    /// <summary>
    /// Cycles through five texts every 0.5 s, a 2.5 s loop, until OnStartGame stops it.
    /// </summary>
    IEnumerator ShowWaitingAnim()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            m_pWaitText.text = "请稍候";
            yield return new WaitForSeconds(0.5f);
            m_pWaitText.text = "请稍候.";
            yield return new WaitForSeconds(0.5f);
            m_pWaitText.text = "请稍候..";
            yield return new WaitForSeconds(0.5f);
            m_pWaitText.text = "请稍候...";
            yield return new WaitForSeconds(0.5f);
            m_pWaitText.text = "请稍候....";
        }
    }

    public void OnStartGame()
    {
        m_pAnimatorStartGame.gameObject.SetActive(true);
        StopCoroutine(m_pCoroutineWaiting);
        transform.Find("GameStart2").gameObject.SetActive(true);
        m_pBattleInfo.SetActive(true);
        MiniMap.instance.gameObject.SetActive(true);
    }

    public void OnRefreshSafeArea(int id)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // The tip shown comes from the id stored by the last ShowMapTips call, whatever value is
        // passed in; ResetDelayTime passes 0.
        id = m_nPollutionId;
        JsonData jsonData = GameUtil.m_pPollution[id.ToString()];
        string prefabpath = (string)jsonData["tipPrefab"];
        m_pAnimatorPollutionTip = AssetMgr.instance.LoadInstance(prefabpath).GetComponent<Animator>();
        m_pAnimatorPollutionTip.transform.parent = transform;
        m_pAnimatorPollutionTip.transform.localScale = Vector3.one;
        m_pAnimatorPollutionTip.transform.localPosition = Vector3.zero;
    }

    public void ShowPollutiHurtEffect()
    {
        m_pPollutionHurtEffect.SetActive(true);
        // A new hit restarts the one-second hide timer, so an earlier timer cannot hide the effect
        // early.
        if (m_pCoroutineHurtEffect != null)
        {
            StopCoroutine(m_pCoroutineHurtEffect);
        }

        // Unity cannot start a coroutine on an inactive object, so when this object is inactive
        // the effect is turned on but no hide timer runs.
        if (gameObject.activeInHierarchy)
        {
            m_pCoroutineHurtEffect = StartCoroutine(HidePollutionHurtEffect());
        }
    }

    IEnumerator HidePollutionHurtEffect()
    {
        yield return new WaitForSeconds(1f);
        m_pPollutionHurtEffect.SetActive(false);
    }

    public void RefreshPlayerInfo(int weight, int killNum, int playerCount)
    {
        m_pWeight.text = weight + "";
        m_pKillNum.text = killNum + "";
        m_pPlayerCount.text = playerCount + "";
    }

    public void ShowMapTips(float delay, int id)
    {
        m_pTimeDelay.SetActive(true);
        m_fDelay = delay;
        m_pTipTimeText.text = (int)m_fDelay + "";
        // Cancelling first keeps repeated calls from stacking several countdowns.
        CancelInvoke("ResetDelayTime");
        InvokeRepeating("ResetDelayTime", 1f, 1f);
        JsonData jsonData = GameUtil.m_pPollution[id.ToString()];
        string showText = (string)jsonData["tipsText"];
        m_pTipText.text = showText;
        m_nPollutionId = id;
    }

    /// <summary>
    /// Runs once per second from InvokeRepeating. The int cast truncates: a delay of 12.7 shows 12,
    /// then 11, and so on down to 0 at 0.7; the next tick gives -0.3, which still shows 0, and ends
    /// the countdown.
    /// </summary>
    void ResetDelayTime()
    {
        m_fDelay = m_fDelay - 1;
        m_pTipTimeText.text = (int)m_fDelay + "";
        if (m_fDelay <= 0)
        {
            // Without arguments this cancels every Invoke on this behaviour, which stops the
            // repeat.
            CancelInvoke();
            m_pTimeDelay.SetActive(false);
            OnRefreshSafeArea(0);
        }
    }

    void OnMsgEscapeMatchComplete(int nMsgId, byte[] MsgData)
    {
        UIBattle.instance.m_eBattleState = eBattleState.MATCH_COMPLETE;
        m_pAnimatorStartGame.gameObject.SetActive(true);
        transform.Find("MatchTime").gameObject.SetActive(false);
        StartCoroutine(ShowBlackAnimation());
    }

    IEnumerator ShowBlackAnimation()
    {
        Image mask = transform.Find("BlackMask").GetComponent<Image>();
        mask.gameObject.SetActive(true);
        mask.color = Color.black;
        
        // The screen stays black, checked once per frame, until UIBattle reports that the game has
        // started; only then is the player's own role moved to its born position under the mask,
        // and the mask faded out over 0.5 s and destroyed.
        while (!UIBattle.instance.m_bHasStartGame)
        {
            yield return new WaitForEndOfFrame();
        }

        if (BattleMain.instance.m_MyRole)
        {
            BattleMain.instance.m_MyRole.transform.position = BattleMain.instance.m_MyRole.GetBornPos();
        }

        mask.DOColor(Color.clear, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Destroy(mask.gameObject);
    }
}
