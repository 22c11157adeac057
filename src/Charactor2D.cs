/*
 * Drives a battle character built on LifeObj. Init loads the character's row from the hero config,
 * finds the model, animator and rigidbody, builds the skill list and starts a visibility check
 * that repeats every 0.2 s. Each Update turns the facing direction toward m_vDstPos, steps the
 * position, rotates the model and eases the model scale toward a size taken from current HP.
 * Motion changes go through ChangeMotionState, which plays animations and schedules timed events
 * back into FireEvent. Skills run from UseSkill through CheckCanUseSkill into UseSkillCoutine,
 * which spends resources, starts the action and stores the buffs that DeploySkillEffect applies;
 * HP changes re-pick the level row, which sets size, level and experience.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DG.Tweening;

[Serializable]
public class Charactor2D : LifeObj
{
    /// <summary>
    /// Only read inside this class where it is passed on to other code; no local logic depends on
    /// it.
    /// </summary>
    public bool m_bFlip;
    public Rigidbody m_Rigidbody;
    public Animator m_Animator;
    /// <summary>
    /// Wraps m_Animator and is created in Init only when an Animator is found, so the motion-state
    /// methods need Init to have succeeded first.
    /// </summary>
    [System.NonSerialized]
    public CharacterAnimator m_CharacterAnimator = null;
    public float m_fDodgeRatio = 0f;
    public float m_fCritialRatio = 0f;
    /// <summary>
    /// Forced to 0 in Init for template ids in the 15000–15999 range.
    /// </summary>
    public float m_fDebuffRatio = 0f;
    public int m_nTemplateId;
    /// <summary>
    /// Current hero config row. UpgradeInit replaces it whenever the level changes, and every stat
    /// read (life, speed, size, level, recovery) goes through it.
    /// </summary>
    public JsonData m_pRoleCfg = null;
    /// <summary>
    /// Read by nothing in this class; other code sets and uses it.
    /// </summary>
    public Charactor2D m_TrackingTarget = null;
    public GameObject m_pModel = null;
    public Transform m_pModelHolder = null;
    public int m_nExp = 0;
    public bool m_bIsSelected = false;         // 是否被高亮了
    public bool m_bIsProtected = false;        //是否无敌

    /// <summary>
    /// Holds the reciprocal of the config "speed" value, set in UpgradeInit; for example, speed 5
    /// gives 0.2 units per second before the other multipliers.
    /// </summary>
    public float m_fMoveSpeed = 0.2f;
    /// <summary>
    /// The value 1 means no buff. Any other value replaces the base speed with its reciprocal in
    /// HandleMove.
    /// </summary>
    public float m_fBuffMoveSpeed = 1f;
    /// <summary>
    /// Extra multiplier on the per-frame step, applied in both branches of HandleMove.
    /// </summary>
    public float m_fSyncMoveSpeed = 1f;
    public float m_fAttackRatio = 1f; //攻击倍率
    public float m_fBeAttackedRatio = 1f; //受伤倍率
    public float m_fCritialValue = 1f;
    public float m_fRotateSpeedRatio = 1f;
    /// <summary>
    /// While true, HandleMove leaves the position unchanged.
    /// </summary>
    public bool m_bAttackSuccess = false;

    public int m_nMaxLevel;
    /// <summary>
    /// Skill points: AddSp clamps them to 0..m_fMaxSp, and skills whose config has a
    /// "skillconsumption" cost spend them.
    /// </summary>
    public float m_fSp = 0f;  public float m_fMaxSp;

    /// <summary>
    /// While non-zero, Update sets the destination one unit ahead along this direction every frame,
    /// so the character keeps moving without input.
    /// </summary>
    public Vector2 m_vAutoDir = Vector2.right;
    protected Vector3 m_MoveVector = Vector3.zero;
    /// <summary>
    /// Move target read by HandleDir, HandleMove and CalcRotation. Move only stores it; the
    /// movement itself happens in Update.
    /// </summary>
    public Vector3 m_vDstPos = Vector3.zero;
    public Vector3 m_vEulerAngles = Vector3.zero;
    public bool m_bCanMove = true;
    public bool m_bCanAttack = true;
    public bool m_bCanSprint = true;
    public bool m_bCanUseSkill = true;
    protected Renderer m_pSkin;
    public Vector2 m_vInput = new Vector2();
    /// <summary>
    /// Fallback facing for HandleDir when the character is already at its destination and the
    /// direction to it is zero.
    /// </summary>
    public Vector2 m_vLastNoneZeroInput = Vector2.right;
    /// <summary>
    /// Target for the Lerp in Rotate for characters that are neither NPCs nor the local player;
    /// CalcRotation fills it.
    /// </summary>
    public Quaternion m_TargetRotation = Quaternion.identity;

    /// <summary>
    /// m_fSizeScale is the target scale that RefreshScale eases toward. LifeChanged computes it
    /// from HP; m_fExpRatio scales the value RefreshExp derives.
    /// </summary>
    public float m_fHpPercent = 1f;   public float m_fSizeScale = 1f;  public float m_fExpRatio = 1f;
    /// <summary>
    /// Multiplies the HP-derived size in LifeChanged.
    /// </summary>
    public float m_fSkillRatio = 1f;
    /// <summary>
    /// Targets that receive buffs whose target type is 2 in DeploySkillEffect; null and dead
    /// entries are skipped.
    /// </summary>
    public List<Charactor2D> m_AttackTargetList = new List<Charactor2D>();
    public string m_CurrActionName = string.Empty;

    /// <summary>
    /// Events passed to FireEvent, mostly by the timed ActionFinishCoutine; each one maps to a
    /// handler or a motion-state change.
    /// </summary>
    public enum eEventType
    {
        None,
        AimTarget,
        AttackStart,
        Attack,
        AttackFinish,
        MoveForward,
        MoveBackward,
        MoveFinish,
        Idle,
        RunFinish,
        Jump,
        Dead,
        BigSkill1,
    };

    public int m_nPortraitId = 0;
    public int m_nProfession = -1;

    /// <summary>
    /// Facing direction that HandleDir advances a step at a time. HandleMove moves along it while
    /// the character is visible.
    /// </summary>
    public Vector3 m_vCurrentDir = Vector3.right;
    /// <summary>
    /// Once the local player is aligned, HandleDir clears this and then does nothing, and no code
    /// in this class sets it back to true.
    /// </summary>
    protected bool m_bIsRotating = true;
    /// <summary>
    /// When non-zero, it overrides the movement direction as the turning target in HandleDir.
    /// </summary>
    protected Vector3 m_vTrackingDir = Vector3.zero;
    /// <summary>
    /// Time window after a death in which SetReborn ignores another player's rebirth.
    /// </summary>
    public static float DeadWaitTime = 2.0f;


    /// <summary>
    /// Set by OnDie and compared against DeadWaitTime in SetReborn.
    /// </summary>
    private float lastDeadTime;
    /// <summary>
    /// Together with m_fCallRefreshTime, this throttles LifeChanged so that at most one refresh
    /// runs each third of a second through Update.
    /// </summary>
    private bool m_bNeedRefreshLife = false;
    private float m_fCallRefreshTime = 0f;

    public List<DG.Tweening.Tweener> m_TweenerList = new List<Tweener>();
    public int ModelId { get; set; }

    /// <summary>
    /// Animation-driving states. ChangeMotionState alone assigns m_MotionState, and the Is* queries
    /// read it.
    /// </summary>
    public enum eMotionState
    {
        Idle,
        Run,
        MoveForward,
        MoveBackward,
        Attack,
        AttackPrepare,
        Skill,
        BigSkill1,
        Dead,
        Jump,
        JumpDown,
        AimTarget,
        Hurt,
        Pose,
    }

    public eMotionState m_MotionState;
    /// <summary>
    /// Handle for the one ActionFinishCoutine allowed at a time; ChangeMotionState stops it before
    /// it starts another.
    /// </summary>
    protected Coroutine m_pActionFinishCoroutine = null;
    private bool m_bAttacked;
    private float m_fAttackTotalTime;
    private float m_fLastChangeStateTime;
	public Charactor2D m_Owner = null;

    /// <summary>
    /// Shared skill config table, assigned by the static InitSkill and read by every skill lookup.
    /// </summary>
    public static JsonData m_pSkillCfg = null;
    private static JsonData m_pBulletCfg = null;
    private GameObject m_pSkillCD = null;
    private GameObject m_pSkillChargeEffect = null;
    private float m_fSkillAimingTime;
    /// <summary>
    /// Non-null while a skill coroutine handle is held; UseSkill refuses a new skill while it is
    /// set unless a higher priority can interrupt.
    /// </summary>
    private Coroutine m_UseSkillCoroutine = null;
    /// <summary>
    /// Reset to false when a skill starts and reported by IsApplyedDamage.
    /// </summary>
    protected bool m_bApplyedDamage;
    private int m_nLastUseSkillId = -1;

    #region Event

    private bool CheckWillDestory(GameObject pObj)
    {
        return false;
    }

    protected void OnEventAttackStart(object arg)
    {
    }

    protected virtual void OnEventAttack(object arg)
    {
    }

    /// <summary>
    /// Returns to Idle. If the skill just used has PostCD set to 1 in the config, its cooldown
    /// restarts from the end of the action instead of from the cast.
    /// </summary>
    protected virtual void OnEventAttackFinish(object arg)
    {
        ChangeMotionState(eMotionState.Idle);
        for (int i = 0; i < m_SkillList.Count; ++i)
        {
            SkillData data = m_SkillList[i];
            if (data.m_nSkillId == m_nCurrentSkillId && (int)m_pSkillCfg[data.m_nSkillId + string.Empty]["PostCD"] == 1)
            {
                data.m_fLastUseTime = Time.time;
                break;
            }
        }
    }

    protected void OnEventMoveFinish(object arg)
    {
    }

    protected void OnEventDead(object arg)
    {
    }

    /// <summary>
    /// Routes an event to a handler or a motion state. MoveForward and MoveBackward do nothing
    /// while the character already moves, and Idle does nothing while it attacks, so a running
    /// attack is not cut short.
    /// </summary>
    public void FireEvent(eEventType eEvent, object arg = null)
    {
        switch (eEvent)
        {
            case eEventType.AttackStart:
                OnEventAttackStart(arg);
                break;
            case eEventType.Attack:
                OnEventAttack(arg);
                break;
            case eEventType.AttackFinish:
                OnEventAttackFinish(arg);
                break;
            case eEventType.MoveFinish:
                OnEventMoveFinish(arg);
                break;
            case eEventType.MoveForward:
                if (!IsMoving())
                {
                    ChangeMotionState(eMotionState.MoveForward);
                }
                break;
            case eEventType.MoveBackward:
                if (!IsMoving())
                {
                    ChangeMotionState(eMotionState.MoveBackward);
                }
                break;
            case eEventType.Jump:
                ChangeMotionState(eMotionState.Jump);
                break;
            case eEventType.Idle:
                if (!IsAttacking())
                {
                    ChangeMotionState(eMotionState.Idle);
                }
                break;
            case eEventType.AimTarget:
                ChangeMotionState(eMotionState.AimTarget);
                break;
            case eEventType.Dead:
                ChangeMotionState(eMotionState.Dead);
                break;
            case eEventType.BigSkill1:
                ChangeMotionState(eMotionState.BigSkill1);
                break;
            case eEventType.RunFinish:
                ChangeMotionState(eMotionState.Idle);
                break;
            case eEventType.None:
                break;
            default:
                Debug.LogError("ChangeMotionState error " + eEvent.ToString());
                return;
        }
    }

    #endregion

    #region Init

    /// <summary>
    /// Ordering matters here. UpgradeInit must run first because later lines read m_pRoleCfg. The
    /// profession id is looked up by matching the template id to a hero row's "key", but only when
    /// no profession was set before.
    /// </summary>
    public virtual void Init(int nTemplateId)
    {
        base.Init();
        m_nTemplateId = nTemplateId;

        UpgradeInit(nTemplateId);

        //寻找职业等级配置表
        if (m_nProfession == -1)
        {
            for (int i = 0; i < GameUtil.m_pHeroCfg.Count; ++i)
            {
                string strKey = GameUtil.m_pHeroCfg[i]["key"].ToString();
                if (strKey == (nTemplateId + string.Empty))
                {
                    m_nProfession = (int)GameUtil.m_pHeroCfg[i]["id"];
                    break;
                }
            }
        }
        // Points the destination at the current position so the character stays still until
        // something calls Move.
        Move(transform.position);
        name = (string)m_pRoleCfg["model"];
        m_nHp = (int)m_pRoleCfg["life"];
        m_nExp = (int)m_pRoleCfg["experience"];
        m_fMp = (int)m_pRoleCfg["InitialEnergy"];

        m_fSp = (int)m_pRoleCfg["InitialSkill"];

        // Integer division by 1000 selects a template family; for example, 15003 / 1000 is 15.
        if (nTemplateId / 1000 == 15)
        {
            m_fDebuffRatio = 0f;
        }

        // The model hierarchy must be model → child 0 → child 0 holding the Animator; a different
        // layout fails here.
        m_pModelHolder = transform.Find("model");
        m_pModel = m_pModelHolder.GetChild(0).GetChild(0).gameObject;
        m_Animator = m_pModel.GetComponent<Animator>();
        m_Rigidbody = gameObject.GetComponent<Rigidbody>();
        m_Rigidbody.useGravity = false;

        if (m_Animator == null)
            Debug.LogError("没发现Animator");
        if (m_Animator != null)
        {
            m_CharacterAnimator = new CharacterAnimator(m_Animator, transform, this);
        }
        m_nMaxLevel = ((int)GameUtil.m_pGeneralCfg["MaxLevel"]);

        InitSkill();
        InitBuff();
        m_pSkin = m_pModelHolder.GetChild(0).GetComponentInChildren<Renderer>();

        // Visibility is checked five times a second instead of every frame.
        InvokeRepeating("CheckVisable", 0, 0.2f);
    }

    /// <summary>
    /// Loads a template row and the stats that depend on it, then rebuilds the skill list.
    /// RefreshLevelCfg uses this on level changes and restores the cooldowns afterward.
    /// </summary>
    public void UpgradeInit(int nTemplateId)
    {
        m_pRoleCfg = GameUtil.m_pHeroCfg[nTemplateId.ToString()];

        m_fMoveSpeed = 1f / (float)(double)m_pRoleCfg["speed"];
        m_nMaxHp = (int)m_pRoleCfg["life"];
        m_fMaxMp = (int)m_pRoleCfg["energyMax"];
        m_fMaxSp = (int)m_pRoleCfg["SkillMax"];

        BuildSkillList();
    }

    /// <summary>
    /// Hides characters more than 20 units from the local player's role and always shows the local
    /// player. A protected character within range is still hidden. When shown and not hurt, the
    /// hurt highlight ratio goes back to 0.
    /// </summary>
    private void CheckVisable()
    {
        if (MySingleton<BattleMain>.instance == null ||
            MySingleton<BattleMain>.instance.m_MyRole == null)
        {
            return;
        }

        if (MySingleton<BattleMain>.instance.m_MyRole == this)
        {
            return;
        }
        
        float fDistance = Vector3.Distance(MySingleton<BattleMain>.instance.RolePos, this.transform.position);
        if (fDistance > 20)
        {
            m_bVisable = false;
        }
        else
        {
            m_bVisable = !m_bIsProtected;
            if (m_bVisable && !IsHurt())
            {
                ShowHurtHighLight(0);
            }
        }

        Show(m_bVisable);
    }

    #endregion

    #region BuildSkillList
    /// <summary>
    /// Skill order sets their meaning elsewhere: index 0, 1 and 2 come from skill_1 to skill_3 and
    /// are treated specially by CheckCanUseSkill and UseSkillCoutine. A missing skill_N key throws
    /// and is skipped. After these, the FixedSkill ids from the "|"-separated general config are
    /// appended, and AddSkill drops duplicates.
    /// </summary>
    public void BuildSkillList()
    {
        m_SkillList.Clear();
        int nSkillId = -1;
        for (int i = 1; i <= UIBattle.CONST_MAX_SKILL_ICON; ++i)
        {
            JsonData skillconfig;
            try
            {
                skillconfig = m_pRoleCfg[string.Format("skill_{0}", i)];

            }
            catch (Exception e)
            {
                continue;
            }
            nSkillId = (int)skillconfig;
            AddSkill(nSkillId);
        }

        string strSkill = (string)GameUtil.m_pGeneralCfg["FixedSkill"];
        string[] pstrSkillId = strSkill.Split(new char[] { '|' });
        for (int i = 0; i < pstrSkillId.Length; i++)
        {
            AddSkill(int.Parse(pstrSkillId[i]));
        }
    }


    #endregion

    #region Move Charactor
    /// <summary>
    /// Picks a random child of the scene's BornPoint container and finds it by the global name
    /// "BornPoint" plus a 1-based index; for example, 3 children and Random.value 0.5 give (int)1.5
    /// + 1 = 2, so BornPoint2.
    /// </summary>
    public Vector3 GetBornPos()
    {
        Transform pTransBorn = transform.Find("/Scene_" + MySingleton<BattleMain>.instance.FightMode + "/BornPoint");

        int nChildIndex = (int)(UnityEngine.Random.value * pTransBorn.childCount) + 1;

        GameObject pPoint = GameObject.Find("BornPoint" + nChildIndex);

        return pPoint.transform.position;
    }

    public virtual bool IsMouseDown() { return false; }


    public virtual Vector2 GetInput()
    {
        return m_vInput;
    }


    protected void DestroyMyself()
    {
        Destroy(gameObject);
    }

    public virtual void MoveDone()
    {

    }


    /// <summary>
    /// Despite the parameter name, this takes a world position that becomes the destination.
    /// </summary>
    public void Move(Vector3 dir)
    {
        m_vDstPos = dir;
    }

    public float GetMoveSpeed()
    {
        return m_fMoveSpeed;
    }

    /// <summary>
    /// NPCs and the local player take their rotation from m_vCurrentDir. Other characters ease
    /// toward m_TargetRotation at a rate of Time.deltaTime * 10 each frame.
    /// </summary>
    protected virtual void Rotate()
    {
        if (IsNpc() || this is Charactor2D_My)
        {
            RotateByAngleAxis();
        }
        else
        {
            Quaternion currentRotation = m_pModelHolder.transform.localRotation;
            m_pModelHolder.rotation = Quaternion.Lerp(currentRotation, m_TargetRotation, Time.deltaTime * 10f);
        }
    }

    /// <summary>
    /// Builds the model rotation from the facing angle measured from +X: a Z rotation by that
    /// angle, combined with a turn of the same angle about the facing axis. It then lerps toward it
    /// so the change is smoothed over frames.
    /// </summary>
    protected void RotateByAngleAxis()
    {
        if (m_vCurrentDir == Vector3.zero)
        {
            return;
        }

        float angle = GameUtil.FromToAngle(Vector3.right, m_vCurrentDir);

        float radian = angle * Mathf.Deg2Rad;
        Vector3 axis = new Vector3(Mathf.Cos(radian), Mathf.Sin(radian));
        Quaternion q1 = Quaternion.AngleAxis(angle, axis);
        Quaternion q2 = Quaternion.Euler(0, 0, angle);

        Quaternion currentRotation = m_pModelHolder.rotation;
        Quaternion targetRotation = q1 * q2;
        m_pModelHolder.rotation = Quaternion.Lerp(currentRotation, targetRotation, Time.deltaTime * 10);
    }

    /// <summary>
    /// Takes the pose by setting the Container animator's "Blend" parameter to the angle toward the
    /// destination and forcing an evaluation with Update(0). It reads the resulting local rotation
    /// of the first child, then sets Blend back to 0.
    /// </summary>
    protected virtual void CalcRotation()
    {
        float angle = MathUtil.Angle_360(m_vDstPos - transform.position, Vector2.right);
        Transform container = m_pModelHolder.GetChild(0);
        Animator containerAnimator = m_pModelHolder.Find("Container").GetComponent<Animator>();
        containerAnimator.SetFloat("Blend", angle);
        containerAnimator.Update(0);
        m_TargetRotation = container.transform.localRotation;
        containerAnimator.SetFloat("Blend", 0);
    }

    /// <summary>
    /// Turns m_vCurrentDir toward the destination, or toward m_vTrackingDir when that is set, by a
    /// bounded step each frame. The step is 90 degrees per second divided by the config "turnspeed"
    /// and multiplied by m_fRotateSpeedRatio; for example, 0.02 s with turnspeed 1 gives 1.8
    /// degrees. The step is converted to radians for the 2D rotation.
    /// </summary>
    protected void HandleDir()
    {
        if (!m_bIsRotating)
        {
            return;
        }
        Vector3 direction = (m_vDstPos - transform.position).normalized;
		Vector3 oldDir = direction == Vector3.zero ? Vector3.right : direction;

        // The local player and NPCs turn from their stored facing. Other characters start from the
        // raw direction to the destination.
        if((this is Charactor2D_My) && m_vCurrentDir != Vector3.zero)
        {
            oldDir = m_vCurrentDir;
        }else if(IsNpc() && m_vCurrentDir != Vector3.zero)
        {
            oldDir = m_vCurrentDir;
        }

        Vector3 newDir = direction == Vector3.zero ? (Vector3)m_vLastNoneZeroInput : direction;

        if (m_vTrackingDir != Vector3.zero)
        {
            newDir = m_vTrackingDir.normalized;
        }
        float angleCos = Vector3.Dot(oldDir, newDir);
        float toAngle = GameUtil.FromToAngle(Vector3.right, newDir);
        float fromAngle = GameUtil.FromToAngle(Vector3.right, oldDir);
        float angle = toAngle - fromAngle;
        angle = GameUtil.Clamp180(angle);
        float turnAngle = 90 * Time.deltaTime * Mathf.Sign(angle);
        turnAngle /= (float)(double)m_pRoleCfg["turnspeed"];
        turnAngle *= m_fRotateSpeedRatio;
        turnAngle *= Mathf.Deg2Rad;

        // A dot product above 0.99 (within about 8 degrees) counts as aligned, and the facing
        // snaps to the target direction.
        if (angleCos > 0.99f)
        {
            m_vCurrentDir = newDir;
            if (this is Charactor2D_My)
            {
                m_bIsRotating = false;
            }
        }
        else if (Mathf.Abs(turnAngle) > Mathf.Abs(angle))
        {
            m_vCurrentDir = newDir;
            if (this is Charactor2D_My)
            {
                m_bIsRotating = false;
            }
        }
        else
        {
            // Rotates oldDir by turnAngle in the XY plane with the standard 2D rotation matrix,
            // then renormalises.
            float cosTurnAngle = Mathf.Cos(turnAngle);
            float sinTurnAngle = Mathf.Sin(turnAngle);

            Vector3 nextDir = new Vector3();
            nextDir.x = cosTurnAngle * oldDir.x - sinTurnAngle * oldDir.y;
            nextDir.y = sinTurnAngle * oldDir.x + cosTurnAngle * oldDir.y;
            nextDir.Normalize();
            oldDir = nextDir;
            m_vCurrentDir = nextDir;
        }

        // Clears physics velocity so collisions do not push the character while it turns.
        m_Rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Counts as an NPC only when the transform has a parent and its name contains "NPC".
    /// </summary>
    public bool IsNpc()
    {
        return this.transform.parent && this.transform.name.Contains("NPC");
    }

    /// <summary>
    /// Does nothing while an attack has just succeeded, while hurt, or while movement is disabled.
    /// A hidden character moves straight at the destination instead of along its facing.
    /// </summary>
    private void HandleMove()
    {
        if (m_bAttackSuccess)
        {
            return;
        }
        if (IsHurt())
        {
            return;
        }
        if (!m_bCanMove)
        {
            return;
        }
        Vector3 direction = m_vDstPos - transform.position;
        Vector3 vc = m_vCurrentDir;
        if (!m_bVisable)
        {
            vc = direction.normalized;
        }

        // Within 0.2 units of the destination the character stops, unless it is in the Run state,
        // which keeps going along its facing.
        if (direction.magnitude < 0.2f && !IsRunning())
        {
            vc = Vector3.zero;
        }
        vc.z = 0;
        float deltaSpeed = this.m_fBuffMoveSpeed;
        // Buff speed 1 means the base speed is used; otherwise the buff value is used as seconds
        // per unit. For example, 0.5 gives 1 / 0.5 = 2 units per second, times the sync factor and
        // the frame time.
        if (Mathf.Approximately(this.m_fBuffMoveSpeed, 1))
        {
            deltaSpeed = GetMoveSpeed() * m_fSyncMoveSpeed * Time.deltaTime;
        }
        else
        {
            deltaSpeed = 1 / this.m_fBuffMoveSpeed * m_fSyncMoveSpeed * Time.deltaTime;
        }
        float dst = Vector3.Distance(transform.position, m_vDstPos);
        // Moves only when more than 0.25 units away, and clamps the result into the scene. If the
        // step took the character at least 0.5 units farther from the destination, it is placed on
        // the destination.
        if (dst > 0.25f)
        {
            transform.position = GameUtil.ClampInScene(transform.position + vc * deltaSpeed);
            float dstMove = Vector3.Distance(transform.position, m_vDstPos);
            if (dstMove - dst >= 0.5f)
            {
                transform.position = GameUtil.ClampInScene(m_vDstPos);
            }
        }
    }

    #endregion

    #region Animator State machine
    /// <summary>
    /// The order each frame is: keep the death state consistent with HP, update m_fHpPercent, then
    /// stop if dead. Otherwise apply auto movement, then facing, movement and rotation. A hidden
    /// character only moves. Visible ones also flush a pending life refresh, ease the scale and
    /// clear velocity.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // A character in the Dead state with positive HP is sent back to Idle through FireEvent.
        if (m_nHp > 0 && IsDead())
        {
            FireEvent(Charactor2D.eEventType.Idle);
        }

        m_fHpPercent = (float)m_nHp / (float)m_nMaxHp;

        if (IsDead())
            return;

        if (m_vAutoDir != Vector2.zero)
        {
            Vector3 autoDir = m_vAutoDir.normalized;
            Move(transform.position + autoDir);
        }

        if (!m_bVisable)
        {
            HandleMove();
            return;
        }

        HandleDir();
        HandleMove();
        Rotate();

        // Keeps calling LifeChanged while a refresh is pending; LifeChanged runs only after its
        // 1/3 s delay has passed.
        if (m_bNeedRefreshLife)
        {
            LifeChanged();
        }
        RefreshScale();
        FixRigidbody();
    }

    /**
	* 碰撞体归正,防止其他刚体影响该角色的移动
	*/
    private void FixRigidbody()
    {
        m_Rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Eases the uniform scale 3% of the remaining gap per frame and snaps once within 0.01; for
    /// example, going from 1 to 2 gives 1.03 on the first frame.
    /// </summary>
    private void RefreshScale()
    {
        if (Mathf.Approximately(m_pModelHolder.localScale.x, m_fSizeScale))
        {
            return;
        }
        m_pModelHolder.localScale = Vector3.one * Mathf.Lerp(m_pModelHolder.localScale.x, m_fSizeScale, 0.03f);
        if (Mathf.Abs(m_pModelHolder.localScale.x - m_fSizeScale) < 0.01f)
        {
            m_pModelHolder.localScale = Vector3.one * m_fSizeScale;
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    public override void OnHit()
    {
        base.OnHit();
    }

    /// <summary>
    /// Sets the skin material tint to red with the given blend ratio; a ratio of 0 is the value
    /// CheckVisable and SetReborn use to clear the highlight.
    /// </summary>
    public void ShowHurtHighLight(float ratio = 0)
    {
        if (m_pSkin && m_pSkin.material)
        {
            m_pSkin.material.SetColor("_Color", Color.red);
            m_pSkin.material.SetFloat("_LerpRatio", ratio);
        }
    }

    public override void OnKill()
    {
        base.OnKill();
        GameUtil.SafePlaySound((string)m_pRoleCfg["killPlayerSound"]);
    }

    /// <summary>
    /// Moves the model to the DeadBody layer and protects the body. It then waits every frame until
    /// any Buff_5 component on this object is destroyed. Only after that does it hide the model,
    /// except for the local player, and switch to the dead shader.
    /// </summary>
    protected virtual IEnumerator OnDie()
    {
        GameUtil.SetLayer(m_pModelHolder.gameObject, LayerMask.NameToLayer("DeadBody"));


        lastDeadTime = Time.time;
        m_bIsProtected = true;

        Buff_5 buff5 = this.GetComponent<Buff_5>();
        while (buff5)
        {
            yield return null;
        }

        Show((this is Charactor2D_My));
        ShowDeadSkin();
    }

    //服务器消息复活，复活时间限制
    public void SetReborn()
    {
        // Protection is cleared first so that the UseSkill call below is not rejected for a
        // protected character.
        m_bIsProtected = false;

        if (this is Charactor2D_My)
        {
            Debug.Log("<color=yellow><size=15>主角复活</size></color>");

            // The local player returns at the level row at index 10 of its profession table, at a
            // random spawn point, and casts the config "reliveSkill", adding it to the skill list
            // first if it is missing.
            SetFullHp(10);
            LifeChanged();

            transform.position = GetBornPos();

            int skillId = (int)GameUtil.m_pGeneralCfg["reliveSkill"];
            if (FindSkill(skillId) == null)
            {
                AddSkill(skillId);
            }
            UseSkill(skillId);
        }
        else
        {
            Debug.Log("<color=lime><size=15>其它玩家复活</size></color>");
            // Another player's rebirth is ignored if it arrives within DeadWaitTime of the death,
            // and the body stays protected.
            if (Time.time - lastDeadTime < DeadWaitTime)
            {
                m_bIsProtected = true;
                return;
            }
            Show(true);
            LifeChanged(true);
            Debug.Log("<color=lime><size=15>其它玩家复活---成功</size></color>");
        }

        // Ends the revival by starting forward motion, clearing the hurt tint and putting the
        // model back on the Enemy layer.
        ChangeMotionState(eMotionState.MoveForward);
        ShowHurtHighLight();

        GameUtil.SetLayer(m_pModelHolder.gameObject, LayerMask.NameToLayer("Enemy"));
    }

    public void ShowDeadSkin()
    {
        Shader shader = Shader.Find("Particles/Additive");
        if (m_pSkin && m_pSkin.material && shader)
        {
            m_pSkin.material.shader = shader;
        }
    }

    /// <summary>
    /// Tries the MatCap shader first and falls back to Standard when it cannot be found.
    /// </summary>
    public void ShowOrdinarySkin()
    {
        Shader shader;
        shader = Shader.Find("Kola/MatCap/Diffuse(Vertex)");
        if (shader == null)
        {
            shader = Shader.Find("Standard");
        }
        if (m_pSkin && m_pSkin.material && shader)
        {
            m_pSkin.material.shader = shader;
        }
    }

    /// <summary>
    /// lv is an index into the profession's level table. That row's "key" is the template to load,
    /// and HP, experience, MP and SP are then reset from the new row.
    /// </summary>
    public void SetFullHp(int lv)
    {
        m_fLastReliveTime = Time.time;

        RefreshLevelCfg(int.Parse((string)GameUtil.m_pHerosLevelCfg[m_nProfession][lv]["key"]));
        m_nHp = (int)m_pRoleCfg["life"];
        m_nExp = (int)m_pRoleCfg["experience"];
        m_fMp = (int)m_pRoleCfg["InitialEnergy"];
        m_fSp = (int)m_pRoleCfg["InitialSkill"];
    }

    /// <summary>
    /// The local player always keeps its name flag on. Other characters show their name only if
    /// m_bNameVisable is already set, and a hidden model always hides its name.
    /// </summary>
    protected virtual void Show(bool needShow)
    {
        m_pModelHolder.gameObject.SetActive(needShow);
        if (this is Charactor2D_My)
        {
            m_bNameVisable = true;
        }
        SetNameVisiable(needShow == true ? m_bNameVisable : false);

    }

    
    /// <summary>
    /// The third argument is the final HP; it overwrites whatever the base call left in m_nHp. HP
    /// of 0 or less starts the death coroutine, and the local player also gets a death tip with the
    /// attacker's name. Otherwise a deferred life refresh is requested.
    /// </summary>
    public override void AddHp(int nHp, Charactor2D  pAttacker, int hp)
    {
        base.AddHp(nHp, pAttacker, hp);

        m_nHp = hp;

        RefreshExp();

        if (m_nHp <= 0)
        {
            if (this is Charactor2D_My)
            {
                UIDietips.ShowDeadTips(((bool)pAttacker) ? pAttacker.GetName() : string.Empty);
            }
            StartCoroutine(OnDie());
        }
        else
        {
            LifeChanged();
        }
    }
    /// <summary>
    /// Maps HP linearly between the current and next level rows to experience, then multiplies by
    /// m_fExpRatio. For example, with life 100 to 200, experience 50 to 150 and HP 150: 100 / 100 *
    /// 50 + 50 = 100. When both rows have the same life, as at the top level where GetNextLv
    /// returns the same row, experience is left unchanged.
    /// </summary>
    private void RefreshExp()
    {
        int exp = 0;
        int lv = GetNextLv(m_nLevel);
        int NextExp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][lv]["experience"];
        int NextHp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][lv]["life"];
        int CurLvHp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][m_nLevel]["life"];
        int CurLvExp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][m_nLevel]["experience"];
        int nCurHp = m_nHp;
        if (Mathf.Approximately(NextHp, CurLvHp))
        {
            return;
        }

        exp = (int)((float)(NextExp - CurLvExp) / (float)(NextHp - CurLvHp) * (nCurHp - CurLvHp)) + CurLvExp;
        exp = (int)(exp * m_fExpRatio);
        m_nExp = exp;
    }
    public void AddSp(float deltaSp)
    {
        m_fSp += deltaSp;
        m_fSp = Mathf.Clamp(m_fSp, 0, m_fMaxSp);
    }

    //修改级别 级配置
    public void LifeChanged(bool changeNow = false)
    {
        if (changeNow == false)
        {
            if (m_bNeedRefreshLife == false)
            {
                m_bNeedRefreshLife = true;
                m_fCallRefreshTime = Time.time;
                return;
            }
            else
            {
                if (Time.time - m_fCallRefreshTime < 0.33333333f)
                    return;
            }
        }



        m_bNeedRefreshLife = false;
        int cfgCurHp = (int)m_pRoleCfg["life"];
        int nextlv = GetNextLv((int)m_pRoleCfg["level"]);

        int cfgNextHp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nextlv]["life"];
        // When HP lies outside the current level's life band, the level row is chosen again. HP at
        // or above the life of the entry indexed by the table's count selects the row at
        // m_nMaxLevel. Otherwise the first row with this template id whose band contains HP is
        // taken.
        if (m_nHp < cfgCurHp || m_nHp > cfgNextHp)
        {
            int maxHp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][GameUtil.m_pHerosLevelCfg[m_nProfession].Count]["life"];
            if (m_nHp >= maxHp)
            {
                RefreshLevelCfg(int.Parse((string)GameUtil.m_pHerosLevelCfg[m_nProfession][m_nMaxLevel]["key"]));
            }
            else
            {
                for (int i = 0; i < GameUtil.m_pHerosLevelCfg[m_nProfession].Count; ++i)
                {
                    JsonData value = GameUtil.m_pHerosLevelCfg[m_nProfession][i + 1];
                    cfgCurHp = (int)value["life"];
                    nextlv = GetNextLv((int)value["level"]);
                    cfgNextHp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nextlv]["life"];
                    if ((int)m_pRoleCfg["id"] == (int)value["id"]
                        && m_nHp >= cfgCurHp && m_nHp < cfgNextHp)
                    {
                        RefreshLevelCfg(int.Parse((string)value["key"]));
                        break;
                    }
                }
            }
        }

        // Size is interpolated by HP across the band; for example, size 1.0, next size 1.5, life
        // 100 to 200 and HP 150 give 1.25. If the current and next rows have equal life, the size
        // of the last entry is used. Otherwise the result is clamped between the size of entry 1
        // and that last size.
        float size = (float)(double)m_pRoleCfg["size"];

        float fNextSize;
        int CurLife = (int)m_pRoleCfg["life"];
        int ChargeLife = m_nHp;

        nextlv = GetNextLv((int)m_pRoleCfg["level"]);
        int cfgMaxNextHp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nextlv]["life"];
        fNextSize = (float)(double)GameUtil.m_pHerosLevelCfg[m_nProfession][nextlv]["size"];
        float finalSize = 1f;

        float Maxsize = (float)(double)GameUtil.m_pHerosLevelCfg[m_nProfession][GameUtil.m_pHerosLevelCfg[m_nProfession].Count]["size"];// MaxLevel

        //The MaxLevel size
        if (CurLife == cfgMaxNextHp)
        {
            finalSize = Maxsize;
        }
        else
        {
            finalSize = size + (fNextSize - size) * (ChargeLife - CurLife) / (cfgMaxNextHp - CurLife);
            float minSize = (float)(double)GameUtil.m_pHerosLevelCfg[m_nProfession][1]["size"];
            finalSize = Mathf.Clamp(finalSize, minSize, Maxsize);
        }

        // The skill ratio is applied after the clamp, so it can push the size outside the table
        // range.
        finalSize *= m_fSkillRatio;

        m_fSizeScale = finalSize;

        if (changeNow)
        {
            m_pModelHolder.localScale = Vector3.one * finalSize;
        }
        // The level changes only when the chosen row's level differs from the current one.
        if ((int)m_pRoleCfg["level"] != m_nLevel)
        {
            SetLevel((int)m_pRoleCfg["level"]);
        }
    }

    /// <summary>
    /// UpgradeInit rebuilds the skill list and so loses cooldown timestamps. The first three
    /// skills' last-use times are saved and written back onto the rebuilt entries, which must exist
    /// before and after the call.
    /// </summary>
    private void RefreshLevelCfg(int templateId)
    {
        SkillData[] skillInfo = new SkillData[]{
            FindSkill(GetSkillIdByIndex(0)),
            FindSkill(GetSkillIdByIndex(1)),
            FindSkill(GetSkillIdByIndex(2)),
        };
        float[] skillLastUseTime = { skillInfo[0].m_fLastUseTime, skillInfo[1].m_fLastUseTime, skillInfo[2].m_fLastUseTime };

        UpgradeInit(templateId);

        FindSkill(GetSkillIdByIndex(0)).m_fLastUseTime = skillLastUseTime[0];
        FindSkill(GetSkillIdByIndex(1)).m_fLastUseTime = skillLastUseTime[1];
        FindSkill(GetSkillIdByIndex(2)).m_fLastUseTime = skillLastUseTime[2];
    }

    /// <summary>
    /// Returns the next level, capped by m_nMaxLevel and by the table size; for example, with max
    /// 10 and 8 rows, 3 gives 4 and 10 gives 8.
    /// </summary>
    public int GetNextLv(int lv)
    {
        lv = Mathf.Min(lv + 1, this.m_nMaxLevel);
        return Mathf.Min(lv, GameUtil.m_pHerosLevelCfg[m_nProfession].Count);
    }

    #endregion

    #region Action Control

    protected IEnumerator ActionFinishCoutine(float fActionTime, float fEffectTime, eEventType eStart, eEventType eEffect, eEventType eFinish)
    {
        FireEvent(eStart);
        // Events fire at start, at fEffectTime, and at fActionTime. Attack passes fEffectTime equal
        // to fActionTime, so Attack and AttackFinish fire in the same moment.
        yield return new WaitForSeconds(fEffectTime);
        FireEvent(eEffect);
        yield return new WaitForSeconds(fActionTime - fEffectTime);
        FireEvent(eFinish);
        m_pActionFinishCoroutine = null;
    }

    /// <summary>
    /// Normal attack, Skill and BigSkill1 all count as attacking.
    /// </summary>
    public bool IsAttacking()
    {
        return (m_MotionState == eMotionState.Attack
              || m_MotionState == eMotionState.Skill || m_MotionState == eMotionState.BigSkill1);
    }

    public bool IsRunning()
    {
        return m_MotionState == eMotionState.Run;
    }

    public bool IsJumping()
    {
        return m_MotionState == eMotionState.Jump || m_MotionState == eMotionState.JumpDown;
    }

    public bool IsJumpingUp()
    {
        return m_MotionState == eMotionState.Jump;
    }

    public bool IsMoving()
    {
        return (m_MotionState == eMotionState.MoveForward
            || m_MotionState == eMotionState.MoveBackward);
    }

    public bool IsIdle()
    {
        return m_MotionState == eMotionState.Idle;
    }

    public bool IsHurt()
    {
        return (m_MotionState == eMotionState.Hurt);
    }

    public bool IsDead()
    {
        return (m_MotionState == eMotionState.Dead);
    }

    public bool IsAimingTarget()
    {
        return (m_MotionState == eMotionState.AimTarget);
    }

    /// <summary>
    /// Checks the current animator state up to 20 times and waits 0.01 s after each check that is
    /// not "readyattack". The loop does not stop early when the state matches.
    /// </summary>
    private IEnumerator AimTargetCoutine(float fValue)
    {
        for (int i = 0; i < 20; i++)
        {
            bool bRet = m_CharacterAnimator.GetCurrAnimatorState().IsName("readyattack");
            if (!bRet)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }
    }

    public float GetSinceLastChangeStateTime()
    {
        return Time.time - this.m_fLastChangeStateTime;
    }

    public void ChangeMotionState(eMotionState eState)
    {
        ChangeMotionState(eState, null, 0f, 1f);
    }

    /// <summary>
    /// For the local player, the state is first sent over the network. The action length is divided
    /// by the animation speed; for example, 1.2 s at speed 2 gives 0.6 s. Any pending finish
    /// coroutine is stopped so its events cannot fire into the new state.
    /// </summary>
    public void ChangeMotionState(eMotionState eState, string ActionName, float ActionTime, float ActionSpeed)
    {
        if (this is Charactor2D_My)
        {
            NetMsg_Game.SendMotionState(m_nRoleId, eState, ActionName, ActionTime, ActionSpeed);
        }

        m_CurrActionName = ActionName;

        m_fLastChangeStateTime = Time.time;

        m_Animator.speed = ActionSpeed;
        ActionTime /= ActionSpeed;

        if (m_pActionFinishCoroutine != null)
        {
            StopCoroutine(m_pActionFinishCoroutine);
            m_pActionFinishCoroutine = null;
        }

        switch (eState)
        {
            case eMotionState.Idle:
                {
                    m_CharacterAnimator.DoIdle();
                }
                break;
            case eMotionState.Hurt:
                {
                    float fVal = m_CharacterAnimator.DoHurt();
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fVal, 0, Charactor2D.eEventType.None,
                        Charactor2D.eEventType.None, Charactor2D.eEventType.None));
                } break;
            case eMotionState.MoveForward:
                {
                    m_CharacterAnimator.DoRunForward();
                }
                break;
            case eMotionState.MoveBackward:
                {
                    m_CharacterAnimator.DoRunBackward();
                } break;
            case eMotionState.Jump:
                {
                    m_CharacterAnimator.DoJump();
                } break;
            case eMotionState.JumpDown:
                {
                    m_CharacterAnimator.DoJumpDown();
                } break;
            // The aim coroutine is not stored, so a later state change does not stop it.
            case eMotionState.AimTarget:
                {
                    float fVal = m_CharacterAnimator.DoAimTarget();
                    StartCoroutine(AimTargetCoutine(fVal));
                } break;
            case eMotionState.Dead:
                {
                    m_CharacterAnimator.DoDie();
                } break;
            case eMotionState.Attack:
                {
                    float fVal = 0f;
                    // Without an action name, the animator's default attack length is used; with
                    // one, the named clip plays for the given time.
                    if (ActionName == null)
                    {
                        fVal = m_CharacterAnimator.DoAttack();
                    }
                    else
                    {
                        fVal = ActionTime;
                        m_CharacterAnimator.Play(ActionName);
                    }
                    // Only Attack schedules real events; Hurt, Skill and BigSkill1 schedule None
                    // events that only clear the handle when their time ends.
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fVal, fVal, Charactor2D.eEventType.AttackStart,
                        Charactor2D.eEventType.Attack, Charactor2D.eEventType.AttackFinish));
                } break;
            case eMotionState.Skill:
                {
                    float fVal = m_CharacterAnimator.DoSkill1();
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fVal, 0, Charactor2D.eEventType.None,
                        Charactor2D.eEventType.None, Charactor2D.eEventType.None));
                } break;
            case eMotionState.BigSkill1:
                {
                    float fVal = m_CharacterAnimator.DoBigSkill1();
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fVal, 0, Charactor2D.eEventType.None,
                        Charactor2D.eEventType.None, Charactor2D.eEventType.None));
                } break;
            case eMotionState.Run:
                {
                    float fVal = 0f;
                    if (ActionName == null)
                    {
                        fVal = m_CharacterAnimator.DoRun();
                    }
                    else
                    {
                        fVal = ActionTime;
                        m_CharacterAnimator.Play(ActionName);
                    }
                    // A Run state returns to Idle through the RunFinish event after its action
                    // time.
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fVal, 0, Charactor2D.eEventType.None,
                        Charactor2D.eEventType.None, Charactor2D.eEventType.RunFinish));
                } break;
            // An unknown state logs an error and returns before m_MotionState is updated, so the
            // old state stays.
            default:
                Debug.LogError("ChangeMotionState error " + eState.ToString());
                return;
        }

        // The state is recorded last, so Is* queries made during the switch still see the previous
        // state.
        m_MotionState = eState;
    }

    protected void OnMotionStateUpdate()
    {
    }

    #endregion

    #region Skill 

    #region Skill Buff

    /// <summary>
    /// Maps config buff type ids to the component type that implements them; InitBuff fills it.
    /// </summary>
    private Dictionary<int, System.Type> m_BuffTypeMap = new Dictionary<int, System.Type>();

    /// <summary>
    /// Must run before any AddBuff, because a type missing from the map makes AddBuff return null.
    /// It also sets m_Owner to this object.
    /// </summary>
    private void InitBuff()
    {
        m_BuffTypeMap[(int)BuffType.BT_MoveSpeed] = typeof(Buff_Nothing);
        m_BuffTypeMap[(int)BuffType.BT_SpeedUp] = typeof(Buff_2);
        m_BuffTypeMap[(int)BuffType.BT_MoveSpeedDown] = typeof(Buff_3);
        m_BuffTypeMap[(int)BuffType.BT_ATKUp] = typeof(Buff_4);
        m_BuffTypeMap[(int)BuffType.BT_Protected] = typeof(Buff_5);
        m_BuffTypeMap[(int)BuffType.BT_Dizziness] = typeof(Buff_6);
        m_BuffTypeMap[(int)BuffType.BT_GodHand] = typeof(Buff_7);
        m_BuffTypeMap[(int)BuffType.BT_LabaStandingAttack] = typeof(Buff_8);
        m_BuffTypeMap[(int)BuffType.BT_BeAttacked] = typeof(Buff_9);
        m_BuffTypeMap[(int)BuffType.BT_Penetrate] = typeof(Buff_10);
        m_BuffTypeMap[(int)BuffType.BT_Silent] = typeof(Buff_11);
        m_BuffTypeMap[(int)BuffType.BT_ForbidingRun] = typeof(Buff_12);
        m_BuffTypeMap[(int)BuffType.BT_SpeedDownUpRatio] = typeof(Buff_13);
        m_BuffTypeMap[(int)BuffType.BT_GoingCrazy] = typeof(Buff_14);
        m_BuffTypeMap[(int)BuffType.BT_Bloodsucking] = typeof(Buff_15);
        m_BuffTypeMap[(int)BuffType.BT_Invincibility] = typeof(Buff_16);
        m_BuffTypeMap[(int)BuffType.BT_CritialRatio] = typeof(Buff_23);

        m_Owner = this;
    }

    /// <summary>
    /// Removes conflicting buffs before adding the new one, then adds a component of the mapped
    /// type. The component gets its config and template id, uses its own instance id as its id, and
    /// has PreStart called before it is returned.
    /// </summary>
    protected Buff AddBuff(int nBuffId)
    {
        CheckRejectBuff(nBuffId);

        JsonData buffconfig = GameUtil.m_pBuffCfg[nBuffId.ToString()];
        int nType = (int)buffconfig["type"];

        if (!m_BuffTypeMap.ContainsKey(nType))
        {
            return null;
        }

        // The buff component goes on m_Owner, which InitBuff sets to this object. A buff type
        // missing from the map returns null, which the public AddBuff overloads pass on.
        Buff pBuff = (Buff)m_Owner.gameObject.AddComponent(m_BuffTypeMap[nType]);
        pBuff.m_pBuffCfg = buffconfig;
        pBuff.m_nId = pBuff.GetInstanceID();
        pBuff.m_nTemplateId = nBuffId;
        pBuff.PreStart();

        return pBuff;
    }

    /// <summary>
    /// Adds the buff only on this client and records who made it and which skill caused it.
    /// </summary>
    public Buff AddBuff(int nBuffId, Charactor2D pMaker,int nCurrentUseSkill=-1)
    {
        Buff pBuff = AddBuff(nBuffId);
        if (pBuff == null)
        {
            return null;
        }
        pBuff.m_pMaker = pMaker;
        pBuff.m_nCurrUseSkillId = nCurrentUseSkill;
        return pBuff;
    }

    /// <summary>
    /// Same as the overload above, but also sends the buff to the network; DeploySkillEffect uses
    /// this variant.
    /// </summary>
    public Buff AddBuffAndSync(int nBuffId, Charactor2D pMaker, int nCurrentUseSkill = -1)
    {
        Buff pBuff = AddBuff(nBuffId);
        if (pBuff == null)
        {
            return null;
        }
        pBuff.m_pMaker = pMaker;
        pBuff.m_nCurrUseSkillId = nCurrentUseSkill;
        NetMsg_Game.SendAddBuff(pMaker, this, nBuffId);
        return pBuff;
    }

    /// <summary>
    /// Reads a comma-separated list of opposing buff type ids from the new buff's config. Empty
    /// entries, values of 0 or less and unmapped types are skipped. Every existing component of
    /// each listed type on this object destroys itself.
    /// </summary>
    private void CheckRejectBuff(int buffId)
    {
        string strbuffIds = (string)GameUtil.m_pBuffCfg[buffId + string.Empty]["opersiteBuffTye"];
        string[] strBuffIds = strbuffIds.Split(new char[] { ',' });
        foreach (var strbuffId in strBuffIds)
        {
            if (string.IsNullOrEmpty(strbuffId))
            {
                continue;
            }
            int nOpersiteBuffTye = int.Parse(strbuffId);
            if (nOpersiteBuffTye <= 0)
            {
                continue;
            }
            if (!m_BuffTypeMap.ContainsKey(nOpersiteBuffTye))
            {
                continue;
            }
            Component[] buffComponent = this.GetComponents(m_BuffTypeMap[nOpersiteBuffTye]);
            foreach (var buff in buffComponent)
            {
                if (buff)
                {
                    (buff as Buff).DestroyMyself();
                }
            }
        }
    }

    public void DelBuff(int nBuffId)
    {
    }
    #endregion

    public bool IsApplyedDamage()
    {
        return this.m_bApplyedDamage;
    }
    #endregion
    #region Skill CD

    /// <summary>
    /// Static, so every character shares one skill table; it must run before any skill lookup.
    /// </summary>
    public static void InitSkill()
    {
        m_pSkillCfg = GameUtil.m_pSkillCfg;
    }

    #region Skill List

    /// <summary>
    /// Ordered skill slots; indexes 0 to 2 carry special meaning for CheckCanUseSkill,
    /// UseSkillCoutine and RefreshLevelCfg.
    /// </summary>
    public List<SkillData> m_SkillList = new List<SkillData>();

    #endregion

    public SkillData FindSkill(int nSkillId)
    {
        foreach (SkillData data in m_SkillList)
        {
            if (data.m_nSkillId == nSkillId)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Rejects duplicates and returns false, which is why BuildSkillList can append FixedSkill ids
    /// safely. A new entry starts with the default last-use time.
    /// </summary>
    public bool AddSkill(int nSkillId)
    {
        if (FindSkill(nSkillId) != null)
        {
            return false;
        }
        SkillData data = new SkillData();
        data.m_nSkillId = nSkillId;

        m_SkillList.Add(data);
        return true;
    }

    public void DelSkill(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        if (data == null)
        {
            return;
        }

        m_SkillList.Remove(data);
    }

    /// <summary>
    /// Keeps the entry's list position and last-use time, so the new id inherits the slot and the
    /// running cooldown.
    /// </summary>
    public void ReplaceSkill(int nOldSkillId, int nNewSkillId)
    {
        SkillData data = FindSkill(nOldSkillId);
        if (data == null)
        {
            return;
        }
        data.m_nSkillId = nNewSkillId;
        data.m_NewBulletPrefab = null;
    }

    #region Skill Attr

    /// <summary>
    /// Returns readiness from 0 to 1, where 1 means ready. A related skill makes the longer
    /// cooldown and the later use time count; for example, coolTime 5 used 2 s ago gives 0.4. An
    /// unknown id returns 0.
    /// </summary>
    public float GetSkillCoolTime(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        if (data != null)
        {
            JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
            float fTotalTime = ((float)(double)skillconfig["coolTime"]);
            float fUseTime = data.m_fLastUseTime;
            float fTotalTime2 = 0;
            float fUseTime2 = 0;
            int nRelatedSkillId = (int)skillconfig["relatedSkillId"];
            if (nRelatedSkillId > 0)
            {
                JsonData skillconfig2 = m_pSkillCfg[nRelatedSkillId + string.Empty];
                if (skillconfig2 != null)
                {
                    fTotalTime2 = (float)(double)skillconfig2["coolTime"];
                    SkillData data2 = FindSkill(nRelatedSkillId);
                    if (data2 != null)
                    {
                        fUseTime2 = data2.m_fLastUseTime;
                    }
                }
            }
            fTotalTime = Mathf.Max(fTotalTime, fTotalTime2);
            fUseTime = Mathf.Max(fUseTime2, fUseTime);
            float fRet = (Time.time - fUseTime) / fTotalTime;
            fRet = fRet > 1 ? 1 : fRet;
            return fRet;
        }
        return 0;
    }

    /// <summary>
    /// Seconds left without the related-skill rule; the value goes negative once the skill is
    /// ready.
    /// </summary>
    public float GetSkillCDTime(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        if (data != null)
        {
            JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
            float fTotalTime = (float)(double)skillconfig["coolTime"];
            float fTimeLeft = fTotalTime - (Time.time - data.m_fLastUseTime);
            return fTimeLeft;
        }
        return 0;
    }

    /// <summary>
    /// Seconds until MP covers the cost, using "recoveryTime" as a rate; for example, cost 50, MP
    /// 20 and rate 10 give 3. The value is negative when MP already covers the cost.
    /// </summary>
    public float GetEnergyCountTime(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        if (data != null)
        {
            JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
            float fcost = (float)(double)skillconfig["energyconsumption"];
            float fSpeed = (float)(double)m_pRoleCfg["recoveryTime"];
            float fTimeleft = 0;
            fTimeleft = (fcost - m_fMp) / fSpeed;
            return fTimeleft;
        }
        return 0;
    }

    /// <summary>
    /// Same calculation as the MP version, but for skill points using "SkillrecoveryTime".
    /// </summary>
    public float GetSkillCountTime(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        if (data != null)
        {
            JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
            float fcost = (float)(double)skillconfig["skillconsumption"];
            float fSpeed = (float)(double)m_pRoleCfg["SkillrecoveryTime"];
            float fTimeleft = (fcost - m_fSp) / fSpeed;
            return fTimeleft;
        }
        return 0;
    }

    public int GetSkillHandleType(int nSkillId)
    {
        JsonData skillconfig = m_pSkillCfg[nSkillId.ToString()];
        return (int)skillconfig["handleType"];
    }

    //是否可以被存盘
    public bool CanSkillBePackage(int nSkillId)
    {
        JsonData skillconfig = m_pSkillCfg[nSkillId.ToString()];
        return ((int)skillconfig["package"] == 1) ? true : false;
    }


    /// <summary>
    /// Returns -1 when the list has fewer entries than the index needs.
    /// </summary>
    public int GetSkillIdByIndex(int nIndex)
    {
        if (m_SkillList.Count <= nIndex)
        {
            return -1;
        }
        return m_SkillList[nIndex].m_nSkillId;
    }

    public JsonData GetSkillJsonDataByIndex(int nIndex)
    {
        return m_pSkillCfg[m_SkillList[nIndex].m_nSkillId.ToString()];
    }

    public JsonData GetSkillJsonDataBySkillId(int nSkillId)
    {
        return m_pSkillCfg[nSkillId.ToString()];
    }

    public float GetSkillMpCost(int nSkillId)
    {
        JsonData skillconfig = m_pSkillCfg[nSkillId.ToString()];
        return (float)(double)skillconfig["energyconsumption"];
    }

    public float GetSkillSpCost(int nSkillId)
    {
        JsonData skillconfig = m_pSkillCfg[nSkillId.ToString()];
        return (float)(double)skillconfig["skillconsumption"];
    }

    public float GetMPRecoverSpeed(int nSkillId)
    {
        return (float)(double)m_pRoleCfg["recoveryTime"];
    }

    public float GetSPRecoverSpeed(int nSkillId)
    {
        return (float)(double)m_pRoleCfg["SkillrecoveryTime"];
    }

    public int GetSkillDamage(int nSkillId)
    {
        return (int)m_pSkillCfg[nSkillId.ToString()]["damage"];
    }

    #endregion

    private WillUseSkillData m_WillUseSkillData = null;
    private JsonData m_LastUseSkillData = null;
    public int m_nCurrentSkillId;
    public System.Action<int> m_OnFinishUseSkill = null;
    /// <summary>
    /// Pending cast data kept from UseSkillCoutine until DeploySkillEffect. m_BuffList maps buff id
    /// to target type.
    /// </summary>
    private class WillUseSkillData
    {
        public Dictionary<int, int> m_BuffList = null;
        public int m_nSkillId = -1;
        public int m_nBulletID = -1;
        public float m_fPowerPercent = 1.0f;
        public float m_fAimTargetAngle = -1;
    }

    /// <summary>
    /// Discards any charge effect and logs the reason only for the local player.
    /// </summary>
    private void UseSkillError(string reson)
    {
        if (m_pSkillChargeEffect != null)
        {
            GameObject.Destroy(m_pSkillChargeEffect);
        }

        if (this is Charactor2D_My)
        {
            Debug.Log(reson);
        }
    }

    /// <summary>
    /// A dead or protected character cannot cast. While attacking or running, a new skill cuts in
    /// only if its config priority is higher than that of the last skill used. Otherwise it needs
    /// no active attack and no held skill coroutine. After CheckCanUseSkill passes, any earlier
    /// coroutine is stopped before the new cast starts.
    /// </summary>
    public void UseSkill(int nSkillId)
    {
        if (IsDead())
        {
            return;
        }
        if (m_bIsProtected)
        {
            return;
        }

        if (IsAttacking() || IsRunning())
        {
            if (m_LastUseSkillData != null)
            {
                JsonData skillconfig = m_pSkillCfg[nSkillId.ToString()];
                if ((int)skillconfig["priority"] <= (int)m_LastUseSkillData["priority"])
                {
                    return;
                }
            }
            else if (IsAttacking() || m_UseSkillCoroutine != null)
            {
                return;
            }
        }
        else
        {
            if (IsAttacking() || m_UseSkillCoroutine != null)
            {
                return;
            }
        }

        string reson = CheckCanUseSkill(nSkillId);
        if (reson != null)
        {
            UseSkillError(reson);
            return;
        }

        if (m_UseSkillCoroutine != null)
        {
            StopCoroutine(m_UseSkillCoroutine);
            m_UseSkillCoroutine = null;
            m_LastUseSkillData = null;
        }

        m_nCurrentSkillId = nSkillId;

        m_UseSkillCoroutine = StartCoroutine(UseSkillCoutine(nSkillId));
    }

    /// <summary>
    /// Expects the skill to be in the list, because its entry is looked up before the cost is read.
    /// </summary>
    public bool CheckSkillEnoughMP(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
        if (m_fMp < (float)(double)skillconfig["energyconsumption"])
        {
            return false;
        }

        return true;
    }

    public bool CheckSkillEnoughSp(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
        if (m_fSp < (float)(double)skillconfig["skillconsumption"])
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fills the values for cooldown display. MP cost is checked first, then SP cost, and only a
    /// skill that costs neither uses time-based cooldown with the related-skill rule. For example,
    /// cost 50 with 20 MP gives ratio 0.4.
    /// </summary>
    public tagSkillInfoData GetSkillCDInfo(int nSkillId)
    {
        float cost = GetSkillMpCost(nSkillId);
        float skillCost = GetSkillSpCost(nSkillId);
        tagSkillInfoData tagSkilParam = new tagSkillInfoData();

        if (cost > 0)
        {
            if (CheckSkillEnoughMP(nSkillId) == true)
            {
                tagSkilParam.fCDRatio = 1;
                tagSkilParam.fCDLeft = 0;
            }
            else
            {
                tagSkilParam.fCDRatio = Mathf.Clamp01(m_fMp / cost);
                tagSkilParam.fCDLeft = (cost - m_fMp) / GetMPRecoverSpeed(nSkillId);
            }
        }
        else if(skillCost > 0)
        {
            if (CheckSkillEnoughSp(nSkillId) == true)
            {
                tagSkilParam.fCDRatio = 1;
                tagSkilParam.fCDLeft = 0;
            }
            else
            {
                tagSkilParam.fCDRatio = Mathf.Clamp01(m_fSp / skillCost);
                tagSkilParam.fCDLeft = (skillCost - m_fSp) / GetSPRecoverSpeed(nSkillId);
            }
        }
        else
        {
            SkillData skill = FindSkill(nSkillId);
            float lastUseTime = skill.m_fLastUseTime;
            int nRelatedSkillId = (int)m_pSkillCfg[nSkillId + string.Empty]["relatedSkillId"];
            if (nRelatedSkillId > 0 && FindSkill(nRelatedSkillId) != null)
            {
                lastUseTime = Mathf.Max(lastUseTime, FindSkill(nRelatedSkillId).m_fLastUseTime);
            }
            float maxCooldown = (float)(double)m_pSkillCfg[nSkillId + ""]["coolTime"];
            float remainTime = Time.time - lastUseTime;
            if (remainTime > maxCooldown)
            {
                tagSkilParam.fCDRatio = 1;
                tagSkilParam.fCDLeft = 0;
            }
            else
            {
                tagSkilParam.fCDRatio = Mathf.Clamp01((Time.time - lastUseTime) / maxCooldown);
                tagSkilParam.fCDLeft = maxCooldown - (Time.time - lastUseTime);
            }
        }

        return tagSkilParam;
    }

    public int GetSkillAttackDistance(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
        return (int)skillconfig["shootDistance"];
    }

    /// <summary>
    /// Returns the first failing reason as a string, or null if casting is allowed. Checks run in
    /// this order: the attack and sprint flags for slots 0 and 1, cooldown, the "preUseTime" window
    /// since the last use, MP, SP, and finally m_bCanUseSkill, which still allows slots 0 and 1.
    /// </summary>
    public string CheckCanUseSkill(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];

        if (!m_bCanAttack && GetSkillIdByIndex(0) == nSkillId)
        {
            return "不允许使用技能";
        }

        if (!m_bCanSprint && GetSkillIdByIndex(1) == nSkillId)
        {
            return "不允许冲刺";
        }

        if (GetSkillCoolTime(data.m_nSkillId) < 1)
        {
            return "CD冷却中";
        }

        if (Time.time - data.m_fLastUseTime < (float)(double)skillconfig["preUseTime"])
        {
            return "施法时间内";
        }

        if (CheckSkillEnoughMP(nSkillId) == false)
        {
            return "能量不足";
        }

        if (CheckSkillEnoughSp(nSkillId) == false)
        {
            return "技能点不足";
        }

        if (m_bCanUseSkill == false)
        {
            int sprintSkillId = GetSkillIdByIndex(0);
            int unlimitedSkillId = GetSkillIdByIndex(1);
            if (nSkillId != sprintSkillId && nSkillId != unlimitedSkillId)
            {
                return "复活无敌状态中，不允许使用技能:" + nSkillId;
            }
        }

        return null;
    }

    /// <summary>
    /// Pending buffs are dropped if the caster died. Target type 3 sends a buff to every living
    /// character in the caster's camp, type 2 to each living entry in m_AttackTargetList, and any
    /// other value to the caster. Buff ids of 0 or less are skipped. The pending data is then
    /// cleared and finish listeners are notified.
    /// </summary>
    public void DeploySkillEffect()
    {
        if (IsDead() || m_nHp <= 0)
        {
            m_WillUseSkillData = null;
        }
        if (m_WillUseSkillData == null)
        {
            return;
        }

        int nSkillId = m_WillUseSkillData.m_nSkillId;
        foreach (KeyValuePair<int, int> buffInfo in m_WillUseSkillData.m_BuffList)
        {
            int nBuffId = buffInfo.Key;
            if (nBuffId <= 0)
            {
                continue;
            }

            if (buffInfo.Value == 3)
            {
                List<Charactor2D> allCharactor = GameUtil.GetAllCharactor();
                foreach (Charactor2D pCharactor in allCharactor)
                {
                    if (pCharactor.IsDead())
                    {
                        continue;
                    }
                    if (pCharactor.m_eCamp == m_eCamp)
                    {
                        pCharactor.AddBuffAndSync(nBuffId, this, nSkillId);
                    }
                }
            }
            else if (buffInfo.Value == 2)
            {
                for (int i = 0; i < m_AttackTargetList.Count; ++i)
                {
                    Charactor2D pTarget = m_AttackTargetList[i];
                    if (pTarget == null || pTarget.IsDead())
                    {
                        continue;
                    }
                    pTarget.AddBuffAndSync(nBuffId, this, nSkillId);
                }
            }
            else
            {
                AddBuffAndSync(nBuffId, this, nSkillId);
            }
        }

        m_WillUseSkillData = null;
        OnFinishUseSkill(nSkillId);
    }

    /// <summary>
    /// Records this config as the last skill used so priority checks can read it. The body runs to
    /// the end within the frame UseSkill starts it.
    /// </summary>
    private IEnumerator  UseSkillCoutine(int nSkillId)
    {
        SkillData data = FindSkill(nSkillId);
        JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
        m_LastUseSkillData = skillconfig;
        m_nLastUseSkillId = nSkillId;

        if (data == null || skillconfig == null || skillconfig == null)
        {
            Debug.LogError("技能错误" + nSkillId);
            yield break;
        }

        m_fSkillAimingTime = 0;

        m_bApplyedDamage = false;
        float fPowerPercent = 1.0f;
        if (m_pSkillChargeEffect != null)
        {
            GameObject.Destroy(m_pSkillChargeEffect);
        }

        eMotionState eMotion = eMotionState.Attack;
        float actionSpeed = 1f;
        // Slots 0 and 2 use their own animation speeds from the role config. Slot 1 plays as Run
        // and first removes every Buff_2 on this object.
        if (GetSkillIdByIndex(0) == nSkillId)
        {
            actionSpeed = (float)(double)m_pRoleCfg["skill_speed_1"];
        }
        if (GetSkillIdByIndex(2) == nSkillId)
        {
            actionSpeed = (float)(double)m_pRoleCfg["skill_speed_3"];
        }
        if (GetSkillIdByIndex(1) == nSkillId)
        {
            eMotion = eMotionState.Run;

            Buff_2[] speedUpBuffs = GetComponents<Buff_2>();
            foreach (Buff_2 buff in speedUpBuffs)
            {
                buff.RealDestroyMyself();
            }
        }

        // MP and SP costs come straight from config. The HP cost is a fraction of current HP; for
        // example, HP 200 with 0.1 gives -20, and AddHp's third argument sets HP to 180.
        AddMp(-(float)(double)skillconfig["energyconsumption"]);
        int nDecHp = (int)(m_nHp * -(float)(double)skillconfig["hpyconsumption"]);
        AddHp(nDecHp, null, m_nHp + nDecHp);
        AddSp(-(float)(double)skillconfig["skillconsumption"]);


        m_WillUseSkillData = new WillUseSkillData();
        m_WillUseSkillData.m_BuffList = new Dictionary<int, int>();
        // Buffs are keyed by id, so when buffId2 equals buffId, the second target type is dropped.
        m_WillUseSkillData.m_BuffList.Add((int)skillconfig["buffId"], (int)skillconfig["buffTargetType1"]);

        int nBuffId2 = (int)skillconfig["buffId2"];
        if (!m_WillUseSkillData.m_BuffList.ContainsKey(nBuffId2))
        {
            m_WillUseSkillData.m_BuffList.Add(nBuffId2, (int)skillconfig["buffTargetType2"]);
        }
        m_WillUseSkillData.m_fPowerPercent = fPowerPercent;
        m_WillUseSkillData.m_nSkillId = nSkillId;
        m_WillUseSkillData.m_fAimTargetAngle = -1;

        string actionName = (string)skillconfig["action"];// 子弹射出的动作
        float actionTime = (float)(double)skillconfig["actiontime"];// 动作时间
        // The cooldown starts when the cast starts; OnEventAttackFinish can restart it at the end
        // for PostCD skills.
        data.m_fLastUseTime = Time.time;
        if (actionName.Length > 0)
        {
            ChangeMotionState(eMotion, actionName, actionTime, actionSpeed);
        }
        else
        {
            ChangeMotionState(eMotion);
        }

        // Skills with no skill event apply their buffs at once. Otherwise the pending data waits
        // for a later DeploySkillEffect call.
        if ((int)skillconfig["IsHaveSkillEvent"] == 0)
        {
            DeploySkillEffect();
        }

        yield break;
    }



    public int GetBuffBySkillId(int skillId)
    {
        SkillData data = FindSkill(skillId);
        JsonData skillconfig = m_pSkillCfg[data.m_nSkillId.ToString()];
        return (int)skillconfig["buffId"];
    }

    /// <summary>
    /// Virtual hook for the end of a cast; the base version forwards the skill id to
    /// m_OnFinishUseSkill when a listener is set.
    /// </summary>
    public virtual void OnFinishUseSkill(int nSkillId)
    {
        if (m_OnFinishUseSkill != null)
        {
            m_OnFinishUseSkill(nSkillId);
        }
    }

    #endregion
}
