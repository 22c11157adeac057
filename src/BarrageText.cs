/*
 * Single barrage line that takes a random bright colour, slides left 3 units per frame while drawn
 * above its siblings, and destroys itself after 30 seconds, notifying its owner through Callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI ;

public class BarrageText : MonoBehaviour
{
	public System.Action<Text>		Callback;
	private Text					m_pText ;
	
	public BarrageText()
	{
	}
	void Start()
	{
		m_pText = GetComponent<Text>();
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y ) ;
		m_pText.color = GetRandomColor() ;

		Invoke( "DestroyMySelf", 30);
		
		m_pText.text = GameUtil.ReplaceSpecialWords(m_pText.text);
	}

	/// <summary>
	/// Two of the four candidates are zero and two lie between 195/255 and 254/255, as integer
	/// Random.Range excludes its upper bound; red and green draw from the pool without repeats.
	/// </summary>
	Color GetRandomColor ()
	{
		List<float> list = new List<float>();
		list.Add(0);
		list.Add(0);
		list.Add(Random.Range(195, 255) / 255.0f);
		list.Add(Random.Range(195, 255) / 255.0f);
		
		Color c = new Color () ;
		
		int index = Random.Range(0,list.Count);
		c.r = list[index];
		list.RemoveAt(index);
		
		index = Random.Range(0,list.Count);
		c.g = list[index];
		list.RemoveAt(index);
		
		index = Random.Range(0,list.Count);
		c.b = list[0];
		
		c.a = 1;

		return c ;
	}

	void Update()
	{
		GetComponent<RectTransform>().SetAsLastSibling();
		transform.localPosition -= Vector3.right * 3f;
	}
	
	void DestroyMySelf()
	{
		GameObject.Destroy(gameObject);
		// Destroy takes effect at frame end, so GetComponent still finds the Text for the
		// callback.
		if (Callback != null)
			Callback(GetComponent<Text>());
	}
}
