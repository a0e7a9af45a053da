// Stand-in for Unity's Transform and RectTransform (engine not rebuilt): hierarchy, sibling order, local and world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        [SerializeField] internal Vector3 m_pos;
        [SerializeField] internal Quaternion m_rot = Quaternion.identity;
        [SerializeField] internal Vector3 m_scale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
        public Quaternion localRotation { get { return m_rot; } set { m_rot = value; } }
        public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
            set { m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_rot : m_parent.rotation * m_rot; }
            set { m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), Inv(lossyScale)); }

        static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            for (Transform t = p; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("Cannot make a transform its own descendant"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = Engine.IsLive(m_go);
            SceneData scene = m_go.Root().m_scene;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else if (scene != null) scene.roots.Remove(m_go);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else
            {
                m_go.m_scene = scene;
                if (scene != null) scene.roots.Add(m_go);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_scale = p == null ? ws : Vector3.Scale(ws, Inv(p.lossyScale));
            }
            bool now = Engine.IsLive(m_go);
            if (!was && now) Engine.Activate(m_go);
            else if (was && !now) Engine.Deactivate(m_go);
        }

        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        List<Transform> Siblings()
        {
            if (m_parent != null) return m_parent.m_children;
            SceneData s = m_go.m_scene;
            if (s == null) return null;
            List<Transform> l = new List<Transform>();
            foreach (GameObject g in s.roots) l.Add(g.m_transform);
            return l;
        }

        public int GetSiblingIndex() { List<Transform> s = Siblings(); return s == null ? 0 : s.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_parent != null)
            {
                List<Transform> s = m_parent.m_children;
                s.Remove(this);
                s.Insert(Mathf.Clamp(index, 0, s.Count), this);
            }
            else if (m_go.m_scene != null)
            {
                List<GameObject> r = m_go.m_scene.roots;
                r.Remove(m_go);
                r.Insert(Mathf.Clamp(index, 0, r.Count), m_go);
            }
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children) if (c.m_go.m_name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        internal RectTransform() { }

        /// <summary>
        /// Reads and writes localPosition's x and y directly, since this stub has no anchors or
        /// pivot; in Unity anchoredPosition is the pivot's offset from the anchor reference point,
        /// so it can differ from localPosition.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
