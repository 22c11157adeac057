/*
 * Drives the local player's character: steering from joystick and mouse, collecting and damaging
 * attack targets, MP/SP regeneration, and HUD widgets that follow it on screen. Init must run
 * first. It starts a position sync about 15 times a second, wires the attack box's trigger
 * callbacks, loads the power and cooldown widgets, and gathers the item spawners. The trigger
 * callbacks fill m_AttackTargetList. CheckTargetVaild prunes that list, and OnFinishUseSkill hands
 * its entries to BattleUtil.OnDamage once per skill. Update also sends player info whenever the
 * input changes, on top of the timed sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class Charactor2D_My : Charactor2D
{
    /// <summary>
    /// When true, TrackingTarget skips chasing; TrackingTarget resets it once the attack ends.
    /// </summary>
    private bool m_bAutoAttack;
    public Transform m_pPower;
    public Image m_pPowerContent;
    private Image m_pAttackCD;
    private Camera m_pMainCamera;
    public SphereCollider m_pAttackBox;

    private MyFollowTarget m_MyFollowTarget;

    /// <summary>
    /// Last position sent by AutoSyncPos.
    /// </summary>
    private Vector3 m_OldPos = Vector3.zero;

    private Vector3 m_vPos = Vector3.zero;

    private Transform m_pEffect_eatItem;

    /// <summary>
    /// Filled in Init with every ItemSpawner object; CheckGridVisiable toggles them by distance.
    /// </summary>
    public List<GameObject> m_GridObjList = new List<GameObject>();

    /// <summary>
    /// Input from the previous frame, so player info is sent only when the input changes.
    /// </summary>
    private Vector2 m_LastInput = Vector2.zero;

    /// <summary>
    /// GetConfig fills pBuffCfg, m_fAngle and m_fRadius from the buff of skill slot 1;
    /// MarkSelectedPlayer uses the angle and radius as its sight sector.
    /// </summary>
    private JsonData pBuffCfg;
    private JsonData m_pCurrentRoleCfg;
    private float m_fAngle;
    private float m_fRadius;

    private void AutoSyncPos()
    {
        m_OldPos = transform.position;
        NetMsg_Game.SendPlayerInfo(this);
    }

    /// <summary>
    /// Spawners more than 10 units away are hidden, e.g. one at distance 12. SetActive is called
    /// only when the state actually changes.
    /// </summary>
    private void CheckGridVisiable()
    {
        foreach (GameObject itemSpawner in m_GridObjList)
        {
            bool visiable = true;
            float dis = Vector3.Distance(transform.position,itemSpawner.transform.position);
            if (dis > 10)
            {
                visiable = false;
            }
            if (visiable != itemSpawner.activeSelf)
            {
                itemSpawner.SetActive(visiable);
            }
        }
    }

    public override void Init(int nTemplateId)
    {
        base.Init(nTemplateId);

        // Called by method name, so renaming AutoSyncPos stops the sync without a compile error;
        // 1/15 s gives about 15 sends per second.
        InvokeRepeating("AutoSyncPos", 0, 1 / 15f);

        if (!m_pAttackBox)
        {
            // Falls back to the first SphereCollider under the model when none is assigned.
            m_pAttackBox = m_pModel.transform.GetComponentInChildren<SphereCollider>();
        }
        var notify = m_pAttackBox.GetComponent<ColliderNotify>();
        if (!notify)
            notify = m_pAttackBox.gameObject.AddComponent<ColliderNotify>();

        // Enter and Stay both go to OnAttackTrigger, so a target already inside the box is added
        // again if it was removed while still overlapping.
        notify.m_OnTriggerEnter = OnAttackTrigger;
        notify.m_OnTriggerStay = OnAttackTrigger;
        notify.m_OnTriggerExit = OnAttackExit;

        m_pPower = AssetMgr.instance.LoadInstance("Prefabs/UI/power").transform;
        m_pPower.SetParent(MySingleton<UIBattle>.instance.transform, false);
        m_pPowerContent = m_pPower.GetChild(0).GetComponent<Image>();
        Transform canAttack = AssetMgr.instance.LoadInstance("Prefabs/UI/canattack").transform;
        canAttack.SetParent(MySingleton<UIBattle>.instance.transform, false);
        m_pAttackCD = canAttack.GetChild(0).GetComponent<Image>();

        // The leading slash searches from the scene root for an object named Main Camera.
        m_pMainCamera = transform.Find("/Main Camera").GetComponent<Camera>();

        MySingleton<UIBattle>.instance.RefreshSkillBtns();

        // The auto-attack component is added only once, and only when slot 0 holds a skill id
        // above 0.
        if (!GetComponent<AutoAttackDetector>() && GetSkillIdByIndex(0) > 0)
        {
            gameObject.AddComponent<AutoAttackDetector>();
        }

        //获取地图上所有可隐藏物体(目前只有豆那种格子)
        ItemSpawner[] itemSpawnerArray = FindObjectsOfType<ItemSpawner>();
        foreach (ItemSpawner item in itemSpawnerArray)
        {
            m_GridObjList.Add(item.gameObject);
        }
    }
    protected override void OnEventAttack(object arg)
    {
        base.OnEventAttack(arg);
    }

    public override void OnFinishUseSkill(int nSkillId)
    {
        base.OnFinishUseSkill(nSkillId);

        // m_bApplyedDamage makes damage land at most once while it stays true.
        if (m_AttackTargetList.Count > 0 && m_bApplyedDamage == false)
        {
            m_bApplyedDamage = true;

            int nDamage = GetSkillDamage(nSkillId);
            // Walks backwards so RemoveAt on destroyed targets does not skip the next entry.
            for (int i = m_AttackTargetList.Count - 1; i >= 0; i--)
            {
                Charactor2D otherActor = m_AttackTargetList[i];
                if (otherActor == null)
                {
                    m_AttackTargetList.RemoveAt(i);
                    continue;
                }

                if (nDamage > 0)
                {
					int nEnemySkillId = (int)GameUtil.m_pSkillCfg[nSkillId + string.Empty]["enemySkillId"];
					BattleUtil.OnDamage(this, otherActor, nDamage, nEnemySkillId);
                }
            }

            // The list is cleared only when damage was dealt, so a zero-damage skill keeps its
            // targets.
            if (nDamage > 0)
                m_AttackTargetList.Clear();
        }
    }

    void OnAttackExit(Collider other)
    {
        if (!other.attachedRigidbody)
            return;
        Charactor2D target = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (!target)
            return;

        if (m_AttackTargetList.Contains(target))
        {
            m_AttackTargetList.Remove(target);
        }
    }

    void CheckTargetVaild()
    {
        for (int i = m_AttackTargetList.Count-1;i>=0;i--)
        {
            if (m_AttackTargetList[i] != null)
            {
                if (m_AttackTargetList[i].IsDead() || m_AttackTargetList[i].m_nHp <= 0)
                {
                    m_AttackTargetList.RemoveAt(i);
                }
            }
            else
            {
                m_AttackTargetList.RemoveAt(i);
            }
        }
    }
    void OnAttackTrigger(Collider other)
    {
        // Another attack box entering this one is ignored, so only bodies count as targets.
        if (other.name == "AttackBox")
            return;

        if (other.attachedRigidbody == null)
            return;

        Charactor2D target = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (target == null || target == this)
            return;

        if (!m_AttackTargetList.Contains(target))
        {
            m_AttackTargetList.Add(target);
        }

        // Dead or destroyed targets are pruned right after the add, so a dead target never stays
        // in the list.
        CheckTargetVaild();


        if (!IsAttacking())
        {
            // Outside an attack, the latest touched target becomes the tracking target; if either
            // side is protected it stops there.
            m_TrackingTarget = target;

            if (target.m_bIsProtected || m_bIsProtected)
                return;

            if (IsRunning())
            {
                //如果当前有奔跑的buff(加速buff，技能水晶飞行buff)那么就会解除它
                Buff_2[] buffArray = GetComponents<Buff_2>();
                foreach (Buff_2 buff in buffArray)
                {
                    buff.RealDestroyMyself();
                }
                ChangeMotionState(eMotionState.Idle);
            }
        }
    }

    public override void OnHit()
    {
        base.OnHit();
    }

    public override void OnKill()
    {
        base.OnKill();
    }

    public Vector2 CalcInput()
    {
        var dir = MySingleton<JoyStick>.instance.Dir;

        // Zero or blocked input falls back to m_vAutoDir; real input becomes the new auto
        // direction.
        if (!m_bCanMove)
            dir = Vector2.zero;

        // 没有输入方向
        if (dir == Vector2.zero)
        {
            dir = m_vAutoDir;
        }
        else
        {
            m_vAutoDir = dir.normalized;
            m_bIsRotating = true;
        }

        return dir;
    }

    void CheckAutoDir()
    {
        // 鼠标点击
        if (Input.GetMouseButtonDown(0) && !GameUtil.CheckMouseOnUI())
        {
            // 反方向,停止自动
            if (m_vAutoDir == Vector2.zero)
            {
                m_vAutoDir = m_vLastNoneZeroInput;
            }
            else
            {
                m_vAutoDir = Vector2.zero;
            }
        }
        // 自动模式下，手动改变方向
        else
        {
            var dir = MySingleton<JoyStick>.instance.Dir;
            if (dir != Vector2.zero)
            {
                m_vAutoDir = dir.normalized;
                m_bIsRotating = true;
            }
        }

        // Normalize leaves a zero vector at zero, so a stopped state stays stopped.
        m_vAutoDir.Normalize();
    }

    public override bool IsMouseDown()
    {
        return Input.GetMouseButton(0);
    }
    protected override void Update()
    {

        base.Update();

        if (m_MyFollowTarget == null)
        {
            m_MyFollowTarget = FindObjectOfType<MyFollowTarget>();
        }
        
        if (IsDead())
            return;

        CheckAutoDir();

        var input = GetInput();

        Vector3 loopInput = new Vector3(input.x, input.y);
        // Aims one unit ahead in the input direction; zero input aims at the current position.
        Move(transform.position + loopInput.normalized);

        TrackingTarget();

        if (input == Vector2.zero)
        {
            if (!IsAttacking() && !IsRunning() && !IsHurt() && !IsIdle())
                FireEvent(eEventType.Idle);
        }
        else
        {
            //方向输入不为空，且不攻击/奔跑/受伤,进入移动状态
            if (!IsAttacking() && !IsRunning() && !IsHurt())
                FireEvent(eEventType.MoveForward);
        }

        // Sending only on a change avoids one network message per frame.
        if (input != m_LastInput)
        {
            m_LastInput = input;
            //同步自己的状态
            if ((object)this != null)
                NetMsg_Game.SendPlayerInfo(this);
        }
    }

    /// <summary>
    /// While attacking manually, it follows a live target except during the Sprintattack action.
    /// Leaving the attack state clears the target, the auto flag and the tracking direction.
    /// </summary>
    void TrackingTarget()
    {
        // 追踪目标
        if (IsAttacking() && !m_bAutoAttack)
        {
            //如果当前释放的不是死神镰刀技能 那么继续追踪目标
            if (m_TrackingTarget && m_TrackingTarget.IsDead() == false)
            {
                if (m_CurrActionName != "Sprintattack")
                {
                    Track(m_TrackingTarget);
                }
            }
        }
        else
        {
            m_TrackingTarget = null;
            m_bAutoAttack = false;
            m_vTrackingDir = Vector3.zero;
        }
    }

    public void Track(Charactor2D target)
    {
        // A protected target is not chased: the character faces its last input and holds position.
        if (!target.m_bIsProtected)
        {
            m_vTrackingDir = (target.transform.position - transform.position).normalized;
            Move(target.transform.position);
        }
        else
        {
            m_vTrackingDir = m_vLastNoneZeroInput;
            Move(transform.position);
        }
    }


    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (m_fMp < m_fMaxMp)
        {
            // Regeneration is a per-second rate from role config; e.g. recoveryTime 5 in a 0.02 s
            // frame adds 0.1 MP.
            AddMp(Time.deltaTime * (float)(double)m_pRoleCfg["recoveryTime"]);
        }
        if (m_fSp < m_fMaxSp)
        {
            AddSp(Time.deltaTime * (float)(double)m_pRoleCfg["SkillrecoveryTime"]);
        }

        CheckTargetVaild();


        if (m_pPower)
        {
            m_pPower.gameObject.SetActive(MySingleton<UIBattle>.instance.m_bShowRoleInfo);
            m_pAttackCD.transform.parent.gameObject.SetActive(MySingleton<UIBattle>.instance.m_bShowRoleInfo);
            if (MySingleton<UIBattle>.instance.m_bShowRoleInfo)
            {
                // The power bar sits 80 UI units above the character; the cooldown widget sits 70
                // left and 80 up.
                m_pPower.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(transform.position.x, transform.position.y, transform.position.z)) + Vector3.up * 80;
                m_pPowerContent.fillAmount = m_fMp / m_fMaxMp;

                m_pAttackCD.transform.parent.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(transform.position.x, transform.position.y, transform.position.z)) + new Vector3(-70, 80);
                //使用鼠标左键施法
                if (IsAttacking() && m_nCurrentSkillId == GetSkillIdByIndex(0))
                {
                    m_pAttackCD.fillAmount = 0;
                }
                else
                {
                    m_pAttackCD.fillAmount = GetSkillCoolTime(GetSkillIdByIndex(0));
                }
            }
        }
    }

    //冷却开始冷却时 英雄变黑变暗色  冷却完毕恢复正常
    private void BitCoolDown()
    {
        // Tints only slot-0 skills with no MP or SP cost, pulsing once per second of remaining
        // cooldown, and restores the normal look when it ends.
        if (IsHurt() || IsAttacking())
        {
            return;
        }

        int skillId;

        skillId = GetSkillIdByIndex(0);

        if (skillId < 0)
            return;

        float mpcost = GetSkillMpCost(skillId);

        if (mpcost > 0)
            return;

        float spcost = GetSkillSpCost(skillId);

        if (spcost > 0)
            return;

        SkillData skill = FindSkill(skillId);

        float fCoolTime = (float)(double)GameUtil.m_pSkillCfg[skillId + string.Empty]["coolTime"];
        var elapsed = Time.time - skill.m_fLastUseTime;
        var remain = fCoolTime - elapsed;
        if (remain > 0)
        {
            // Example: remain 2.25 gives frac 0.25, |0.5-0.25|*2=0.5, Lerp 0.525, val 0.475; frac
            // 0.5 gives val 0.65 and frac near 0 gives 0.3.
            float remainFrac  =remain - (int)remain;
            float val = Mathf.Lerp(0.35f, 0.7f, Mathf.Abs(0.5f - remainFrac) * 2f);
            val = 1f - val;
            Color col = new Color(0, 0, 0, 1);
            if (m_pSkin && m_pSkin.material)
            {
                m_pSkin.material.SetColor("_Color", col);
                m_pSkin.material.SetFloat("_LerpRatio", val);
            }
        }
        else
        {
            //冷却完成,变回正常颜色
            ShowHurtHighLight(0f); 
        }
    }

    protected override void Show(bool needShow)
    {
        base.Show(needShow);
    }
    public override void SetLevel(int lv)
    {
        base.SetLevel(lv);

        // The camera zoom comes from the role config of the new level.
        m_pMainCamera.GetComponent<MyFollowTarget>().SetTargetSize((float)m_pRoleCfg["CameraScale"]);
    }

    public void PlayGameResultSound(bool bWin)
    {
        if (bWin)
        {
            GameUtil.SafePlaySound((string)m_pRoleCfg["winSound"]);
        }
        else
        {
            GameUtil.SafePlaySound((string)m_pRoleCfg["loseSound"]);
        }
    }

    protected override IEnumerator OnDie()
    {
        yield return base.OnDie();
        // Runs after the base death coroutine finishes.
        NetMsg_Game.SendPlayerInfo(this, true);
    }


    public void ShowEatItemEffect()
    {
        // Only one eat effect exists at a time. After DelayAction destroys it one second later,
        // the destroyed reference tests false and a new one can spawn.
        if (m_pEffect_eatItem) return;
        m_pEffect_eatItem = AssetMgr.instance.LoadInstance("Prefabs/Effect/Effect_eatitem").transform;
        m_pEffect_eatItem.parent = transform;
        m_pEffect_eatItem.localPosition = Vector3.forward * -5;
        DelayAction delayAction = m_pEffect_eatItem.gameObject.AddComponent<DelayAction>();
        delayAction.m_fTime = 1;
        delayAction.m_DelayAction = delegate
        {
            Destroy(m_pEffect_eatItem.gameObject);
        };
    }


    void GetConfig()
    {
        // Without skill config, nothing is read and the sector fields keep their previous values.
        if (m_pSkillCfg == null)
        {
            return;
        }

        m_pCurrentRoleCfg = m_pRoleCfg;

        int nSkillId = GetSkillIdByIndex(1);
        JsonData skillData = m_pSkillCfg[nSkillId.ToString()];
        int nBuffId = (int)skillData["buffId"];
        pBuffCfg = GameUtil.m_pBuffCfg[nBuffId + string.Empty];

        // param4 is used as the sector angle and param5 as its radius.
        m_fAngle = (float)pBuffCfg["param4"];
        m_fRadius = (float)pBuffCfg["param5"];
    }

    /// <summary>
    /// 标记选定角色
    /// </summary>
    void MarkSelectedPlayer(List<Charactor2D> players)
    {
        if (IsDead())
        {
            return;
        }
        // Every non-null player is flagged selected if it is in the returned dictionary and
        // unflagged otherwise.
        var dicPlayer = GameUtil.CheckInSightEnemy(this, players, m_fRadius, m_fAngle);
        for (int i = 0; i < players.Count; ++i)
        {
            Charactor2D actor = players[i];
            if (!actor)
                continue;
            if (dicPlayer.ContainsKey(actor))
            {
                actor.m_bIsSelected = true;
            }
            else
            {
                actor.m_bIsSelected = false;
            }
        }
    }
}
