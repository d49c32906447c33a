// Stand-in for UnityEngine.Transform: a place in the hierarchy with local position, scale and angles.
// World positions follow the parents' positions and scales (rotation is kept but not applied).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [System.NonSerialized] internal Transform m_parent;
        [System.NonSerialized] internal List<Transform> m_children = new List<Transform>();
        [System.NonSerialized] internal Vector3 m_localPosition;
        [System.NonSerialized] internal Vector3 m_localScale = Vector3.one;

        public Vector3 localEulerAngles;

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        /// <summary>Setting the parent keeps the world position, as in Unity.</summary>
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.m_children.Add(this);
            }
            // Only the position is kept here; in Unity, worldPositionStays also adjusts the local
            // scale and rotation so that the world scale and rotation stay the same.
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public bool IsChildOf(Transform parent)
        {
            return this == parent || (m_parent != null && m_parent.IsChildOf(parent));
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return position + Vector3.Scale(lossyScale, local);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 s = lossyScale;
            Vector3 d = world - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        /// <summary>Finds a child by name or by a path such as "a/b", inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_children)
                {
                    if (child.name == part && !child.m_destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }
    }
}
