/*
 * Damage-over-time buff: every param1 seconds a coroutine deals param2 of the owner's current hp
 * and flashes a hurt highlight, until the owner dies or the buff is destroyed.
 */
using System.Collections;
using UnityEngine;

public class Buff_12 : Buff
{
    private Coroutine m_pCoroutine;
    private float m_fInterval;
    private float m_fHpRatio;

    public override void Start()
    {
        base.Start();
        m_fInterval = (float)(double)m_pBuffCfg["param1"];
        m_fHpRatio = (float)(double)m_pBuffCfg["param2"];
        m_pCoroutine = StartCoroutine(ReduceHp());
    }

    /// <summary>
    /// Each tick lasts m_fInterval, with the highlight at 0.7 for the first half and off for the
    /// second. Damage is taken from current hp, so with param2 0.1 an owner at 500 hp takes 50, and
    /// later ticks take less as hp falls.
    /// </summary>
    IEnumerator ReduceHp()
    {
        while (true)
        {
            if (m_Owner.IsDead() || m_Owner.m_nHp < 0)
            {
                yield break;
            }

            // Damage, param2 of the owner's hp, is applied only when the local player made it, so
            // each tick is dealt once.
            if (m_pMaker is Charactor2D_My)
            {
                BattleUtil.OnDamage(m_pMaker, m_Owner, m_Owner.m_nHp * m_fHpRatio, -1);
            }
                
            m_Owner.ShowHurtHighLight(0.7f);
            yield return new WaitForSeconds(m_fInterval / 2f);

            m_Owner.ShowHurtHighLight(0f);
            yield return new WaitForSeconds(m_fInterval / 2f);
        }
    }

    private void Update()
    {
        if (m_Owner.IsDead() || m_Owner.m_nHp <= 0)
        {
            DestroyMyself();
        }
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        if (m_pCoroutine != null)
        {
            StopCoroutine(m_pCoroutine);
        }
    }
}
