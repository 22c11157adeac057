/*
 * Animates the battle's safe circle. SetSafeArea sets a target radius and per-second speeds, and
 * Update shrinks the radius and moves the center each frame until the target is reached. Every
 * step pushes the normalized circle to this renderer's material and to the minimap, whose spark
 * flag is on while the circle moves.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
    private Material m_pMat;
    public Vector2 m_vCenter;
    public float m_fRadius;

    private float m_fTargetRadius;
    private float m_fDiffuseRadiusSpeed;
    private Vector2 m_vDiffuseCenterSpeed;

    void Awake()
    {
        m_pMat = GetComponent<Renderer>().material;
        m_vCenter = Vector2.zero;
        m_fRadius = GameUtil.m_fSceneWidth * 0.707f;
    }

    void Update()
    {
        RefreshSafeAreaParams();
    }

    private void RefreshSafeAreaParams()
    {
        // Stops once the radius is at or below the target; the last step can leave it slightly
        // below.
        if (m_fRadius <= m_fTargetRadius)
        {
            MySingleton<MiniMap>.instance.Spark(false);
            return;
        }
        m_vCenter += m_vDiffuseCenterSpeed * Time.deltaTime;
        m_fRadius -= m_fDiffuseRadiusSpeed * Time.deltaTime;
        RefreshSafeArea(m_vCenter, m_fRadius);
    }

    private void RefreshSafeArea(Vector2 center, float radius)
    {
        Vector2 centerPam = GameUtil.ScenePosTo01(center);
        // The radius is sent as a fraction of the scene width, and the center goes through
        // ScenePosTo01.
        float radiusPam = radius / GameUtil.m_fSceneWidth;
        Vector3 centerRadiusPam = new Vector3(centerPam.x, centerPam.y, radiusPam);
        m_pMat.SetVector("_SafeArea_CenterAndRadius", centerRadiusPam);
        if (MySingleton<MiniMap>.instance)
        {
            MySingleton<MiniMap>.instance.SetSafeArea(centerRadiusPam);
        }
    }

    public void SetSafeArea(Vector2 center, float radius, float diffuseTime)
    {
        // Transitions last at most one second; zero snaps at once.
        diffuseTime = diffuseTime > 1f ? 1f : diffuseTime;
        if (Mathf.Approximately(diffuseTime, 0))
        {
            m_vCenter = center;
            m_fRadius = m_fTargetRadius = radius;
            RefreshSafeArea(center, radius);
            return;
        }
        m_fTargetRadius = radius;

        // The speeds cover the distance from the current values in diffuseTime: going from radius
        // 10 to 6 over 0.5 s shrinks the radius by 8 per second.
        m_fDiffuseRadiusSpeed = (m_fRadius - radius) / diffuseTime;
        m_vDiffuseCenterSpeed = (center - m_vCenter) / diffuseTime;
        MySingleton<MiniMap>.instance.Spark(true);
    }
}
