// Stand-in for Unity's input module: the player stand-in's pointer and keys, handed to the EventSystem handlers and to Input.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private const int DragSteps = 4;
        private static PointerEventData s_Pointer;
        private static GameObject s_PointerObject;
        private static Action s_DragStep;

        /// <summary>Presses the pointer on the object: the nearest IPointerDownHandler (on it or a parent) gets the press.</summary>
        public static void PointerDown(GameObject target)
        {
            FinishDrag();
            Vector2 position = ScreenPosition(target);
            Input.SetPointer(position, true);
            s_PointerObject = target;
            PointerEventData data = new PointerEventData { position = position, eligibleForClick = true };
            s_Pointer = data;
            GameObject handler = HandlerOf<IPointerDownHandler>(target);
            Execute<IPointerDownHandler>(handler, h => h.OnPointerDown(data));
            data.pointerPress = handler ?? HandlerOf<IPointerClickHandler>(target);
        }

        /// <summary>Releases the pointer: the pressed object gets the release, and a click if the press began on the same handler.</summary>
        public static void PointerUp(GameObject target)
        {
            FinishDrag();
            PointerEventData data = s_Pointer ?? new PointerEventData { position = ScreenPosition(target), pointerPress = HandlerOf<IPointerUpHandler>(target) };
            s_Pointer = null;
            s_PointerObject = target;
            Input.SetPointer(data.position, false);
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            GameObject click = HandlerOf<IPointerClickHandler>(target);
            if (data.eligibleForClick && click != null && click == data.pointerPress)
            {
                Execute<IPointerClickHandler>(click, h => h.OnPointerClick(data));
            }
        }

        /// <summary>A tap: down, up and click.</summary>
        public static void Click(GameObject target)
        {
            PointerDown(target);
            PointerUp(target);
        }

        /// <summary>
        /// Down and begin drag now, then one drag step a frame (after the frame's Updates) that moves the pointer,
        /// delta in all, then end drag and up (no click). Another pointer command finishes it first.
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            PointerDown(target);
            PointerEventData data = s_Pointer;
            data.eligibleForClick = false;
            data.pointerDrag = HandlerOf<IDragHandler>(target);
            Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
            int steps = 0;
            s_DragStep = () =>
            {
                data.delta = delta / DragSteps;
                data.position += data.delta;
                Input.MovePointer(data.position);
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                if (++steps == DragSteps)
                {
                    OnUpdate -= s_DragStep;
                    s_DragStep = null;
                    Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
                    PointerUp(target);
                }
            };
            OnUpdate += s_DragStep;
        }

        private static void FinishDrag()
        {
            while (s_DragStep != null)
            {
                s_DragStep();
            }
        }

        /// <summary>Presses and releases a key: Input reports it down, held and up for one frame.</summary>
        public static void PressKey(KeyCode key) { Input.PressKey(key); }

        /// <summary>True while the pointer is down (or was released this frame) on an object under a Canvas.</summary>
        internal static bool PointerOverUI()
        {
            return Input.touchCount > 0 && s_PointerObject != null && s_PointerObject.GetComponentInParent<Canvas>() != null;
        }

        /// <summary>Where the object shows on screen: through its canvas's camera for UI (as is for an overlay canvas), else the main camera.</summary>
        private static Vector2 ScreenPosition(GameObject target)
        {
            Canvas canvas = target.GetComponentInParent<Canvas>();
            Camera camera = canvas != null ? canvas.worldCamera : Camera.main;
            Vector3 position = target.transform.position;
            return camera != null ? camera.WorldToScreenPoint(position) : position;
        }

        /// <summary>The object itself or its nearest parent with an active, enabled component handling T.</summary>
        private static GameObject HandlerOf<T>(GameObject target) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Length > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static T[] Handlers<T>(GameObject go) where T : class
        {
            return Array.ConvertAll(go.m_Components.FindAll(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToArray(), c => c as T);
        }

        private static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null)
            {
                return;
            }
            foreach (T handler in Handlers<T>(go))
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static partial void ResetParts()
        {
            OnUpdate -= s_DragStep;
            s_DragStep = null;
            s_Pointer = null;
            s_PointerObject = null;
            Input.Reset();
            Physics.Reset();
            Microphone.End(null);
        }
    }
}
