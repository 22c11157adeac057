/*
 * Places a released item so that it sits at the same offset from the target point as a named child
 * of its maker sits from the maker. The maker must be found.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 自己发出去的隔空降龙投放在自己脚下变成障碍
/// </summary>
public class BarrierItem : Item
{
    protected override void Start()
    {
        base.Start();
    }

    public override void SetPos(Vector3 pos, Vector3 startPos)
    {
        var role = GameUtil.FindCharactor(m_nMakerId, m_bMakerIsPlayer);
        // m_pItemCfg is still unset at this point, because CreateItem calls SetPos before Start
        // runs.
        var cfg = GameUtil.m_pItemCfg[m_nTemplateId.ToString()];
        var boxPos = role.transform.Find((string)cfg["param1"]).position;
        var offset = role.transform.position - boxPos;
        base.SetPos(pos - offset, startPos);
    }
}
