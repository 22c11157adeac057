/*
 * Spawns an ink effect at a point on the owner after a configured delay and gives it the owner, a
 * debuff id and an expiry time. Start schedules the spawn, and DestroyMyself cancels it if it has
 * not fired yet.
 */
using UnityEngine;
using System;

public class Buff_11 : Buff
{
    CuttlefishInk m_pInk;

    public override void Start()
    {
        base.Start();
        BuildEffect();     
    }

    void BuildEffect()
    {
        // Config numbers are boxed doubles, so they are unboxed as double before the float cast; a
        // direct float cast would throw.
        float delayTime = Math.Abs((float)(double)m_pBuffCfg["param3"]);
        Invoke("DelayEffectTime", delayTime);
    }

    void DelayEffectTime()
    {
        string locator = (string)m_pBuffCfg["param7"];
        locator = locator.Replace('\\', '/');
        Vector3 pos = m_Owner.transform.Find(locator).position;

        string path = (string)m_pBuffCfg["param6"];
        GameObject prefabEffect = AssetMgr.instance.LoadInstance(path);
        prefabEffect.transform.position = pos;//这里设定位置，添加组件后再其start函数中调用，生成个数量容易出问题
        float mul = (float)(double)m_pBuffCfg["param1"];
        prefabEffect.transform.localScale = Vector3.one * mul;

        m_pInk = prefabEffect.AddComponent<CuttlefishInk>();
        m_pInk.m_pMaker = m_Owner;
        m_pInk.m_nDebuffId = (int)(double)m_pBuffCfg["param2"];
        m_pInk.m_fDestroyTime = Time.time + (float)(double)m_pBuffCfg["time"];//destroyTime 和Destroy有冲突问题
        m_Owner.m_bCanSprint = true;
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        CancelInvoke("DelayEffectTime");    //删除
    }
}
