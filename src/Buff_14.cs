/*
 * Skill-boost buff: while it is active, the owner's m_fSkillRatio is set to param1 and the
 * Effect_skill child is shown. DestroyMyself sets the ratio back to 1 and hides the effect. Start
 * also keeps the owner's animator controller for ResetController.
 */
using UnityEngine;
using System;

internal class Buff_14 : Buff
{
    private RuntimeAnimatorController m_pPrimController;
    public RuntimeAnimatorController m_pController;

    private Transform m_pEffect;

    public override void Start()
    {
        base.Start();
        m_pPrimController = m_Owner.m_Animator.runtimeAnimatorController;
        m_Owner.m_fSkillRatio = (float)(double)m_pBuffCfg["param1"];
        m_pEffect = GameUtil.FindChild(transform, "Effect_skill");
        ShowEffectOrNot(true);
    }

    /// <summary>
    /// Builds an override of the saved controller that swaps six states for clips of the same name
    /// with a _b suffix; a clip that isn't found yields null.
    /// </summary>
    private void ResetController()
    {
        AnimatorOverrideController controller = new AnimatorOverrideController();
        controller.name = "OnInflate";
        controller.runtimeAnimatorController = m_pPrimController;
        controller["Move"] = GetClip("Move_b");
        controller["Idle"] = GetClip("Idle_b");
        controller["Sprint"] = GetClip("Sprint_b");
        controller["Hit"] = GetClip("Hit_b");
        controller["Readyattack"] = GetClip("Readyattack_b");
        controller["Sprintattack"] = GetClip("Sprintattack_b");
        m_Owner.m_Animator.runtimeAnimatorController = controller;
    }

    /// <summary>
    /// Linear search by exact name over the saved controller's clips; the first match wins.
    /// </summary>
    private AnimationClip GetClip(string clipName)
    {
        foreach (AnimationClip clip in m_pPrimController.animationClips)
        {
            if (string.Equals(clip.name, clipName))
            {
                return clip;
            }
        }
        return null;
    }

    public override void DestroyMyself()
    {
        base.DestroyMyself();
        m_Owner.m_fSkillRatio = 1f;
        ShowEffectOrNot(false);
    }

    private void ShowEffectOrNot(bool isShow)
    {
        if(m_pEffect != null)
        {
            m_pEffect.gameObject.SetActive(isShow);
        }
    }
}
