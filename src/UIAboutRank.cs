/*
 * Paged help popup: Show instantiates the prefab under the UI root and attaches this component,
 * whose Start wires the back button to close it and the arrows to step through the children of
 * tips one at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems ;

public class UIAboutRank : MonoBehaviour
{
	private GameObject   	m_pBtnLeft ;
	private GameObject   	m_pBtnRight ;
	private Transform       m_pTips ;
	private int				m_nIndex = 1 ;
	
	public static void Show()
	{
		GameObject go = AssetMgr.instance.LoadInstance( "Prefabs/UI/UI_Aboutrank" ) ;
		
		go.AddComponent<UIAboutRank>() ;
		
		go.transform.parent 		= MySingleton<LuaGameMain>.instance.m_UIRoot.transform;
		go.transform.localScale 	= Vector3.one;
		go.transform.localPosition 	= Vector3.zero;		
	}
	
	void Start()
	{
		UIEventListener.Get( transform.Find("back/Background").gameObject ).onClick = (go,data)=>{
			Destroy( gameObject ) ;
		} ;
		
		m_pBtnLeft	= transform.Find( "left" ).gameObject ;
		m_pBtnRight = transform.Find( "right" ).gameObject ;
		m_pTips     = transform.Find( "tips" ) ;
		
		UIEventListener.Get( m_pBtnLeft ).onClick = (go,data)=>{
			RefreshTips( m_nIndex - 1 ) ;
		} ;
		
		UIEventListener.Get( m_pBtnRight ).onClick = (go,dta)=>{
			RefreshTips( m_nIndex + 1 ) ;
		} ;
		
		RefreshTips( 1 ) ;
	}
	
	void RefreshTips( int index )
	{
		m_nIndex = index ;
		
		// Pages are 1-based and clamped, so with 3 tips a request for page 4 stays on page 3 and
		// the right arrow is hidden.
		m_nIndex = Mathf.RoundToInt( Mathf.Clamp( m_nIndex, 1, m_pTips.childCount ) ) ;

		
		m_pBtnLeft.SetActive( !(m_nIndex == 1) ) ;
		m_pBtnRight.SetActive( !(m_nIndex == m_pTips.childCount) ) ;
		
		// Child i-1 is page i; only the current one stays active.
		for( int i = 1 ; i <= m_pTips.childCount ; ++ i )
		{
			m_pTips.GetChild( i - 1 ).gameObject.SetActive( i == m_nIndex ) ;
		}
	}
}
