/*
 * Multiplies the owner's buff move speed by param1 on start and divides by the same ratio on end,
 * so stacked multipliers unwind one at a time.
 */
using UnityEngine;

class Buff_3 : Buff
{
    /// <summary>
    /// Kept so the end divides by exactly the ratio that start multiplied by.
    /// </summary>
    float m_fSpeedRatio;

    //继承于Buff的Start函数，是在Buff被初始化完毕时被调用的
    //所有针对这个Buff的效果都可以写在这个函数里
    public override void Start()
    {       
        base.Start();
        m_fSpeedRatio = (float)(double)m_pBuffCfg["param1"];
        m_Owner.m_fBuffMoveSpeed *= m_fSpeedRatio;
    }
    //继承Buff的DestroyMyself函数，这个函数是在buff即将结束的时候被调用的
    //在DestroyMyself中，我们应该将基于这个buff做出的一些改变清空，保证buff效果
    //的消失，比如这个buff提升了玩家的死亡率，当玩家获得此buff的效果时，我们可以在start
    //函数中提升玩家的死亡率，当buff结束时，我们就需要在Destroymyself中恢复玩家的死亡率
    public override void DestroyMyself()
    {
        base.DestroyMyself();
        m_Owner.m_fBuffMoveSpeed /= m_fSpeedRatio;
    }
}
