using UnityEngine;

/// <summary>
/// On the main camera: keeps the camera over the target in the xy plane; the orthographic size
/// follows the target fish's size.
/// </summary>
public class MyFollowTarget : MonoBehaviour
{
    public Transform target;

    public void SetTargetSize(float size)
    {
        GetComponent<Camera>().orthographicSize = size;
    }

    void LateUpdate()
    {
        if (target)
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
