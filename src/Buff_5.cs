/*
 * Holds a bitten owner in the maker's grip. Start drops the buff if the owner is unbeatable or the
 * maker is missing or dead; otherwise it moves the owner to the DeadBody layer, plays Hurt, spawns
 * blood and starts a flashing coroutine. Each Update pins velocity and, when levels are within 10,
 * moves and turns the owner with a bone of the maker. After param1 seconds the following stops and
 * the layer returns to Enemy. Time running out, the owner running or dying, or the maker getting
 * its own Buff_5 ends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

class Buff_5 : Buff
{
    Transform m_pSampleRoot;
    Vector3 m_vStartPos;
    Vector3 m_vPrimPos;
    bool m_bStopFollow;

    Vector3 m_vStartDir;
    Quaternion m_qPrimDir;
    float m_fBiteActionTime;
    float m_fBuffTime;
    
    //伤害动作闪烁协程
    Coroutine m_pHurtCoroutine;
    float m_fActionTimeScale;
    bool m_bFollowSample;
    Vector3 m_vOffset = Vector3.zero;
    
    GameObject m_pEffect_Blood;
    
    /// <summary>
    /// Uses owner level minus maker level. A gap of 10 or less either way means following the bone
    /// with the larger blood. E.g. owner 25 and maker 12 give 13: no following, and the owner may
    /// move; owner 12 and maker 25 give -13: no following, and m_bCanMove is left untouched.
    /// </summary>
    private void CalcSizeDelta()
    {
        int nOwnerLevel = m_Owner.m_nLevel;
        int nMakerLevel = m_pMaker.m_nLevel;
        int nDetaLevel = nOwnerLevel - nMakerLevel;

        if (Mathf.Abs(nDetaLevel) <= 10)
        {
            m_fActionTimeScale = 1.0f;
            m_bFollowSample = true;
        }
        else
        {
            m_fActionTimeScale = 0.0f;
            m_bFollowSample = false;
        }

        if (nDetaLevel > 10)
        {
            m_Owner.m_bCanMove = true;
        }
    }
            
    /// <summary>
    /// Finds the owner collider whose transform is nearest the maker's AttackBox and spawns blood
    /// at the closest point on it. It returns with no effect when the maker, AttackBox or a
    /// collider is missing, or when the owner is an ice or fire monster.
    /// </summary>
    private void ShowBloodEffect()
    {
        if(!m_pMaker)
        {
            return;
        }

        //发出攻击的节点
        Transform attackBoxTran = GameUtil.FindChild(m_pMaker.transform, "AttackBox");
        if (!attackBoxTran)
        {
            return;
        }

        //找到受攻击对象身体上离attackBox最近的一个collider
        Collider[] cldrs = m_Owner.transform.GetComponentsInChildren<Collider>();
        Collider closetCldr = null;
        float fDist = float.MaxValue;
        foreach (Collider cldr in cldrs)
        {
            float fTmpDist = Vector3.Distance(cldr.transform.position, attackBoxTran.position);
            if (fTmpDist < fDist)
            {
                fDist = fTmpDist;
                closetCldr = cldr;
            }
        }
        if (!closetCldr)
        {
            return;
        }
        //计算距离这个离的最近的collider最近的点
        Vector3 vPos = closetCldr.ClosestPoint(attackBoxTran.position);

        int nMonsterType = 0;
        if (m_Owner.IsNpc())
        {
            nMonsterType = MySingleton<MonsterAIMgr>.instance.GetMonsterType(m_Owner.m_nRoleId);
        }

        //冰火不添加效果
        if (nMonsterType == (int)eMonsterType.IceMonster || nMonsterType == (int)eMonsterType.FireMonster)
        {
            return;
        }
        
        // The size depends on m_fActionTimeScale, so CalcSizeDelta must already have run.
        string strSize = m_fActionTimeScale == 1.0f? "0.6" : "0.3";
        m_pEffect_Blood = AssetMgr.instance.LoadInstance("Prefabs/Effect/Effect_Blood_" + strSize);
        
        m_pEffect_Blood.transform.parent = m_Owner.transform;
        //粒子的z位置不要调整
        vPos.z = m_pEffect_Blood.transform.position.z;
        m_pEffect_Blood.transform.position = vPos;

        // Uses the smaller of the two model x scales times the prefab's own x scale, applied
        // uniformly; e.g. 0.8 and 1.2 with a prefab scale of 1.5 give 1.2.
        float fScale = Mathf.Min(m_Owner.m_pModelHolder.localScale.x, m_pMaker.m_pModelHolder.localScale.x);
        fScale *= m_pEffect_Blood.transform.localScale.x;

        m_pEffect_Blood.transform.localScale = Vector3.one * fScale;

        // The effect gets a DelayAction with time 2 whose action destroys the effect's object.
        DelayAction delay = m_pEffect_Blood.AddComponent<DelayAction>();
        delay.m_fTime = 2.0f;
        delay.m_DelayAction = () =>
        {
            Object.Destroy(delay.gameObject);
        };
    }

    public override void Start()
    {
        base.Start();
        // An unbeatable owner ends the buff at once, before any sound, layer or effect is applied.
        if (m_Owner.m_bUnbeatable)
        {
            DestroyMyself();
            return;
        }
        
        // The skill sound plays only when the local player's character caused the hit.
        if(m_nCurrUseSkillId > 0 && m_pMaker != null && m_pMaker is Charactor2D_My)
        {
            JsonData skillData = GameUtil.m_pSkillCfg["" + m_nCurrUseSkillId];
            GameUtil.SafePlaySound((string)skillData["useSkillSound"]);
        }

        //防止僵尸出现
        if (!m_pMaker ||  m_pMaker.IsDead())
        {
            DestroyMyself();
            return;
        }

        //根据等级判定受攻击者所受的影响

        //点被攻击的骨骼，我们应该计算骨骼的全局位置跟受击者全局位置之间的偏差，并且每帧基于骨骼的移动来
        //了解受击者的偏移
        string strSampleTranName = (string)GameUtil.m_pGeneralCfg["" + m_pMaker.m_nProfession];
        // The bone name comes from the general config keyed by the maker's profession number as a
        // string.
        m_pSampleRoot = m_pMaker.transform.Find(strSampleTranName);
        
        // The starting positions of the bone and the owner are stored; Update adds the bone's
        // movement since now to the owner's start.
        m_vStartPos = m_pSampleRoot.position;

        m_vPrimPos = m_Owner.transform.position;

        //让受击者的朝向跟攻击者的当前朝向一致
        m_vStartDir = m_pMaker.m_pModelHolder.transform.right;
        m_vStartDir.z = 0;
        // The owner's starting rotation; Update applies the bone's turn on top of it.
        m_qPrimDir = m_Owner.m_pModelHolder.rotation;

        if (m_Owner)
        {
            GameUtil.SetLayer(m_Owner.m_pModelHolder.gameObject, LayerMask.NameToLayer("DeadBody"));
        }

        // This must come before ShowBloodEffect, which reads the scale it sets.
        CalcSizeDelta();

        ShowBloodEffect();

        if (!m_Owner.IsHurt())
        {
            m_Owner.ChangeMotionState(Charactor2D.eMotionState.Hurt);
        }
                 
        m_fBuffTime = (float)(double)m_pBuffCfg["time"];
        m_fBiteActionTime = (float)(double)m_pBuffCfg["param1"];

        // Starting now, every 0.05 s the buff checks whether the maker has been bitten itself.
        InvokeRepeating("CheckMakerBuff", 0.0f, 0.05f);

        int nMonsterType = m_Owner.IsNpc() ? MySingleton<MonsterAIMgr>.instance.GetMonsterType(m_Owner.m_nRoleId) : 0;

        //非冰火受击者需要有闪光
        if(nMonsterType != (int)eMonsterType.IceMonster && nMonsterType != (int)eMonsterType.FireMonster)
        {
            m_pHurtCoroutine =  StartCoroutine(HurtSpark());
        }
        
        // Mass is 1 while held; DestroyMyself sets 1000 back for characters other than the local
        // player.
        GetComponent<Rigidbody>().mass = 1;

    }


    /// <summary>
    /// Alternates the highlight between 0.7 and 0 every 0.25 s until DestroyMyself stops the
    /// coroutine.
    /// </summary>
    IEnumerator HurtSpark()
    {
        while (true)
        {
            m_Owner.ShowHurtHighLight(0.7f);

            yield return new WaitForSeconds(0.25f);

            m_Owner.ShowHurtHighLight(0.0f);

            yield return new WaitForSeconds(0.25f);
        }
    }
    /// <summary>
    /// If the maker now carries its own Buff_5, this hold is released.
    /// </summary>
    void CheckMakerBuff()
    {
        if (m_pMaker && m_pMaker.GetComponent<Buff_5>() )
        {
            DestroyMyself();
        }
      
    }

    void Update()
    {
        // Velocity is cleared every frame, even after following has stopped.
        m_Owner.m_Rigidbody.velocity = Vector3.zero;

        if (!m_pSampleRoot)
        {
            return;
        }

        if (m_bStopFollow)
        {
            return;
        }
        
        if (m_Owner.IsRunning())
        {
            m_bStopFollow = true;
            DestroyMyself();
            return;
        }

        if (m_Owner.IsDead())
        {
            DestroyMyself();
            return;
        }

        // This runs only once, because later frames return at the m_bStopFollow check.
        if (GetLiveTime() > m_fBiteActionTime)
        {
            if (m_Owner && !m_Owner.m_bIsProtected)
            {
                GameUtil.SetLayer(m_Owner.m_pModelHolder.gameObject, LayerMask.NameToLayer("Enemy"));
            }

            if (m_pMaker)
            {
                m_pMaker.FireEvent(Charactor2D.eEventType.Idle);
            }

            m_bStopFollow = true;
            // An owner with no HP left ends the buff here.
            if(m_Owner.m_nHp <= 0)
            {
                DestroyMyself();
            }
        }


        if (!m_bFollowSample)
        {
            return;
        }

        //将这个物体移动到骨骼上
        m_vOffset = m_pSampleRoot.transform.position - m_vStartPos;
        m_vOffset.z = 0;

        m_Owner.transform.position = GameUtil.ClampInScene(m_vPrimPos + m_vOffset);

        //让对象朝向被攻击的骨骼
        Vector3 currDir = m_pSampleRoot.transform.right;
        currDir.z = 0;
        // The rotation from the bone's start direction to its current one, flattened to the plane,
        // is applied before the owner's original rotation.
        Quaternion qOffset = Quaternion.FromToRotation(m_vStartDir, currDir);

        Vector3 eulerAngles = qOffset.eulerAngles;

        m_Owner.m_pModelHolder.rotation = Quaternion.Euler(eulerAngles) * m_qPrimDir;


    }

    /// <summary>
    /// The base LateUpdate is not called; m_bDestroying makes the time limit end the buff only
    /// once.
    /// </summary>
    protected override void LateUpdate()
    {
        if (GetLiveTime() > m_fBuffTime && !m_bDestroying)
        {
            m_bDestroying = true;
            DestroyMyself();
        }
    }

    //继承Buff的DestroyMyself函数，这个函数是在buff即将结束的时候被调用的
    //在DestroyMyself中，我们应该将基于这个buff做出的一些改变清空，保证buff效果
    //的消失，比如这个buff提升了玩家的死亡率，当玩家获得此buff的效果时，我们可以在start
    //函数中提升玩家的死亡率，当buff结束时，我们就需要在Destroymyself中恢复玩家的死亡率
    public override void DestroyMyself()
    {
        base.DestroyMyself();

        if(m_pHurtCoroutine != null)
        {
            StopCoroutine(m_pHurtCoroutine);
        }

        if (m_Owner)
        {
            if (!m_Owner.m_bIsProtected)
            {
                GameUtil.SetLayer(m_Owner.m_pModelHolder.gameObject, LayerMask.NameToLayer("Enemy"));
            }
            
            m_Owner.ShowHurtHighLight(0);
        }

        // A running owner keeps its speed and motion; otherwise speed resets to 1 and the owner
        // goes idle.
        if (!m_Owner.IsRunning())
        {
            m_Owner.m_fBuffMoveSpeed = 1.0f;

            m_Owner.FireEvent(Charactor2D.eEventType.Idle);
        }
        
        if(m_pMaker && m_pMaker.IsAttacking())
        {
            m_pMaker.FireEvent(Charactor2D.eEventType.Idle);
        }

        if (!(m_Owner is Charactor2D_My))
        {

            GetComponent<Rigidbody>().mass = 1000;
        }
    }
}
