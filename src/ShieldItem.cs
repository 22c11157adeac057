/*
 * When the maker character is found, fixes the shield under its model child at unit scale and zero
 * offset.
 */
using UnityEngine;

public class ShieldItem : Item
{
    protected override void Start()
    {
        base.Start();
        Charactor2D charactor = GameUtil.FindCharactor(m_nMakerId, m_bMakerIsPlayer);
        if (charactor) {
            transform.SetParent(charactor.transform.Find("model"));
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
        }
    }

}
