// Stand-in for Unity's UnityEngine.Transform: parent/child hierarchy and positions (no rotation; the game's code uses none).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Transform m_Parent;
        private Vector3 m_LocalPosition;
        private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Only scale and offset enter the result, since nothing here is rotated, whereas Unity
        /// also applies the rotations in the hierarchy; for example, parent position (1,0,0) with
        /// lossyScale (2,2,2) maps point (1,1,0) to (3,2,0).
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return position + Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 offset = point - position;
            return new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        public void Translate(float x, float y, float z)
        {
            position += new Vector3(x, y, z);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent)
            {
                return;
            }
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            int sceneHandle = gameObject.scene.handle;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (newParent == null)
            {
                gameObject.m_SceneHandle = sceneHandle;
            }
            if (!m_Destroyed)
            {
                Engine.ActiveChanged(gameObject, wasActive);
            }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// A transform with no parent is not moved here, whereas Unity reorders a root object among
        /// the root objects of its scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// The loop runs over a copy of the children, so reparenting during it does not change what
        /// is visited; Unity's enumerator reads the live children by index as it advances.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        internal void ReplaceWith(Transform other)
        {
            other.m_Parent = m_Parent;
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalScale = m_LocalScale;
            other.m_Children.AddRange(m_Children);
            foreach (Transform child in m_Children)
            {
                child.m_Parent = other;
            }
            if (m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = other;
            }
            m_Children.Clear();
            m_Parent = null;
        }
    }
}
