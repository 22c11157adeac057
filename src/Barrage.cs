/*
 * Scrolling barrage panel: while enabled it adds one line every 1.5 seconds from a queue of
 * strings, and when the queue is empty it asks the server for more, whose SC_RandMsg reply refills
 * the queue. Spawned texts are tracked so disabling the panel can destroy any still on screen, and
 * each text drops itself from the list when it self-destructs.
 */
using UnityEngine;
using System.Collections.Generic ;
using UnityEngine.UI;

public class Barrage : MonoBehaviour 
{
	private int			m_nCurrIndex ;
	private List<Text> 	m_pTextList = new List<Text>() ;
	private List<string>m_pBarrageList = new List<string>() ;
	private Vector3 	m_vPivot ;
	private Camera		m_pUICam ;

	// Use this for initialization
	void Start () 
	{
		m_vPivot = transform.Find("Image").transform.localPosition ;
	}
	
	void OnMsgBarrage( int nMsgId, byte[] MsgData )
	{
		EatGameMsg.GetRandMsg msg = ProtobufHelper.DeSerialize<EatGameMsg.GetRandMsg>( MsgData ) ; 
		// Replaces rather than appends, so the queue becomes exactly the received batch.
		m_pBarrageList = msg.randMsg;
	}
	
	void AddBarrage()
	{
		if( m_pBarrageList.Count <= 0 )
		{
			NetMsg_Game.SendBarrage() ;
			return ;
		}
		
		GameObject go = AssetMgr.instance.LoadInstance( "Prefabs/UI/BarrageText" ) ;
		
		m_pTextList.Add( go.GetComponent<Text>() ) ;
		
		go.transform.parent		= transform ;
		go.transform.localScale = Vector3.one ;
		go.transform.position 	= GetPos() ;		
		// GetPos has already advanced the row counter, so rows run 1 to 6 then 0, each 30 units
		// below the pivot; this overrides the world position set just above.
		go.transform.localPosition = m_vPivot + Vector3.up * (-30) * m_nCurrIndex ;

		go.GetComponent<Text>().text = m_pBarrageList[0] ;
		
		go.GetComponent<BarrageText>().Callback = RemoveTextOnDestroy ;

		m_pBarrageList.RemoveAt( 0 ) ;
	}
	
	void RemoveTextOnDestroy( Text text )
	{
		if( m_pTextList.Contains( text ) )
		{
			m_pTextList.Remove( text ) ;
		}
	}
	
	Vector3 GetPos()
	{		
		Vector3 pos = new Vector3();
		Vector3 target = MySingleton<LuaGameMain>.instance.m_pUICam.ScreenToWorldPoint(
			new Vector3(Screen.width, Screen.height));
		pos = target;
		
		m_nCurrIndex++ ;
		if(m_nCurrIndex >= 7)
			m_nCurrIndex = 0;

		return pos;
	}
	
	void Update () 
	{
		
	}
	
	void OnEnable()
	{
		MySingleton<LuaGameMain>.instance.m_MsgHandler.RegEvent( (int)MsgIDDefine.SC_RandMsg, OnMsgBarrage ) ;
		
		m_pBarrageList.Clear() ;
		
		InvokeRepeating( "AddBarrage", 0, 1.5f ) ;
	}
	
	void OnDisable()
	{
		MySingleton<LuaGameMain>.instance.m_MsgHandler.RemoveEvent( (int)MsgIDDefine.SC_RandMsg ) ;
		
		CancelInvoke() ;
		
		for( int i = m_pTextList.Count - 1 ; i >= 0 ; i -- )
		{
			if( m_pTextList[i] )
				GameObject.Destroy( m_pTextList[i].gameObject ) ;
		}
	}
	
}
