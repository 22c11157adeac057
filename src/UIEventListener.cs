/*
 * Forwards the pointer down, up and click events that the EventSystem delivers to this object to
 * the matching delegate, passing the object and the event data. An unset delegate means that event
 * is ignored. Get returns the listener already on the object or adds one, so every caller shares
 * the same fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands the pointer events of its object to the delegates set on it; Get adds it where needed.
/// </summary>
public class UIEventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public delegate void VoidHandle(GameObject go, PointerEventData data);

    /// <summary>
    /// These are public delegate fields: assigning with = replaces handlers that other callers
    /// added to the shared listener, while += adds to them.
    /// </summary>
    public VoidHandle onClick;
    public VoidHandle onDown;
    public VoidHandle onUp;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject, eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject, eventData);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject, eventData);
        }
    }
}
