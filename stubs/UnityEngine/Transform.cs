// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, Find) and position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            Vector3 scale = lossyScale;
            m_GameObject.m_IsAsset = root.m_GameObject.m_IsAsset;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            else
            {
                EngineLoop.s_Roots.Remove(m_GameObject);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else if (!m_GameObject.m_IsAsset)
            {
                EngineLoop.s_Roots.Add(m_GameObject);
            }
            if (worldPositionStays)
            {
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
                this.rotation = rotation;
                this.position = position;
            }
            m_GameObject.RefreshTree();
        }

        /// <summary>Gives this transform's place, values and children to its replacement (a RectTransform).</summary>
        internal void CopyTo(Transform t)
        {
            t.m_Parent = m_Parent;
            t.m_Children = m_Children;
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            if (m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            }
            m_Children.ForEach(child => child.m_Parent = t);
            m_Destroyed = true;
        }

        /// <summary>
        /// Finds a child by relative path ("a/b"), inactive ones included; by "/Root/a" an active object from
        /// an active scene root. Under a placeholder, a missing path is made of blank children.
        /// </summary>
        public Transform Find(string n)
        {
            if (n.StartsWith("/"))
            {
                string[] parts = n.Substring(1).Split(new[] { '/' }, 2);
                GameObject root = EngineLoop.s_Roots.Find(r => r.name == parts[0] && r.activeSelf);
                Transform found = root == null || parts.Length == 1 ? root?.transform : root.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found : null;
            }
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = current.m_Children.Find(c => c.name == part);
                if (next == null)
                {
                    if (!current.m_GameObject.isPlaceholder)
                    {
                        return null;
                    }
                    // For a missing child, Unity's Transform.Find returns null; making blank
                    // children under a placeholder happens only in this stub.
                    GameObject blank = new GameObject(part);
                    blank.isPlaceholder = true;
                    next = current.GetType() == typeof(Transform) ? blank.transform : (Transform)blank.AddComponent(current.GetType());
                    next.SetParent(current, false);
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n) { return Find(n); }

        public void SetAsFirstSibling() { MoveInSiblings(0); }
        public void SetAsLastSibling() { MoveInSiblings(int.MaxValue); }

        private void MoveInSiblings(int index)
        {
            // Unity also reorders root objects among the scene's roots, while this stub moves only
            // transforms that have a parent.
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Mathf.Min(index, m_Parent.m_Children.Count), this);
            }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>A point from this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        /// <summary>A point from world space to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(p.x / m_LocalScale.x, p.y / m_LocalScale.y, p.z / m_LocalScale.z);
        }
    }
}
