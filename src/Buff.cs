/*
 * Base for timed effects added to a Charactor2D as components. The caller sets m_pBuffCfg and
 * calls PreStart, which records the start time, finds the owner and attaches an optional effect
 * prefab. Start then turns off each owner ability whose config entry is 0, and OnDestroy turns
 * those abilities back on. LateUpdate ends the buff once its age passes the config's time, and
 * subclasses extend Start and DestroyMyself.
 */
using UnityEngine;

public class Buff : MonoBehaviour 
{
	public int									  m_nId;
	public LitJson.JsonData                       m_pBuffCfg;
	public int                                    m_nTemplateId = -1;
	public int                                    m_nCurrUseSkillId = -1;
	public bool                                   m_bDestroying;
    public object                                 m_pObj;

    protected float                               m_fStartTime;
    public Charactor2D                            m_pMaker;
	public Charactor2D							  m_Owner;
	protected Rigidbody2D                         m_Rigidbody2D;
    protected GameObject                          m_Effect;

    protected virtual void LateUpdate()
	{
        // Age is Time.time since PreStart: with time 5.0 and a start at 12.0, the buff ends in the
        // first LateUpdate after 17.0.
        if (GetLiveTime() > (float)(double)m_pBuffCfg["time"] && !m_bDestroying)
		{
			m_bDestroying = true;
			DestroyMyself();
		}
	}

    public float GetLiveTime()
	{
		return Time.time - m_fStartTime;
	}

	public virtual void OnAttacker(Charactor2D pDefenfer){}
	public virtual void OnHurt(Charactor2D pAttacker){}

	/// <summary>
	/// Must run before Unity calls Start, which uses the m_Owner set here.
	/// </summary>
	public virtual void PreStart()
	{
		m_fStartTime = Time.time;
		m_Rigidbody2D = GetComponent<Rigidbody2D>();
		m_Owner = GetComponent<Charactor2D>();
		m_nTemplateId = (int)m_pBuffCfg["buffID"];
        if (((string)m_pBuffCfg["Prefab"]).Length > 0)
        {
            m_Effect = AssetMgr.instance.LoadInstance("Prefabs/Effect/" + (string)m_pBuffCfg["Prefab"]);
            // A NodeName picks a child of the owner as the effect's parent; otherwise the owner
            // itself is used.
            if (((string)m_pBuffCfg["NodeName"]).Length > 0)
            {
                m_Effect.transform.SetParent(m_Owner.transform.Find((string)m_pBuffCfg["NodeName"]));
            }
            else
            {
                m_Effect.transform.SetParent(m_Owner.transform);
            }
            m_Effect.transform.localPosition = Vector3.zero;
        }
	}
	public virtual void Start()
	{
		if ((int)m_pBuffCfg["CanHurt"] == 0) 
		{
			m_Owner.m_bUnbeatable = true;
		}
		if ((int)m_pBuffCfg["CanAttack"] == 0) 
		{
			m_Owner.m_bCanAttack = false;
		}
		if ((int)m_pBuffCfg["CanMove"] == 0) 
		{
			m_Owner.m_bCanMove = false;
		}
		if ((int)m_pBuffCfg["CanSprint"] == 0) 
		{
			m_Owner.m_bCanSprint = false;
		}

	}

	public virtual void OnDestroy()
	{
		if ((int)m_pBuffCfg["CanHurt"] == 0) 
		{
			m_Owner.m_bUnbeatable = false;
		}
		if ((int)m_pBuffCfg["CanAttack"] == 0) 
		{
			m_Owner.m_bCanAttack = true;
		}
		if ((int)m_pBuffCfg["CanMove"] == 0) 
		{
			m_Owner.m_bCanMove = true;
		}
		if ((int)m_pBuffCfg["CanSprint"] == 0) 
		{
			m_Owner.m_bCanSprint = true;
		}
	}

	/// <summary>
	/// Destroy(this) removes only this component, which triggers OnDestroy and its restoring of the
	/// owner's flags.
	/// </summary>
	public virtual void DestroyMyself()
	{
        if (m_Effect != null)
        {
            Destroy(m_Effect);
        }
		Destroy (this);
	}
}
