/*
 * Turns one hit into HP lost by the defender and EXP gained by the attacker, then passes both to
 * the network layer. OnDamage scales the skill damage by the escape-mode coefficient, the
 * attacker's role config and ratios on both characters, applies crit to EXP and dodge to both.
 * OnDamageSwallow removes all remaining HP. Both end in SyncPlayerInfo, which can drop the hit
 * before anything is sent.
 */
using System;
using UnityEngine;


class BattleUtil
{
    public static float m_fAttackRatio = -1;
    public static void OnDamage(Charactor2D Attacker, Charactor2D Defener, float fDamage, int nEnemySkillId)
	{
		if (Defener == null) return;

		//如果是逃亡模式 减伤比例
        if (MySingleton<BattleMain>.instance.FightMode == eFightMode.ESCAPE)
		{
            // The escape coefficient is read from config once and cached in this static field; any
            // negative value means not loaded yet.
            if (m_fAttackRatio < 0)
            {
                m_fAttackRatio = (float)GameUtil.m_pEscapeMode[0]["damageCoefficient"];
            }
            fDamage *= m_fAttackRatio;
        }

		//被扣除的HP值  应该受技能伤害*角色攻击力
        int hpLoss = Mathf.CeilToInt(fDamage*(int)(double)Attacker.m_pRoleCfg["damage"]);
        hpLoss = (int)(hpLoss * Attacker.m_fSkillRatio);
        hpLoss = (int)(hpLoss * Defener.m_fBeAttackedRatio);
        hpLoss = Mathf.Clamp(hpLoss, 0, Defener.m_nHp);

		//增加的EXP经验值
        int expGain = (int)((float)(double)Attacker.m_pRoleCfg["damageexperience"]*fDamage);
        expGain = (int)(expGain * Attacker.m_fSkillRatio);
        expGain = (int)(expGain * Attacker.m_fAttackRatio);
        // Crit scales EXP only. The > 0 test keeps a zero ratio from critting when Range returns
        // exactly 0.
        if (UnityEngine.Random.Range(0f, 1f) <= Attacker.m_fCritialRatio && Attacker.m_fCritialRatio > 0)
        {
            expGain = (int)(expGain * Attacker.m_fCritialValue);
        }
        if (UnityEngine.Random.Range(0f, 1f) <= Defener.m_fDodgeRatio && Defener.m_fDodgeRatio > 0)
        {
            hpLoss = 0;
            expGain = 0;
        }

        // The debuff cut comes after the HP clamp, so it can only lower the loss.
        hpLoss = (int)(hpLoss * (1f - Defener.m_fDebuffRatio));

        expGain = Mathf.Clamp(expGain, 0, Defener.m_nHp);
		
        SyncPlayerInfo(Attacker, Defener, expGain, hpLoss,nEnemySkillId);
	}

    public static void OnDamageSwallow(Charactor2D Attacker, Charactor2D Defener)
    {
        if (Defener == null) return;
        int hpLoss = Defener.m_nHp;
        int expGain = hpLoss;
        if (expGain < 0) expGain = 0;
        int nEnemySkillId = -1; //吞噬一般是传送或者技能BUFF，不需要敌方播放特效
        SyncPlayerInfo(Attacker, Defener, expGain, hpLoss, nEnemySkillId);
    }

    static private bool SyncPlayerInfo(Charactor2D Attacker, Charactor2D Defener, int demage_attacker, int demage_defender, int nEnemySkillId)
    {
        if (Defener.m_bUnbeatable)
        {
            return false;
        }

        // An NPC hit on a non-NPC that is not the local player is not sent.
        if (Attacker.IsNpc() && !Defener.IsNpc() && !(Defener is Charactor2D_My))
        {
            return false;
        }

        NetMsg_Game.SendPlayerHurt(-1, Attacker, Defener, demage_attacker, demage_defender, false,nEnemySkillId);
        return true;
    }
}
