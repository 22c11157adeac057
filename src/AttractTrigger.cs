/*
 * Trigger on a character's attract zone: when another living, unprotected character enters, a
 * local-player or NPC owner either casts its first skill at it or swallows it outright.
 */
using UnityEngine;

public class AttractTrigger : MonoBehaviour
{
	public Charactor2D m_Owner = null ;
	public AttractTrigger()
	{
	}
	void Start()
	{
		m_Owner = GetComponentInParent<Charactor2D> () ;
	}
	void OnTriggerEnter( Collider other )
	{
		if ( ! other.attachedRigidbody ) return ;
		
		Charactor2D c = other.attachedRigidbody.GetComponent<Charactor2D>();
		
		if( m_Owner == null ) { Debug.LogError( "AttractTrigger: Owner不存在" ) ; return ; }
		
		if( c == null || c == m_Owner ) return ;
		
		if( c.IsDead() || c.m_nHp < 0 ) return ;
		
		if( c.m_bIsProtected ) return ;
		
		if( ! (m_Owner is Charactor2D_My) &&
		    ! m_Owner.IsNpc()  )
			return ;

		// Example: owner level 12 against level 8 gives 4, so the skill is tried; 13 against 8
		// gives 5 and the target is swallowed.
		if( m_Owner.m_nLevel - c.m_nLevel < 5 )
		{
			int id = m_Owner.GetSkillIdByIndex( 0 ) ;
			if( m_Owner.CheckCanUseSkill( id ) != null ) return ;
			m_Owner.UseSkill( id ) ;
		}
		else
		{
			BattleUtil.OnDamageSwallow( m_Owner, c ) ;
		}
	}
}
