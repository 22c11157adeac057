/*
 * Sets the owner's m_bAttackSuccess flag for as long as the buff lives and clears it when the buff
 * ends.
 */
using UnityEngine;

class Buff_4 : Buff
{
    public override void Start()
    {
        base.Start();
        m_Owner.m_bAttackSuccess = true;
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        m_Owner.m_bAttackSuccess = false;
    }
}
