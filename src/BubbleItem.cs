/*
 * Blinks a released pickup for two seconds. After that, the first character touching it learns the
 * skill named in its config and casts it immediately, and the item is removed locally.
 */
using UnityEngine;
using System;
using LitJson;


/// <summary>
/// 泡泡道具
/// </summary>
public class BubbleItem : Item
{
    float m_FlashingTime = 0;
    public static Action<Charactor2D, int> m_BeHit;
    bool m_bIsFlash = true;

    protected override void Start()
    {
        base.Start();
    }

    void Update()
    {
        if (m_bIsFlash)
        {
            m_FlashingTime += Time.deltaTime;
            if (m_FlashingTime < 2)
            {
                // The renderer is on for the second half of each 0.3 s cycle, giving 0.15 s
                // visible and 0.15 s hidden.
                this.gameObject.GetComponent<Renderer>().enabled = m_FlashingTime % 0.3f > 0.15f;
            }
            else
            {
                this.gameObject.GetComponent<Renderer>().enabled = true;
                m_bIsFlash = false;
            }
        }
    }

    protected override void OnTriggerStay(Collider other)
    {
        // CreateItem builds this as a Released item, so the base check returns without sending an
        // eat request.
        base.OnTriggerStay(other);

        if (m_bIsFlash) return;
        //吃到的对象标记
        Charactor2D pRole = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (pRole == null || pRole == this) return;
        int skillId = (int)m_pItemCfg["skillID"];
        pRole.AddSkill(skillId);
        pRole.UseSkill(skillId);

        MySingleton<ItemMgr>.instance.RemoveItem(m_nId);
    }

}
