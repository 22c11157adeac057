/*
 * Inflation: scales the owner's max level and level by 1 + param1, then sets HP to the configured
 * life for the raised level and rescales the experience ratio. On end, it divides the level back
 * (rounding up), sets HP from that level, restores max level from the general config's MaxLevel
 * and sets the experience ratio to 1.
 */
using UnityEngine;
using LitJson;

public class Buff_9 : Buff
{
    //属性加强的比例
    float m_fLvModifyRatio;
    //角色原始的控制器
    RuntimeAnimatorController m_pPrimController;

    //新加入的Animator控制器
    public RuntimeAnimatorController m_pController;

    Transform m_pEffect;

	public override void Start()
	{
		base.Start();
        m_fLvModifyRatio = (float)(double)m_pBuffCfg["param1"];

        int nRoleExp = (int)(m_Owner.m_pRoleCfg["experience"]);

        // Worked: param1 0.5 and max level 20 give 30; level 8 gives 12, clamped into 1 to 30.
        m_Owner.m_nMaxLevel = (int)(m_Owner.m_nMaxLevel * (m_fLvModifyRatio + 1));
        int nCurrLevel = (int)(m_Owner.m_nLevel * (m_fLvModifyRatio + 1));
        nCurrLevel = Mathf.Clamp(nCurrLevel, 1, m_Owner.m_nMaxLevel);

        //最大生命值需要变成增加过后的生命值
        m_Owner.m_nHp = (int)GameUtil.m_pHerosLevelCfg[m_Owner.m_nProfession][nCurrLevel]["life"];
        int nExp = (int)GameUtil.m_pHerosLevelCfg[m_Owner.m_nProfession][nCurrLevel]["experience"];
        // The ratio is the owner's current experience over the experience listed for the raised
        // level.
        m_Owner.m_fExpRatio = (float)m_Owner.m_nExp / (float)(nExp);

        m_Owner.LifeChanged();
    }

    void ResetController()
    {
        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.name = "OnInflate";
        overrideController.runtimeAnimatorController = m_pPrimController;

        overrideController["Move"] = GetClip("Move_b");
        overrideController["Idle"] = GetClip("Idle_b");
        overrideController["Sprint"] = GetClip("Sprint_b");
        overrideController["Hit"] = GetClip("Hit_b");
        overrideController["Readyattack"] = GetClip("Readyattack_b");
        overrideController["Sprintattack"] = GetClip("Sprintattack_b");

        m_Owner.m_Animator.runtimeAnimatorController = overrideController;
    }

    AnimationClip GetClip(string clipName)
    {
        foreach (AnimationClip ac in m_pPrimController.animationClips)
        {
            if (string.Equals(ac.name, clipName))
            {
                return ac;
            }
        }

        return null;
    }

	public override void DestroyMyself()
	{
		base.DestroyMyself();

        // Worked with param1 0.5: level 12 gives 12 / 1.5 = 8; level 13 gives 8.67, rounded up to
        // 9.
        int nCurrLevel = (int)Mathf.Ceil(m_Owner.m_nLevel / (m_fLvModifyRatio + 1));
        m_Owner.m_nHp = (int)GameUtil.m_pHerosLevelCfg[m_Owner.m_nProfession][nCurrLevel]["life"];
        m_Owner.LifeChanged();

        m_Owner.m_nMaxLevel = (int)(GameUtil.m_pGeneralCfg["MaxLevel"]);

        m_Owner.m_fExpRatio = 1;
    }
    
    void ShowEffectOrNot(bool isShow)
    {
        if(!m_pEffect)
        {
            m_pEffect = GameUtil.FindChild(transform, "Effect_skill");
        }
        
        if (m_pEffect != null)
        {
            m_pEffect.gameObject.SetActive(isShow);
        }
    }
}
