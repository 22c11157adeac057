// Stand-in for UnityEngine.RectTransform, Canvas and RectTransformUtility: the UI's transform and canvas.
namespace UnityEngine
{
    /// <summary>A UI object's transform. Its anchors are the parent's centre, so anchoredPosition is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>The camera of a screen-space camera canvas; null for an overlay canvas, drawn in screen pixels.</summary>
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>A screen point on the rectangle's plane, in the rectangle's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                float depth = Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
