using System;
using UnityEngine;

/// <summary>
/// Sits on a trigger (a fish's AttackBox) and passes its trigger events to the owner's handlers.
/// </summary>
public class ColliderNotify : MonoBehaviour
{
    public Action<Collider> m_OnTriggerEnter;
    public Action<Collider> m_OnTriggerStay;
    public Action<Collider> m_OnTriggerExit;

    void OnTriggerEnter(Collider other)
    {
        if (m_OnTriggerEnter != null)
        {
            m_OnTriggerEnter(other);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (m_OnTriggerStay != null)
        {
            m_OnTriggerStay(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (m_OnTriggerExit != null)
        {
            m_OnTriggerExit(other);
        }
    }
}
