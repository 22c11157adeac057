/*
 * Attraction aura. After param4 seconds it attaches an effect scaled by param1 under the param6
 * child, adds AttractTrigger to the first sphere collider child, and every 0.2 s scans colliders
 * in sight within radius param1 and angle param2. Characters pass the checks in CheckAddBuff
 * receive buff param3 with the owner as maker. Parentless colliders are pulled toward the owner
 * each frame. Ending destroys the buffs it gave, the effect and the component, and resets the
 * rotate speed ratio.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class Buff_7 : Buff
{
    float m_fRadius;
    float m_fAngle;
    /// <summary>
    /// Config id of the buff given to caught characters; its param1 also sets the pull speed.
    /// </summary>
    int nBuffId;
    float m_fDelayTime;
    string m_pModelpath;
    string m_pEffectpath;
    AttractTrigger m_pComponent;
    GameObject m_pEffect;
    List<Buff> enemyBuffs = new List<Buff>();
    /// <summary>
    /// Parentless objects gathered by the scans; entries stay in the list, and destroyed ones are
    /// skipped in Update.
    /// </summary>
    List<Transform> m_pNeedMoveObjects = new List<Transform>();
    public override void Start()
    {
        base.Start();
        m_fRadius = (float)(double)m_pBuffCfg["param1"];
        m_fAngle = (float)(double)m_pBuffCfg["param2"];
        nBuffId = (int)(double)m_pBuffCfg["param3"];
        m_fDelayTime = (float)(double)m_pBuffCfg["param4"];
        m_pModelpath = (string)(m_pBuffCfg["param6"]);
        m_pEffectpath = (string)(m_pBuffCfg["param7"]);
        Invoke("DelayEffect", m_fDelayTime);
        // The rotate speed ratio applies from start and is reset to 1 on end.
        m_Owner.m_fRotateSpeedRatio = (float)(double)m_pBuffCfg["param5"];
    }
    void DelayEffect()
    {
        Transform modelTran = transform.Find(m_pModelpath);
        m_pEffect = AssetMgr.instance.LoadInstance(m_pEffectpath);
        if (m_pEffect != null)
        {
            m_pEffect.transform.SetParent(modelTran);
            m_pEffect.transform.localPosition = Vector3.zero;
            m_pEffect.transform.rotation = m_Owner.m_pModelHolder.rotation;
            m_pEffect.transform.localScale *= m_fRadius;
        }
        InvokeRepeating("CheckAndAttract", 0, 0.2f);
        // Passing true lets an inactive sphere collider child be found as well.
        m_pComponent = GetComponentInChildren<SphereCollider>(true).gameObject.AddComponent<AttractTrigger>();
    }
    void CheckAndAttract()
    {
        List<Collider> enemyCollider = GameUtil.CheckInSightColliders(m_Owner, m_fRadius, m_fAngle);
        
        List<Charactor2D> checkedOthers = new List<Charactor2D>();
        if (enemyCollider == null)
        {
            return;
        }

        foreach (Collider compent in enemyCollider)
        {
            // Colliders with a parent are treated as characters, and parentless ones as loose
            // objects to pull.
            if (compent.transform.parent)
            {
                Charactor2D other = compent.GetComponentInParent<Charactor2D>();
                if (!other)
                {
                    continue;
                }
                if (other == m_Owner)
                {
                    continue;
                }
                // checkedOthers only keeps one scan from adding twice to a character that has
                // several colliders.
                if (!checkedOthers.Contains(other))
                {
                    CheckAddBuff(other);
                    checkedOthers.Add(other);
                }
            }
            else
            {
                Transform itemTransfrom = compent.transform;
                if (!m_pNeedMoveObjects.Contains(itemTransfrom))
                {
                    m_pNeedMoveObjects.Add(itemTransfrom);
                }
            }
        }
    }

    void Update()
    {
        JsonData buffInfo = GameUtil.m_pBuffCfg["" + nBuffId];
        // Worked: param1 0.25 in that buff's config gives a pull of 4 units per second.
        float speed = 1 / (float)(double)buffInfo["param1"];
        
        foreach (Transform itemTransform in m_pNeedMoveObjects)
        {
            if (!itemTransform)
            {
                continue;
            }
            Vector3 dir = m_Owner.transform.position - itemTransform.position;
            dir.Normalize();
            itemTransform.position += dir * speed * Time.deltaTime;
        }
    }

    private void CheckAddBuff(Charactor2D other)
    {
        // Only characters whose level is at most the owner's can be caught.
        if (m_Owner.m_nLevel - other.m_nLevel < 0)
        {
            return;
        }
        
        if (other.IsRunning())
        {
            return;
        }

        if (other.GetComponent<Buff_8>())
        {
            return;
        }

        if (other.IsDead() || other.m_nHp < 0)
        {
            return;
        }

        if (other.m_bIsProtected)
        {
            return;
        }

        // The returned buff is stored so it ends together with this one.
        Buff buff = other.AddBuff(nBuffId, m_Owner);

        enemyBuffs.Add(buff);
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        foreach (Buff b in enemyBuffs)
        {
            if (b)
            {
                b.DestroyMyself();
            }
        }

        if (m_pComponent)
        {
            Destroy(m_pComponent);
        }
        if(m_pEffect != null)
        {
            Destroy(m_pEffect);
            m_pEffect = null;
        }

        // Cancels a pending DelayEffect if the buff ends before the delay has passed.
        CancelInvoke("DelayEffect");
        m_Owner.m_fRotateSpeedRatio = 1;
    }

    
}
