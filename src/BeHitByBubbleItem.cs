/*
 * Parents the item under its maker, when the maker is found, and copies the maker's model scale so
 * the item follows it and matches its size.
 */
using UnityEngine;
using LitJson;
public class BeHitByBubbleItem : Item
{
	protected override void Start()
	{
		base.Start();
		var role = GameUtil.FindCharactor(m_nMakerId, m_bMakerIsPlayer);
		if (role)
		{
			transform.SetParent(role.transform);
			transform.localScale = role.transform.Find("model").localScale;
		}
	}
}
