/*
 * Runs the battle scene as a singleton. Start shows the battle UI and creates the monster, player
 * and item managers. RefreshScene switches between the melee and escape scene roots by fight mode,
 * and in escape mode it sets up the safe area and a mock player manager. WatchTarget turns the
 * local role into a spectator, and LateUpdate keeps that role on the watched transform. The pause
 * and focus callbacks together disconnect the player after a long enough lock.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleMain : MySingleton<BattleMain>
{
    #region // Variable

    public Charactor2D_My m_MyRole;

    private eFightMode fightMode;
    public eFightMode FightMode
    {
        get { return fightMode; }
        set
        {
            fightMode = value;
        }
    }

    private Transform m_pWatchTarget = null;
    public Transform WatchTarget
    {
        get { return m_pWatchTarget; }
        set
        {
            m_pWatchTarget = value;
            // Spectating hides the local role's model and name; nothing here shows them again.
            m_MyRole.m_pModelHolder.gameObject.SetActive(false);
            m_MyRole.DestoryName();
        }
    }

    public Vector3 RolePos
    {
        get
        {
            // Gives callers one position whether the player is playing or spectating.
            if (m_pWatchTarget)
            {
                return m_pWatchTarget.position;
            }
            else
            {
                return m_MyRole.transform.position;
            }
        }
    }

    private SafeArea m_pSafeArea = null;
    private GameObject m_pSceneMelee;
    private GameObject m_pSceneEscape;

    int m_nLastLockTime = 0;
    #endregion

    bool m_bShouldUpdate = true;

    // Use this for initialization
    void Start()
    {
        //初始化UI
        UIBattle.Show();

        GameObject NPC_Mgr = new GameObject("NPC_Mgr");
        NPC_Mgr.AddComponent<MonsterAIMgr>();
        InitVar();

        NetMsg_Game.BattleInit();

        gameObject.AddComponent<PlayerMgr>();
        gameObject.AddComponent<ItemMgr>();
        GameUtil.InitVoice();
    }

    void InitVar()
    {

    }

    public void RefreshScene(int mode)
    {
        FightMode = (eFightMode)mode;

        // Both scene roots are found on the first call, while both are still active, because
        // GameObject.Find does not return inactive objects.
        if (!m_pSceneMelee)
        {
            m_pSceneMelee = GameObject.Find("/Scene_MELEE");
            m_pSceneEscape = GameObject.Find("/Scene_ESCAPE");
        }
        // One root is active for MELEE or ESCAPE; any other mode deactivates both.
        m_pSceneMelee.SetActive(fightMode == eFightMode.MELEE);
        m_pSceneEscape.SetActive(fightMode == eFightMode.ESCAPE);

        if (fightMode == eFightMode.ESCAPE)
        {
            if (!m_pSafeArea)
            {
                m_pSafeArea = transform.Find("/Scene_ESCAPE/pollution").gameObject.AddComponent<SafeArea>();
            }
            // The radius starts at 0.707 of the scene width around the origin; e.g. width 100
            // gives 70.7.
            RefreshSafeArea(Vector2.zero, GameUtil.m_fSceneWidth * 0.707f);

            //在逃生模式下，创建模拟玩家 (one: after hero select's back, the last wait's is still there)
            if (GameObject.Find("MockPlayerMgr") == null)
            {
                GameObject mockMgr = new GameObject("MockPlayerMgr");
                mockMgr.AddComponent<MockPlayerMgr>();
            }
        }
    }

    /// <summary>
    /// Needs an earlier RefreshScene in ESCAPE mode, which creates m_pSafeArea; otherwise this
    /// throws.
    /// </summary>
    public void RefreshSafeArea(Vector2 center, float radius, float diffuseTime = 0)
    {
        m_pSafeArea.SetSafeArea(center, radius, diffuseTime);
    }

    public void OnStartGame()
    {
        if (fightMode == eFightMode.ESCAPE)
        {
            GameObject mockMgr = GameObject.Find("MockPlayerMgr");
            // The mock players are only for the wait before the match, so they are removed once
            // the game starts.
            GameObject.Destroy(mockMgr);
        }
    }

    void OnDestroy()
    {
        // Removes the battle message events and players this scene relied on, so they do not
        // outlive it.
        LuaGameMain.instance.m_BattleMsgHandler.RemoveAllEvent();
        PlayerMgr.instance.ClearAllPlayer();
        StopAllCoroutines();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only the move into pause is recorded; resuming is handled in OnApplicationFocus.
        if (!pauseStatus) return;
        GameUtil.OnPlayerEvent("8");
        m_nLastLockTime = GameUtil.GetTimeStamp();
    }
    void OnApplicationFocus(bool hasFocus)
    {
        // Disconnects when at least 10 GetTimeStamp units have passed since the last pause, e.g.
        // paused at 500 and focused at 512; a zero stamp means no pause yet.
        if (hasFocus && m_nLastLockTime != 0 && (GameUtil.GetTimeStamp() - m_nLastLockTime >= 10))
        {
            GameUtil.OnDisconnect();
        }
    }
    void OnApplicationQuit()
    {
    }
    void LateUpdate()
    {
        if (m_bShouldUpdate)
        {
            try
            {
            }
            catch (System.Exception)
            {
                m_bShouldUpdate = false;
            }
        }

        if (m_pWatchTarget)
        {
            // Keeps the hidden local role at the watched target, so its transform matches RolePos.
            m_MyRole.transform.position = m_pWatchTarget.position;
        }
    }
}
