using UnityEngine;

public class Buff_8 : Buff
{
    float m_fSpeed = 0;
    Rigidbody m_pRb;
    public override void Start()
    {
        base.Start();
        m_pRb = GetComponent<Rigidbody>();
        // Speed is the reciprocal of param1, so a param1 of 0.5 moves two units per second.
        m_fSpeed = 1.0f / (float)(double)m_pBuffCfg["param1"];

        m_Owner.m_vAutoDir = Vector2.zero;
    }
    void Update()
    {
        // The buff ends once its maker is gone or its owner has died.
        if (!m_pMaker || (m_Owner && m_Owner.IsDead()))
        {
            DestroyMyself();
            return;
        }

        Vector3 vOffset = (m_pMaker.transform.position - transform.position).normalized * m_fSpeed * Time.deltaTime;
        RaycastHit hit;
        // If the maker is already touching the body along the path, the step is skipped.
        if (m_pRb.SweepTest(vOffset.normalized, out hit))
        {
            if (hit.distance < 0.001f)
            {
                Charactor2D hitactor = hit.collider.GetComponentInParent<Charactor2D>();
                if (hitactor && hitactor == m_pMaker)
                {
                    return;
                }
            }
        }

        transform.position += vOffset;
        // The owner is moved to the buff object's new position.
        m_Owner.Move(transform.position);
    }
}
