/*
 * Keeps a minimap camera on the main camera's position, zoomed out to four times its orthographic
 * size, so a size of 5 becomes 20.
 */
using UnityEngine;

public class MiniMapCamera : MonoBehaviour
{
    Camera m_pCam;
    Camera m_pMainCam;
    void Start() {

        m_pCam = gameObject.GetComponent<Camera>();
        m_pMainCam = transform.Find("/Main Camera").GetComponent<Camera>();

        m_pCam.cullingMask = m_pCam.cullingMask | (1 << LayerMask.NameToLayer("PlayerInMainMap"));
        // XOR flips the layer bit, so the layer is hidden only if it was in the mask before.
        m_pCam.cullingMask = m_pCam.cullingMask ^ (1 << LayerMask.NameToLayer("Enemy"));//取消某层是否繪製
        m_pCam.cullingMask = m_pCam.cullingMask ^ (1 << LayerMask.NameToLayer("DeadBody"));//取消某层是否繪製
    }

    void Update() {

    }
    void LateUpdate() {

        transform.position = m_pMainCam.transform.position ;
        m_pCam.orthographicSize = m_pMainCam.orthographicSize * 4;
    }
}
