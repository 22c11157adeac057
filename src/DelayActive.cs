/*
 * Sets the object's active state once a delay passes after StartCalc, then removes this component.
 */
using UnityEngine;

public class DelayActive : MonoBehaviour
{
    /// <summary>
    /// Stays zero until StartCalc runs, so the delay otherwise counts from game start.
    /// </summary>
    private float m_fStartTime;
    public bool m_bActive = true;
    public float m_fDelayTime = 1;
    void Update()
    {
        if (Time.time - m_fStartTime > m_fDelayTime)
        {
            gameObject.SetActive(m_bActive);
            Destroy(this);
        }
    }

    public void StartCalc()
    {
        m_fStartTime = Time.time;
    }
}
