// Stand-in for Unity's object model (engine not rebuilt): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model in memory. Each object gets an id from a static counter and
    /// counts as null once its destroyed flag is set. A GameObject keeps its Transform first in its
    /// component list and adds itself to a scene's roots. A MonoBehaviour carries awake, enable and
    /// start flags. Activation, destruction, cloning, searches, messages and coroutines are handed
    /// to the Engine class, which holds the scene and queue state. Destroy only queues the object,
    /// with a due time of Engine.timeD plus the delay.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal bool m_destroyed;
        internal string m_name = "";
        int m_id = ++nextId;

        public string name
        {
            get { Component c = this as Component; return c != null && c.m_go != null ? c.m_go.m_name : m_name; }
            set { Component c = this as Component; if (c != null && c.m_go != null) c.m_go.m_name = value; else m_name = value; }
        }

        public int GetInstanceID() { return m_id; }

        internal Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.m_id = ++nextId;
            return o;
        }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if (an && bn) return true;
            if (bn) return !Alive(a);
            if (an) return !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Engine.timeD + t)); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

        public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_dying;        // being destroyed: its OnDisable/OnDestroy run, Find no longer sees it
        internal SceneData m_scene;   // meaningful on root objects; null for prefab assets
        public int layer;

        public GameObject(string name) : this(name, Engine.ActiveScene) { }

        internal GameObject(string name, SceneData scene)
        {
            m_name = name;
            m_transform = new Transform();
            m_transform.m_go = this;
            m_components.Add(m_transform);
            m_scene = scene;
            if (scene != null) scene.roots.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get { return m_active && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy); }
        }

        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(Root().m_scene); } }

        internal GameObject Root()
        {
            Transform t = m_transform;
            while (t.m_parent != null) t = t.m_parent;
            return t.m_go;
        }

        public void SetActive(bool value)
        {
            if (m_active == value || m_destroyed) return;
            bool was = Engine.IsLive(this);
            m_active = value;
            bool now = Engine.IsLive(this);
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

        public T GetComponent<T>() { foreach (Component c in m_components) if (c is T && !c.m_destroyed) return (T)(object)c; return default(T); }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in m_components) if (c is T && !c.m_destroyed) l.Add((T)(object)c); return l.ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            Engine.Collect(this, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            Engine.Collect(this, includeInactive, l, false);
            return l.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_go.activeInHierarchy) continue;
                T c = t.m_go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, options); }

        public static GameObject Find(string name) { return Engine.FindByName(name); }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go != null ? m_go.m_transform : null; } }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || m_destroyed || !Engine.IsLive(m_go) || !mb.m_awoken) return;
                if (value && !mb.m_enableCalled) { mb.m_enableCalled = true; Engine.Call(mb, "OnEnable"); }
                else if (!value && mb.m_enableCalled) { mb.m_enableCalled = false; Engine.Call(mb, "OnDisable"); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_enableCalled, m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_destroyed || !Engine.IsLive(m_go))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopRoutine(routine); }
    }
}
