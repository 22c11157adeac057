/*
 * Drives one monster's movement and attacks from commands set by MonsterAIMgr. With no attack
 * target it walks to TargetPos and then keeps drifting along its last heading. With a target it
 * chases that target and fires the sprint and skill abilities when they are allowed. Contact
 * triggers on the model's sphere collider fill the owner's attack target list and start a contact
 * timer, and for type 1 they launch the basic attack after m_fDelayTime. FinishUseSkill deals
 * damage to that list when a skill ends. On death, the monster waits for a Buff_5 component to
 * disappear, then unregisters and destroys its object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MonsterAI : MonoBehaviour
{
    public Charactor2D m_pOwner;

    public int typeId = 1; //1-普通,2-红名,3-惊喜鱼,4-狂喜鱼

    public Charactor2D AttackTarget
    {
        set
        {
            m_pAttackTarget = value;
            m_fStartAttackTime = Time.time;
        }
    }

    private Charactor2D m_pAttackTarget;
    private Vector3 m_vTargetPos = Vector3.zero;
    private float m_fStartAttackTime;
    public float m_fDelayTime;
    /// <summary>
    /// Time of first contact in the current contact run; 0 means no run is active.
    /// </summary>
    private float m_fCollisionStartTime = 0;
    private float m_fLastAttackTime;

    /// <summary>
    /// Latches once the monster is within 0.5 units of TargetPos, after which it stops steering and
    /// keeps its last direction.
    /// </summary>
    bool m_bHasApproach = false;
    Vector3 m_vLastDir = Vector3.zero;

    public bool m_bCanSprint;
    public bool m_bCanUseSkill;
    public int m_nId;

    private void Awake()
    {
        m_pOwner = GetComponent<Charactor2D>();
    }

    Transform m_pEffect_createItem;
    void Start()
    {
        if (!m_pOwner)
        {
            m_pOwner = GetComponent<Charactor2D>();
        }
        m_pOwner.m_vAutoDir = Vector3.zero;
        try
        {
            // Failures such as a model without a SphereCollider are swallowed, and the monster is
            // left without contact attacks.
            ColliderNotify script = m_pOwner.m_pModel.transform.GetComponentInChildren<SphereCollider>().gameObject.AddComponent<ColliderNotify>();
            script.m_OnTriggerEnter = OnAttackTrigger;
            script.m_OnTriggerStay = OnAttackTrigger;
            script.m_OnTriggerExit = OnAttackExit;
        }
        catch { }

        m_pOwner.m_OnFinishUseSkill = FinishUseSkill;


        if (typeId == 3 || typeId == 4)
        {
            UIBattle.instance.CreateSurprisedFishTip(m_pOwner);
            MiniMap.instance.CreateSurpriseFishInMini(this);

            // Type 3 and 4 monsters always get a screen tip and a minimap marker; the text notice
            // also needs more than one registered monster.
            if (MonsterAIMgr.instance.m_pMonsterDict.Count > 1)
            {
                string str_tips = (typeId == 3) ? "惊喜鱼出现了,有很厉害的道具掉落哦~" : "狂喜鱼出现了,会持续掉落道具哦~";
                GameUtil.ShowTips(str_tips);
            }
        }
    }

    public Vector3 TargetPos
    {
        get { return m_vTargetPos; }
        set
        {
            m_vTargetPos = value;
            if (m_pOwner == null) return;
            m_pOwner.Move(m_vTargetPos);
            // A new destination clears the arrival latch and drops any attack target, so the
            // monster goes back to walking.
            m_bHasApproach = false;
            m_pAttackTarget = null;
        }
    }

    void Update()
    {
        if (!m_pAttackTarget)
        {
            if (!m_pOwner.IsAttacking() && m_pOwner.m_bCanMove == true)
            {
                // The monster heads for TargetPos until it is within 0.5 units, remembering the
                // direction. After that it aims one unit ahead along that direction each frame, so
                // it keeps moving past the point.
                if (Vector3.Distance(m_vTargetPos, transform.position) > 0.5f && !m_bHasApproach)
                {
                    m_pOwner.Move(m_vTargetPos);
                    m_vLastDir = (m_vTargetPos - transform.position).normalized;
                }
                else
                {
                    m_bHasApproach = true;
                    m_pOwner.Move(transform.position + m_vLastDir);
                }
            }
        }
        else
        {
            if (m_pOwner.m_bCanMove)
            {
                if (!m_pAttackTarget.m_bIsProtected)
                {
                    m_pOwner.Move(m_pAttackTarget.transform.position);
                }
                else
                {
                    // Dropping a protected target switches the monster back to walking on the next
                    // frame.
                    m_pAttackTarget = null;
                }
            }

            if (m_bCanSprint)
            {
                // The owner's skill at index 1 is used as the sprint; it fires whenever
                // CheckCanUseSkill returns null or empty.
                int nSkillId = m_pOwner.GetSkillIdByIndex(1);
                string strErr = m_pOwner.CheckCanUseSkill(nSkillId);
                if (string.IsNullOrEmpty(strErr))
                {
                    m_pOwner.UseSkill(nSkillId);
                }
            }

            if (!m_pOwner.IsRunning() && m_bCanUseSkill)
            {
                // The skill at index 2 is tried only while the owner is not running, and only when
                // its id is positive.
                int nSkillId = m_pOwner.GetSkillIdByIndex(2);
                if (nSkillId > 0)
                {
                    string strErr = m_pOwner.CheckCanUseSkill(nSkillId);
                    if (string.IsNullOrEmpty(strErr))
                    {
                        m_pOwner.UseSkill(nSkillId);
                    }
                }
            }
        }
        if (!m_pOwner.IsAttacking() && !m_pOwner.IsRunning() && !m_pOwner.IsHurt() && !m_pOwner.IsMoving())
        {
            // An owner that is doing nothing receives MoveForward on every such frame.
            m_pOwner.FireEvent(Charactor2D.eEventType.MoveForward, null);
        }

        CheckTargetValid();
    }

    void OnAttackTrigger(Collider other)
    {
        // Only type 1 monsters attack on contact; other types ignore the trigger.
        if (typeId != 1)
        {
            return;
        }
        Charactor2D target = other.GetComponentInParent<Charactor2D>();
        if (!target)
        {
            return;
        }

        if (!m_pOwner.m_AttackTargetList.Contains(target))
        {
            m_pOwner.m_AttackTargetList.Add(target);
        }
        // First contact starts the timer and returns; e.g. with m_fDelayTime 0.8 and contact at
        // 10.0, TriggerStay calls attack from 10.8 on.
        if (m_fCollisionStartTime <= 0)
        {
            m_fCollisionStartTime = Time.time;
            return;
        }

        if (Time.time - m_fCollisionStartTime < m_fDelayTime)
        {
            return;
        }

        if (!m_pOwner.IsAttacking())
        {
            int nSkillId = m_pOwner.GetSkillIdByIndex(0);

            // The attack goes ahead only when CheckCanUseSkill returns null.
            if (m_pOwner.CheckCanUseSkill(nSkillId) != null)
            {
                return;
            }
            m_pOwner.UseSkill(nSkillId);
        }
    }

    void CheckTargetValid()
    {
        // Iterating backward keeps RemoveAt from skipping entries; destroyed targets, dead targets
        // and those at 0 HP leave the list.
        for (int i = m_pOwner.m_AttackTargetList.Count - 1; i >= 0; i--)
        {
            Charactor2D pChar = m_pOwner.m_AttackTargetList[i];
            if (pChar != null)
            {
                if (pChar.IsDead() || pChar.m_nHp <= 0)
                {
                    m_pOwner.m_AttackTargetList.RemoveAt(i);
                    continue;
                }
            }
            else
            {
                m_pOwner.m_AttackTargetList.RemoveAt(i);
            }

        }
    }

    void FinishUseSkill(int nSkillId)
    {
        // Damage is dealt once per skill end, and only if targets exist and the owner has not
        // already applied damage.
        if (m_pOwner.m_AttackTargetList.Count > 0 && !m_pOwner.IsApplyedDamage())
        {
            int nDamage = m_pOwner.GetSkillDamage(nSkillId);

            for (int i = m_pOwner.m_AttackTargetList.Count - 1; i >= 0; i--)
            {
                Charactor2D other = m_pOwner.m_AttackTargetList[i];
                if (!other)
                {
                    m_pOwner.m_AttackTargetList.RemoveAt(i);
                    continue;
                }
                if (nDamage > 0)
                {
                    // The skill config is keyed by the skill id as a string and supplies the
                    // enemySkillId passed to BattleUtil.OnDamage.
                    int nEnemySkillId = (int)GameUtil.m_pSkillCfg[nSkillId + ""]["enemySkillId"];
                    BattleUtil.OnDamage(m_pOwner, other, nDamage,nEnemySkillId);
                }
            }
            // With zero damage the targets stay listed for the next skill; the timer resets either
            // way, so the delay starts over.
            if (nDamage > 0)
            {
                m_pOwner.m_AttackTargetList.Clear();
            }
            m_fCollisionStartTime = 0;
        }
    }

    void OnAttackExit(Collider other)
    {
        // Unlike the enter path, exit finds the character through the collider's attached
        // Rigidbody, so colliders without one are ignored.
        if (!other.attachedRigidbody)
        {
            return;
        }
        Charactor2D target = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (!target)
        {
            return;
        }

        if (m_pOwner.m_AttackTargetList.Contains(target))
        {
            m_pOwner.m_AttackTargetList.Remove(target);
        }
        // With nobody left in contact, the next contact starts a fresh delay.
        if (m_pOwner.m_AttackTargetList.Count == 0)
        {
            m_fCollisionStartTime = 0;
        }
    }
    public void OnHurt(Charactor2D pAttacker)
    {
        if (typeId == 3)
        {
            if (pAttacker)
            {
                ShowEffect();
            }
        }
    }
    private void ShowEffect()
    {
        // Only one hit light exists at a time; a new one can spawn once DelayAction destroys the
        // current one after 1.5.
        if (m_pEffect_createItem)
        {
            return;
        }
        //Effect_900000hitlight
        m_pEffect_createItem = AssetMgr.instance.LoadInstance("Prefabs/Effect/Effect_900000hitlight").transform;
        m_pEffect_createItem.parent = transform;
        m_pEffect_createItem.localPosition = Vector3.forward * -3;
        m_pEffect_createItem.localScale = Vector3.one;
        m_pEffect_createItem.localRotation = Quaternion.identity;

        DelayAction script = m_pEffect_createItem.gameObject.AddComponent<DelayAction>();
        script.m_fTime = 1.5f;
        script.m_DelayAction = delegate ()
        {
            Destroy(m_pEffect_createItem.gameObject);
        };
    }

    public void OnDead()
    {
        // Coroutines cannot start on an inactive GameObject, so a hidden monster is left as it is.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(OnMonsterDead());
    }

    IEnumerator OnMonsterDead()
    {
        var buff = GetComponent<Buff_5>();
        // The component is fetched once; Unity's null check turns false when it is destroyed,
        // which ends the wait.
        while (buff)
        {
            yield return new WaitForEndOfFrame();
        }

        if (typeId == 3 || typeId == 4)
        {
            // Type 3 and 4 monsters stay one extra second before removal.
            yield return new WaitForSeconds(1);
        }
        MonsterAIMgr.instance.m_pMonsterDict.Remove(m_nId);
        GameObject.Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Also unregisters when the object is destroyed by some other path, so the dictionary
        // holds no destroyed monsters.
        if (MonsterAIMgr.instance.m_pMonsterDict.ContainsKey(m_nId))
        {
            MonsterAIMgr.instance.m_pMonsterDict.Remove(m_nId);
        }
    }
}
