/// <summary>
/// While active, the owner cannot use skills and shows its dead skin, and the local player's auto
/// direction takes the last input; ending restores skills and the ordinary skin.
/// </summary>
public class Buff_23 : Buff
{
    public override void Start()
	{
		base.Start();
		m_Owner.m_bCanUseSkill = false;
		m_Owner.ShowDeadSkin();
        if (m_Owner is Charactor2D_My)
        {
            m_Owner.m_vAutoDir = m_Owner.m_vLastNoneZeroInput;
        }
    }
	public override void DestroyMyself()
	{
		base.DestroyMyself();
		m_Owner.m_bCanUseSkill = true;
		m_Owner.ShowOrdinarySkin();
	}
}
