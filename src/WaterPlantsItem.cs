/*
 * Tracks which characters are inside a plant volume and reports each entry and exit through
 * ItemMgr.SendUseItem, using eState. The plant fades while the local role is inside. UseSucceed
 * applies a reported result to the name visibility of the roles in m_InPlantsList, the same list
 * the trigger handlers keep.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class WaterPlantsItem : Item
{
    public enum eState{
        In,
        Out,
    }
    private List<Charactor2D> m_InPlantsList = new List<Charactor2D>();
    public override void SetPos(Vector3 pos, Vector3 startPos)
    {
        var depth = Camera.main.transform.position.z;
        // This puts the plant 0.1 below the camera's z.
        pos.z = depth - 0.1f;
        base.SetPos(pos, startPos);
    }
    void OnTriggerEnter(Collider other)
    {
        Charactor2D charactor = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (charactor == null) return;
        // The list check stops a second send when another collider of the same character enters.
        if (!m_InPlantsList.Contains(charactor)) {
            m_InPlantsList.Add(charactor);
            if (charactor.m_nRoleId == MySingleton<BattleMain>.instance.m_MyRole.m_nRoleId) {
                SetRenderer(0.1f);
            }
            // The last argument is 0 for an NPC and 1 otherwise.
            ItemMgr.SendUseItem(m_nId, charactor.m_nRoleId, (int) eState.In, charactor.IsNpc() ? 0 : 1);
        }
	}
	protected override void OnTriggerExit(Collider other)
	{
        Charactor2D charactor = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (charactor == null) return;
        if (m_InPlantsList.Contains(charactor)) {
            if (charactor.m_nRoleId == MySingleton<BattleMain>.instance.m_MyRole.m_nRoleId) {
                SetRenderer(1);
            }
            ItemMgr.SendUseItem(m_nId, charactor.m_nRoleId, (int)eState.Out, charactor.IsNpc() ? 0 : 1);
            m_InPlantsList.Remove(charactor);
        }
	}
    void SetRenderer(float alpha)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer renderer in renderers)
        {
            // Changing the alpha of _TintColor through renderer.material edits each renderer's own
            // material instance.
            Color color = renderer.material.GetColor("_TintColor");
            color.a = alpha;
            renderer.material.SetColor("_TintColor", color);
        }
    }
    public override void UseSucceed(int triggerId, int state, bool makerIsPlayer)
    {
        var _state = (eState)state;

        Charactor2D role = GameUtil.FindCharactor(triggerId, makerIsPlayer);
        if (role != null)
        {
            // The triggering role's name is hidden on In and shown on Out.
            role.m_bNameVisable = (_state == eState.Out);
        }
        // This overrides the line above for every role inside the plant. Their names show only
        // when the local role is in the same plant.
        SetListNameVisable(m_InPlantsList.Contains(MySingleton<UIBattle>.instance.m_MyRole));
    }


    void SetListNameVisable(bool value) {
        for (int i = 0; i < m_InPlantsList.Count; i++) {
            var role = m_InPlantsList[i];
            if (role != null) {
                role.m_bNameVisable = value;
            }
        }
    }
}
