// Stand-in for DOTween's Tweener: moves one value from where it is to its end value over a duration
// (linear), driven by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        private static List<Tweener> m_Running;

        private UnityEngine.Object m_Target;
        private float m_Duration;
        private Func<Action<float>> m_Startup;
        private Action<float> m_Apply;
        private float m_Elapsed;
        private int m_Loops = 1;
        private LoopType m_LoopType = LoopType.Restart;
        private bool m_IsIndependentUpdate;
        private TweenCallback m_OnComplete;
        private bool m_IsActive = true;

        /// <summary>
        /// startup runs on the tween's first update: it reads the start value and returns the setter of
        /// the value at a position from 0 (start) to 1 (end).
        /// </summary>
        private Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            m_Target = target;
            m_Duration = duration;
            m_Startup = startup;
            if (m_Running == null)
            {
                m_Running = new List<Tweener>();
                EngineLoop.OnUpdate += UpdateAll;
            }
            m_Running.Add(this);
        }

        internal static Tweener To<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, Func<T, T, float, T> lerp, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                T startValue = getter();
                return position => setter(lerp(startValue, endValue, position));
            });
        }

        /// <summary>loops: how many times the tween plays (-1: forever); a Yoyo loop goes one way.</summary>
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            m_Loops = loops;
            m_LoopType = loopType;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            m_OnComplete = action;
            return this;
        }

        /// <summary>true: the tween runs on unscaled time, so Time.timeScale does not slow it.</summary>
        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            m_IsIndependentUpdate = isIndependentUpdate;
            return this;
        }

        /// <summary>Stops the tween; with complete, first sets its end value and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!m_IsActive)
            {
                return;
            }
            m_IsActive = false;
            m_Running.Remove(this);
            if (complete)
            {
                if (m_Apply == null)
                {
                    m_Apply = m_Startup();
                }
                m_Apply(m_LoopType == LoopType.Yoyo && m_Loops % 2 == 0 ? 0f : 1f);
                if (m_OnComplete != null)
                {
                    m_OnComplete();
                }
            }
        }

        private static void UpdateAll()
        {
            foreach (Tweener tweener in m_Running.ToArray())
            {
                if (tweener.m_IsActive)
                {
                    tweener.Update(tweener.m_IsIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }

        private void Update(float deltaTime)
        {
            // A tween whose target was destroyed stops without completing.
            if (m_Target == null)
            {
                Kill();
                return;
            }
            if (m_Apply == null)
            {
                m_Apply = m_Startup();
            }
            m_Elapsed += deltaTime;
            if (m_Loops != -1 && m_Elapsed >= m_Duration * m_Loops)
            {
                Kill(true);
                return;
            }
            int loop = (int)(m_Elapsed / m_Duration);
            float position = m_Elapsed / m_Duration - loop;
            m_Apply(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - position : position);
        }
    }
}
