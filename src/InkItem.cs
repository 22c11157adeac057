/*
 * Puts the ink object on the DeadBody layer and pins it at the main camera's origin. It is hidden
 * when the local role made it.
 */
using UnityEngine;

public class InkItem : Item
{
    protected override void Start()
    {
        base.Start();
        GameUtil.SetLayer(gameObject, LayerMask.NameToLayer("DeadBody"));
        transform.SetParent(Camera.main.transform);
        transform.localPosition = Vector3.zero;
        if (m_nMakerId == MySingleton<BattleMain>.instance.m_MyRole.m_nRoleId) {
            CancelInvoke("CheckVisable");
            gameObject.SetActive(false);
        }
    }
}
