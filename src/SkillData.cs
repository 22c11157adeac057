/// <summary>
/// Plain data holders for a skill's id, last use time, bullet prefab and cooldown display.
/// </summary>
public class SkillData
{
	public			int			m_nSkillId ;
	public			float		m_fLastUseTime = -100.0f ;
	public			string		m_NewBulletPrefab;
	
	public SkillData()
	{
	}
}

public class tagSkillInfoData
{
	// CD剩余时间
	public	float	fCDLeft ;
	
	// 如何是圆图表示CD，指明不加1的部分
	public	float	fCDRatio = 1.0f ;
}
