// Stand-in for the engine's Transform, part of the headless engine stand-in: the hierarchy, local and
// world positions (parent position + parent lossy scale * local position; rotation never moves points),
// scale, Euler angles, and children found by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        Vector3 m_localPosition;
        Vector3 m_localScale = Vector3.one;
        Vector3 m_eulerAngles;
        [System.NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        [System.NonSerialized] Transform m_parent;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        /// <summary>
        /// Stored and returned as set, with no parent rotation combined in and no wrapping, unlike
        /// Unity, where eulerAngles is the world rotation read back in the range 0 to 360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => m_eulerAngles;
            set => m_eulerAngles = value;
        }

        public Vector3 lossyScale => m_parent is null ? m_localScale : Multiply(m_parent.lossyScale, m_localScale);

        public Vector3 position
        {
            get => m_parent is null ? m_localPosition : m_parent.position + Multiply(m_parent.lossyScale, m_localPosition);
            set => m_localPosition = m_parent is null ? value : Divide(value - m_parent.position, m_parent.lossyScale);
        }

        // Setting the parent keeps the world position and scale, and wakes or sleeps the object when its
        // activity in the hierarchy changes.
        public Transform parent
        {
            get => m_parent;
            set
            {
                if (ReferenceEquals(value, m_parent))
                {
                    return;
                }
                Vector3 worldPosition = position;
                Vector3 worldScale = lossyScale;
                bool wasActive = gameObject.activeInHierarchy;
                ChildAttach(value);
                position = worldPosition;
                m_localScale = m_parent is null ? worldScale : Divide(worldScale, m_parent.lossyScale);
                if (gameObject.Live)
                {
                    gameObject.Reactivate(wasActive);
                }
            }
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public Transform Find(string name)
        {
            Transform found = this;
            foreach (string part in name.Split('/'))
            {
                found = found.m_children.Find(child => child.gameObject.name == part);
                if (found is null)
                {
                    return null;
                }
            }
            return found;
        }

        /// <summary>
        /// Only adds axis times angle to the stored angles, so a turn past -180 reads back as is;
        /// Unity turns the rotation about the axis in local space.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            m_eulerAngles += axis * angle;
        }

        internal void ChildAttach(Transform parent)
        {
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            m_parent?.m_children.Add(this);
        }

        static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
