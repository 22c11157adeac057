/*
 * Attack wind-up. On start, a local player with an active model takes as tracking target the first
 * other Enemy-layer character inside a sphere 1.2 times its scaled sphere collider. In LateUpdate
 * after param1 seconds, while the owner is attacking in Readyattack with targets, it fires the
 * related skill. If any target carries a shield Buff_16, it instead goes idle and removes those
 * shield buffs, sending a network delete for each.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

class Buff_6 : Buff
{    
    //动作时间限制（如果过了这个时间点，将会启动后续的Buff）
    float m_fActionTimeLimit;

    public override void Start()
    {
        base.Start();

        // Read before the early returns, so LateUpdate has the limit for every owner.
        m_fActionTimeLimit = (float)(double)m_pBuffCfg["param1"];

        if (!(m_Owner is Charactor2D_My))
        {
            return;
        }
     
        if(!m_Owner.m_pModelHolder.gameObject.activeInHierarchy)
        {
            return;
        }

        // The world scale is the collider's local x times its parent's local x times the model
        // holder's x; e.g. 0.5 * 2 * 1.5 = 1.5, so a radius of 1 is checked at 1.8.
        SphereCollider sphereCldr = m_Owner.GetComponentInChildren<SphereCollider>();

        //计算碰撞盒缩放
        float fScaleX = (sphereCldr.transform.localScale.x * sphereCldr.transform.parent.localScale.x *
           m_Owner.m_pModelHolder.localScale.x);

        //进行AI碰撞盒检测
        Collider []colliders = Physics.OverlapSphere(sphereCldr.transform.position,
                             sphereCldr.radius * fScaleX * 1.2f);

        int nEnemyLayer = LayerMask.NameToLayer("Enemy");
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject.layer != nEnemyLayer)
            {
                continue;
            }

            if (colliders[i] == sphereCldr)
            {
                continue;
            }

            //获取到这个碰撞器对应的Charactor2D组件
            Charactor2D tmpC2d = colliders[i].GetComponentInParent<Charactor2D>();
            // Colliders belonging to the owner itself are skipped.
            if (tmpC2d && tmpC2d == m_Owner)
            {
                continue;
            }

            if (tmpC2d)
            {
                ((Charactor2D_My)m_Owner).m_TrackingTarget = tmpC2d;
                break;
            }
        }

    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (GetLiveTime() > m_fActionTimeLimit && m_Owner.IsAttacking()
            && m_Owner.m_AttackTargetList.Count > 0 && m_Owner.m_CurrActionName == "Readyattack")
        {
            //当受击对象是护盾保护的时候，我们就不发出攻击
            List<Charactor2D> attTargets = new List<Charactor2D>();
            for (int i = 0; i < m_Owner.m_AttackTargetList.Count; i++)
            {
                Charactor2D attTarget = m_Owner.m_AttackTargetList[i];
                Buff_16 b16sr = attTarget.GetComponent<Buff_16>();
                if (b16sr && b16sr.IsShieldItem)
                {
                    attTargets.Add(attTarget);
                }
            }

            if (attTargets.Count <= 0)
            {
                //当攻击前摇动作完毕，并且攻击对象盒子碰到了敌人，发出攻击
                int nRelatedSkillId = (int)GameUtil.m_pSkillCfg["" + m_Owner.m_nCurrentSkillId]["relatedSkillId"];
                m_Owner.UseSkill(nRelatedSkillId);
            }
            else
            {
                m_Owner.ChangeMotionState(Charactor2D.eMotionState.Idle);
                for (int i = 0; i < attTargets.Count; i++)
                {
                    Charactor2D attTarget = attTargets[i];
                    Buff_16 b16sr = attTarget.GetComponent<Buff_16>();
                    // The network delete is sent before the shield buff is torn down locally.
                    NetMsg_Game.SendDelBuff(attTarget, b16sr.m_nTemplateId);
                    b16sr.DestroyMyself();
                }
            }
        }
    }
}
