/*
 * Shows a fixed child effect while the buff lives and hides it when the component is disabled; the
 * buff ends as soon as the owner is protected.
 */
using UnityEngine;

public class Buff_15 : Buff
{
    private GameObject m_pSkillEffect;

    #region Unity API

    public override void Start()
    {
        base.Start();
        ShowEffect(true);
    }

    private void Update()
    {
        if (m_Owner.m_bIsProtected == true)
        {
            DestroyMyself();
        }
    }

    private void ShowEffect(bool needShow = true)
    {
        // The lookup runs only until the effect is cached.
        if (!m_pSkillEffect)
        {
            m_pSkillEffect = transform.Find("model/Container/105000/Effect_skill").gameObject;
        }
        m_pSkillEffect.SetActive(needShow);
    }

    void OnDisable()
    {
        ShowEffect(false);
    }
    #endregion
}
