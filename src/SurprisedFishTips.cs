/*
 * Screen-edge pointer for a character: each late update it hides its children while the owner is
 * visible, otherwise shows them, turns bg toward the owner and moves itself near the screen edge
 * in that direction. It destroys itself once the owner is gone.
 */
using UnityEngine;
using UnityEngine.UI ;

public class SurprisedFishTips : MonoBehaviour 
{
	private Charactor2D m_pOwner ;
	private Transform 	m_pRotateRoot ;
	
	public SurprisedFishTips()
	{
	}
	
	public Charactor2D Owner
	{
		set 
		{ 
			m_pOwner = value;
			
			int typeId = m_pOwner.GetComponent<MonsterAI>().typeId;
			// Owners of AI type 4 get the alternate fishtipsh2 sprite.
			if( typeId == 4 )
			{
				transform.Find("Image").GetComponent<Image>().overrideSprite = AssetMgr.instance.LoadRes( "Prefabs/Icon/fishtipsh2", typeof(Sprite) ) as Sprite  ;
			}
		}
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		Refresh() ;
	}
	
	void Refresh()
	{
		if( m_pOwner == null ) return ;
		
		if( m_pOwner.m_bVisable )
		{
			Show( false ) ;
			return ;
		}
		
		Show() ;
		
		Vector3 dir = m_pOwner.transform.position - Camera.main.transform.position ;
		
		dir.z = 0 ;
		
		dir.Normalize() ;

		float angle = GameUtil.FromToAngle( Vector3.right, dir ) ;
		if(!m_pRotateRoot)
		{
			m_pRotateRoot = transform.Find("bg") ;
		}
		m_pRotateRoot.localRotation = Quaternion.Euler( 0, 0, angle - 90 ) ;
	
		dir *= 0.45f ;
		// Maps the unit direction to a screen fraction between 0.05 and 0.95; an owner straight
		// right of the camera, dir (1,0), lands at 95% width and half height.
		dir += new Vector3(0.5f, 0.5f);
		
		Vector3 screenPoint = new Vector3(dir.x * Screen.width, dir.y * Screen.height);
		
		screenPoint.z = 0.0f;
		
		transform.localScale = Vector3.one ;
			
		transform.position = MySingleton<LuaGameMain>.instance.m_pUICam.ScreenToWorldPoint(screenPoint) ;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y ) ;
	}
	
	public void Show( bool needShow = true )
	{
		for( int i = 0 ; i < transform.childCount ; ++ i )
		{
			transform.GetChild( i ).gameObject.SetActive( needShow ) ;
		}
	}
	
	void Update()
	{
		if( ! m_pOwner ) 
			Object.Destroy( gameObject ) ;
	}
}
