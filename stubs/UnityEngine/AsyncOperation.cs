// Stand-in for UnityEngine.AsyncOperation and ResourceRequest: a load that finishes on the next frame.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly int m_Frame = Time.frameCount;
        internal System.Action m_Finish;

        internal AsyncOperation()
        {
            EngineLoop.s_Operations.Add(this);
        }

        public bool isDone { get { return m_Finish == null; } }
        public float progress { get { return isDone ? 1f : 0f; } }

        /// <summary>Finishes the operation once a frame has passed since it started.</summary>
        internal void TryFinish()
        {
            if (Time.frameCount > m_Frame)
            {
                Finish();
            }
        }

        internal void Finish()
        {
            if (m_Finish != null)
            {
                System.Action finish = m_Finish;
                m_Finish = null;
                EngineLoop.s_Operations.Remove(this);
                finish();
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private Object m_Asset;

        internal ResourceRequest(string path, System.Type type)
        {
            m_Finish = () => m_Asset = Resources.Load(path, type);
        }

        /// <summary>The loaded asset; reading it before the load is done finishes the load at once, as in Unity.</summary>
        public Object asset
        {
            get
            {
                Finish();
                return m_Asset;
            }
        }
    }
}
