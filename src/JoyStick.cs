/*
 * Drives an on-screen joystick. Each frame it looks for a touch inside the control area, points
 * the direction from the stick centre toward that touch, and moves the thumb there, clamped to the
 * slide radius. Release, or the lack of a qualifying touch, resets both the direction and the
 * thumb to zero. Dir exposes the current direction to callers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>摇杆插件</summary>
public class JoyStick:MySingleton<JoyStick>
{
    [Header("滑动半径")]
    [SerializeField]
    private float m_fRadius = 120;

    private Transform m_pThumb;
    private Camera m_pUICam;
    private bool m_bIsDrag = false;
    private Rect m_pTouchRect;
    private Vector2 m_vDir;
    private Vector3 m_vPrimPos = Vector3.zero;

    public UnityEngine.Vector2 Dir { get { return m_vDir; } }

    void Start()
    {
        m_vPrimPos = transform.position;
        m_pThumb = transform.Find("Thumb");
        m_pUICam = MySingleton<LuaGameMain>.instance.m_pUICam;
        // A press with more than one touch is ignored. Otherwise the handler only sets the drag
        // flag.
        UIEventListener.Get(gameObject).onDown = (GameObject go, PointerEventData data) =>
        {
            if (Input.touchCount > 1) return;
            var worldPos = m_pUICam.ScreenToWorldPoint(Input.mousePosition);
            worldPos.z = m_vPrimPos.z;
            m_bIsDrag = true;
        };
        UIEventListener.Get(gameObject).onUp = (GameObject go, PointerEventData data) =>
        {
            m_pThumb.localPosition = Vector3.zero;
            m_vDir = Vector2.zero;
            m_bIsDrag = false;
        };
        // PointInRect treats the Rect position as its centre, so this covers x from 0 to W/2 and y
        // from 0 to 0.6H: the left half of the screen, bottom 60%.
        m_pTouchRect = new Rect(Screen.width / 4, Screen.height * 0.3f, Screen.width / 2, Screen.height * 0.6f);
    }

    private void RefreshDir()
    {
        if (!m_bIsDrag) return;
        if (Input.touchCount > 1) return;
        var worldPos = m_pUICam.ScreenToWorldPoint(Input.mousePosition);
        SetThumbPos(worldPos);
        // The direction is scaled by how far the thumb sits from centre. For example, at 60 with
        // radius 120 the length is 0.5.
        m_vDir = ((Vector2)(m_pThumb.localPosition.normalized)) * (m_pThumb.localPosition.magnitude / m_fRadius);
    }

    void Update()
    {
        //touch
        RefreshByTouch();
    }

    private void RefreshByTouch()
    {
        if (Input.touchCount <= 0)
        {
            m_vDir = Vector2.zero;
            m_pThumb.localPosition = Vector2.zero;

            return;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            Vector3 pos = Input.touches[i].position;
            if (!PointInRect(pos, m_pTouchRect)) continue;
            // Only the first touch inside the area counts. Its direction always has length 1,
            // unlike the scaled value from RefreshDir.
            Vector2 offset = (Vector2)pos - (Vector2)m_pUICam.WorldToScreenPoint(transform.position);
            m_vDir = offset.normalized;
            var worldPos = m_pUICam.ScreenToWorldPoint(pos);
            SetThumbPos(worldPos);
            return;
        }
        m_vDir = Vector2.zero;
        m_pThumb.localPosition = Vector2.zero;
    }

    private void SetThumbPos(Vector3 worldPos)
    {
        // The world position is set first so the local offset from the stick base can be read,
        // flattened to z 0 and clamped. For example, a local (300, 0) with radius 120 becomes
        // (120, 0).
        m_pThumb.position = worldPos;
        Vector3 localPos = m_pThumb.localPosition;
        localPos.z = 0;
        if (localPos.magnitude > m_fRadius)
        {
            localPos = localPos.normalized * m_fRadius;
        }
        m_pThumb.localPosition = localPos;
    }

    private void RefreshByKey()
    {
        // Keyboard input is skipped while dragging. Normalizing gives diagonals length 1 and
        // leaves a zero input at zero.
        if (m_bIsDrag)
        {
            return;
        }

        Vector2 dir = new Vector2(0, 0);
        dir.y = Input.GetAxis("Vertical");
        dir.x = Input.GetAxis("Horizontal");
        dir.Normalize();

        m_pThumb.localPosition = dir * m_fRadius;
        m_vDir = dir;
    }


    #region 一些点与矩形，图形UI, 屏幕坐标转换工具
    /// <summary>
    /// (x,y)是否在中心点为pos 
    /// 宽高是size的矩形内
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="rect"></param>
    /// <returns></returns>
    static bool PointInRect(Vector2 pos, Rect rect)
    {
        var halfWidth = rect.width / 2;
        var halfHeight = rect.height / 2;
        var bottomLeft = rect.position + Vector2.right * -halfWidth + Vector2.up * -halfHeight;
        var topRight = rect.position + Vector2.right * halfWidth + Vector2.up * halfHeight;
        return PointInRect(pos, bottomLeft, topRight);
    }

    static bool PointInRect(Vector2 pos, Vector2 bottomLeft, Vector2 topRight)
    {
        // Edges are inclusive, so a point exactly on a border counts as inside.
        if (pos.x < bottomLeft.x) return false;
        if (pos.x > topRight.x) return false;
        if (pos.y < bottomLeft.y) return false;
        if (pos.y > topRight.y) return false;
        return true;
    }

    #endregion
}
