/*
 * Runs m_DelayAction once, m_fTime seconds (default 1) after Start, then removes this component.
 * Until then, each release of the left mouse button runs m_OnMouseClickAction.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class DelayAction : MonoBehaviour
{
    public Action m_DelayAction = null;
    public Action m_OnMouseClickAction;
    public float m_fTime = 1f;

    private IEnumerator DelayToInvokeDo(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        if (m_DelayAction != null) m_DelayAction();
        // Destroy(this) removes only the component, not its GameObject, which also ends the click
        // polling in Update.
        Destroy(this);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(DelayToInvokeDo(m_fTime));
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            if (m_OnMouseClickAction != null) m_OnMouseClickAction();
        }
    }
}
