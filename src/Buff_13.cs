/*
 * Auto-attack buff: the owner chases its tracking target and, every 0.1 s, tests whether that
 * target lies in a fan in front of it. On a hit, or when the owner already has attack targets, the
 * local player's first skill is used and the buff ends. Its Start replaces the base one, so the
 * owner's config flags are left untouched.
 */
using UnityEngine;

internal class Buff_13 : Buff
{
    private float m_fRadius;
    private float m_fAngle;

    void Start()
    {
        m_fAngle = (float)(double)GameUtil.m_pGeneralCfg["AttackTestingAngle"];
        float minDistance = (float)(double)GameUtil.m_pGeneralCfg["AttackTestingMinDistance"];
        float maxDistance = (float)(double)GameUtil.m_pGeneralCfg["AttackTestingMaxDistance"];
        // Fan radius scales with level: with min 2, max 6 and level 5 of 10, Lerp(2, 6, 0.5) gives
        // 4.
        m_fRadius = Mathf.Lerp(minDistance, maxDistance, (float)m_Owner.m_nLevel / (float)m_Owner.m_nMaxLevel);
        InvokeRepeating("CheckAndAttackTarget", 0.1f, 0.1f);
    }

    void Update()
    {
        if (m_Owner.m_bCanMove && m_Owner.m_TrackingTarget && !m_Owner.m_TrackingTarget.m_bIsProtected)
        {
            m_Owner.Move(m_Owner.m_TrackingTarget.transform.position);
        }

        if (m_Owner.m_bCanAttack && m_Owner.m_AttackTargetList != null && m_Owner.m_AttackTargetList.Count > 0
            && m_Owner is Charactor2D_My)
        {
            // A non-null result skips using the skill this frame, and a later frame tries again.
            if (m_Owner.CheckCanUseSkill(m_Owner.GetSkillIdByIndex(0)) != null)
            {

                return;
            }
            m_Owner.UseSkill(m_Owner.GetSkillIdByIndex(0));
            m_Owner.m_TrackingTarget = null;
            DestroyMyself();
        }
    }

    private void CheckAndAttackTarget()
    {
        // Facing comes from the model holder's right axis, flattened to the XY plane.
        Vector3 forwardDir = m_Owner.m_pModelHolder.right;
        forwardDir.z = 0;
        if (!m_Owner.m_TrackingTarget)
        {
            return;
        }
        Collider[] cols = m_Owner.m_TrackingTarget.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            // Colliders named AttackBox are ignored; only the target's other colliders count.
            if (string.Equals(cols[i].name, "AttackBox"))
            {
                continue;
            }
            if (GameUtil.CheckColliderInFan(cols[i], transform.position, m_fRadius, forwardDir.normalized, m_fAngle)
                && m_Owner is Charactor2D_My)
            {
                if (m_Owner.CheckCanUseSkill(m_Owner.GetSkillIdByIndex(0)) != null)
                {

                    return;
                }
                m_Owner.UseSkill(m_Owner.GetSkillIdByIndex(0));
                m_Owner.m_TrackingTarget = null;
                DestroyMyself();
                return;
            }
        }
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        CancelInvoke("CheckAndAttackTarget");
    }

    private void OnGUI()
    {
    }
}
