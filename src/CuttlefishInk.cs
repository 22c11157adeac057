/*
 * Ink cloud left by a character: it ends at the absolute time m_fDestroyTime or on the first
 * rigidbody other than its maker that touches it, and a local-player maker also gives a touched
 * character the debuff.
 */
using UnityEngine;
using System.Collections;

public class CuttlefishInk : MonoBehaviour
{
	public Charactor2D m_pMaker = null ;
	public int m_nDebuffId ;
	public float m_fDestroyTime ;
	private Coroutine  m_pEndEffect = null ;
	
	void Start()
	{
		gameObject.layer = LayerMask.NameToLayer( "Enemy" ) ;
	}
	
	void LateUpdate()
	{
		if( Time.time > m_fDestroyTime )
		{
			EndEffect() ;
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		if( ! other.attachedRigidbody ) return ;
		
		Charactor2D c = other.attachedRigidbody.GetComponent<Charactor2D>() ;
		
		if( c == m_pMaker ) return ;
		
		if( c && m_pMaker is Charactor2D_My )
		{
			c.AddBuffAndSync( m_nDebuffId, m_pMaker, -1 ) ;
		}

		EndEffect() ;
	}
	
	IEnumerator ShowDestroyEffect()
	{
		Animator anim = GetComponent<Animator>() ;
		
		anim.Play( "End" ) ;
		
		yield return new WaitForSeconds( 0.3f ) ;
		
		Object.Destroy( gameObject ) ;		
	}
	
	public void EndEffect()
	{
		// The stored coroutine handle lets expiry and a hit both call this while the End animation
		// and delayed destroy run once.
		if( m_pEndEffect != null ) return ;
	
		m_pEndEffect = StartCoroutine( ShowDestroyEffect() ) ;
	}
}
