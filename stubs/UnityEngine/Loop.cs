// Stand-in for Unity's player loop (engine not rebuilt): frame steps, messages, coroutines, Time, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: the host's handle on the engine.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Unity loads scenes from its build settings; here each scene is a builder delegate the
        /// host registers, and its place in registration order is its build index, so the first one
        /// registered is index 0.
        /// </summary>
        public static void RegisterScene(string name, Action build) { Engine.sceneNames.Add(name); Engine.sceneBuilders.Add(build); }
        public static void LoadFirstScene() { Engine.RequestLoad(0, null); }
        /// <summary>
        /// Unity runs frames by itself; here no frame happens until the host calls Frame or Run,
        /// and each call is one whole frame with a fixed 0.02 s step, whatever the wall clock did.
        /// </summary>
        public static void Frame() { Engine.Frame(); }

        /// <summary>Keeps to real time, 50 frames a second as on a device, since UniRx's Delay reads the wall clock.</summary>
        public static void Run(float seconds)
        {
            // For example, Run(1) gives 50 frames; each sleeps until its share of wall time is
            // due, and after a late frame the next ones run without sleeping until the clock is
            // caught up, so game time still moves 0.02 s per frame.
            int n = (int)Math.Round(seconds / Engine.FrameTime);
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < n && !QuitRequested; i++)
            {
                Engine.Frame();
                double ahead = (i + 1) * Engine.FrameTime - clock.Elapsed.TotalSeconds;
                if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Unity's prefabs are project assets; here a prefab is a GameObject in no scene, so IsLive
        /// rejects it and its behaviours get no Awake until Instantiate copies it into a scene.
        /// </summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, (SceneData)null); }

        public static void Reset() { Engine.Reset(); }
    }

    internal class SceneData
    {
        public string name;
        public int buildIndex;
        public bool unloaded;
        public readonly List<GameObject> roots = new List<GameObject>();
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    /// <summary>The engine's internals: object life cycle, messages, coroutines, frame steps.</summary>
    internal static class Engine
    {
        internal const float FrameTime = 0.02f;
        internal static double timeD, unscaledD, fixedD = -FrameTime;
        internal static bool inFixed;
        internal static int frame;
        internal static float timeScale = 1f;
        internal static bool building;
        static SceneData active, ddol;
        internal static readonly List<string> sceneNames = new List<string>();
        internal static readonly List<Action> sceneBuilders = new List<Action>();
        static int pendingScene = -1;
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();

        internal static SceneData ActiveScene { get { if (active == null) active = new SceneData("", -1); return active; } }
        static SceneData Ddol { get { if (ddol == null) ddol = new SceneData("DontDestroyOnLoad", -1); return ddol; } }

        // ---------------------------------------------------------------- frame

        internal static void Frame()
        {
            // 1. scene loads (one asked for while a scene is being built waits for the next frame)
            int asked = pendingScene;
            pendingScene = -1;
            foreach (AsyncOperation op in pendingOps.ToArray())
            {
                // Unity reports real loading progress; here an async load gains 0.3 a frame up to
                // 0.9, so one asked for before frame 1 reads 0.3, then 0.6, and is loaded during
                // the third frame, or waits at 0.9 while allowSceneActivation is false.
                op.m_progress = Math.Min(0.9f, op.m_progress + 0.3f);
                if (op.m_progress >= 0.9f && op.allowSceneActivation)
                {
                    pendingOps.Remove(op);
                    LoadNow(op.m_scene);
                    op.Finish();
                }
            }
            if (asked >= 0) LoadNow(asked);

            // 2. Start
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.m_started && mb.m_awoken && mb.m_enabled && !mb.m_destroyed && IsLive(mb.m_go))
                {
                    mb.m_started = true;
                    Call(mb, "Start");
                }

            // 3. fixed step(s): FixedUpdate, physics, WaitForFixedUpdate
            for (int i = 0; i < 10 && Time.fixedDeltaTime > 0 && fixedD + Time.fixedDeltaTime <= timeD + 1e-6; i++)
            {
                // At most 10 fixed steps run in one frame, while Unity bounds the catch-up with
                // Time.maximumDeltaTime; with time scale 1 and the default fixedDeltaTime of 0.02,
                // exactly one step runs each frame, starting with one at time 0.
                fixedD += Time.fixedDeltaTime;
                inFixed = true;
                CallAll("FixedUpdate");
                try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
                inFixed = false;
                ResumeAll(Coroutine.Wait.FixedUpdate);
            }

            // 4. Update, coroutines
            CallAll("Update");
            ResumeAll(Coroutine.Wait.Frame);

            // 4b. animators play on scaled time and fire their clip events
            animators.RemoveAll(a => a.m_destroyed);
            foreach (Animator a in animators.ToArray())
                if (a.m_enabled && !a.m_destroyed && IsLive(a.m_go)) a.Step(FrameDelta());

            // 5. LateUpdate, end of frame
            CallAll("LateUpdate");
            ResumeAll(Coroutine.Wait.EndOfFrame);

            // 6. Destroy
            for (int guard = 0; guard < 10; guard++)
            {
                // Due objects are destroyed here, after the end-of-frame coroutines; Unity
                // finishes pending destroys after the Update loop and before rendering, so before
                // WaitForEndOfFrame resumes. Up to 10 passes let entries that come due during one
                // pass's OnDestroy calls be handled in the same frame.
                List<Object> due = new List<Object>();
                for (int i = 0; i < destroyQueue.Count; i++)
                    if (destroyQueue[i].Value <= timeD + 1e-6) { due.Add(destroyQueue[i].Key); destroyQueue.RemoveAt(i); i--; }
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }

            // 7. time
            timeD += FrameDelta();
            unscaledD += FrameTime;
            frame++;
        }

        internal static float FrameDelta() { return FrameTime * timeScale; }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.m_started && mb.m_enabled && !mb.m_destroyed && IsLive(mb.m_go))
                    Call(mb, message);
        }

        internal static void Reset()
        {
            pendingScene = -1;
            pendingOps.Clear();
            foreach (SceneData s in new[] { active, ddol })
                if (s != null) foreach (GameObject g in s.roots.ToArray()) DestroyNow(g);
            active = null;
            ddol = null;
            sceneNames.Clear();
            sceneBuilders.Clear();
            behaviours.Clear();
            animators.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timeD = unscaledD = 0;
            fixedD = -FrameTime;
            frame = 0;
            timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            building = false;
            EngineLoop.QuitRequested = false;
        }

        // ---------------------------------------------------------------- scenes

        internal static void RequestLoad(int index, AsyncOperation op)
        {
            if (index < 0 || index >= sceneBuilders.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (op == null) pendingScene = index;
            else { op.m_scene = index; pendingOps.Add(op); }
        }

        internal static int SceneIndex(string name)
        {
            int i = sceneNames.IndexOf(name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        static void LoadNow(int index)
        {
            SceneData old = active;
            if (old != null)
            {
                for (int guard = 0; guard < 10 && old.roots.Count > 0; guard++)
                    foreach (GameObject g in old.roots.ToArray()) DestroyNow(g);
                old.unloaded = true;
            }
            active = new SceneData(sceneNames[index], index);
            building = true;
            // Unity reads the scene from its file; here the builder creates the objects, Awake and
            // OnEnable are held back while building is set and sent afterwards by Activate, and a
            // builder that throws is logged, leaving whatever it built as the active scene.
            try { sceneBuilders[index](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            foreach (GameObject g in active.roots.ToArray()) Activate(g);
            if (ddol != null) foreach (GameObject g in ddol.roots.ToArray()) Activate(g);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).m_go;
            if (go == null) return;
            if (go.m_transform.m_parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_scene == null || go.m_scene == ddol) return;
            go.m_scene.roots.Remove(go);
            go.m_scene = Ddol;
            ddol.roots.Add(go);
        }

        internal static SceneData[] LoadedScenes()
        {
            return ddol == null ? new[] { ActiveScene } : new[] { ActiveScene, ddol };
        }

        // ---------------------------------------------------------------- life cycle

        internal static bool IsLive(GameObject go)
        {
            return !ReferenceEquals(go, null) && !go.m_destroyed && go.activeInHierarchy && go.Root().m_scene != null;
        }

        internal static void Activate(GameObject go)
        {
            if (building || !IsLive(go)) return;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) ActivateBehaviour(mb);
                if (!IsLive(go)) return;
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
                if (t.m_parent == go.m_transform && t.m_go.m_active) Activate(t.m_go);
        }

        static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
            if (mb.m_enabled && !mb.m_enableCalled && !mb.m_destroyed && IsLive(mb.m_go))
            {
                mb.m_enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                StopRoutines(mb);
                if (mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable"); }
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
                if (t.m_go.m_active) Deactivate(t.m_go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.m_transform;
            // Unity swaps in a RectTransform for components that require one through
            // RequireComponent; here it is done for Canvas and for any type with a class in its
            // base chain in the UnityEngine.UI namespace.
            if (type == typeof(RectTransform) || NeedsRect(type)) EnsureRect(go);
            if (type == typeof(RectTransform)) return go.m_transform;
            Component c = NewComponent(go, type);
            Serial.FillEmpty(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !building && IsLive(go)) ActivateBehaviour(mb);
            return c;
        }

        static Component NewComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_go = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            if (c is Animator) animators.Add((Animator)c);
            return c;
        }

        static bool NeedsRect(Type t)
        {
            if (t == typeof(Canvas)) return true;
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.UI") return true;
            return false;
        }

        static void EnsureRect(GameObject go)
        {
            Transform old = go.m_transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt.m_go = go;
            rt.m_pos = old.m_pos;
            rt.m_rot = old.m_rot;
            rt.m_scale = old.m_scale;
            rt.m_parent = old.m_parent;
            rt.m_children = old.m_children;
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            go.m_components[0] = rt;
            go.m_transform = rt;
            old.m_destroyed = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                if (go.m_dying) return;
                MarkDying(go);
                if (IsLive(go)) Deactivate(go);
                SendDestroy(go);
                Transform t = go.m_transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t);
                else if (go.m_scene != null) go.m_scene.roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (comp != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    StopRoutines(mb);
                    if (mb.m_enableCalled) { mb.m_enableCalled = false; Call(mb, "OnDisable"); }
                    if (mb.m_awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                if (comp.m_go != null) comp.m_go.m_components.Remove(comp);
                comp.m_destroyed = true;
            }
            else obj.m_destroyed = true;
        }

        static void MarkDying(GameObject go)
        {
            go.m_dying = true;
            foreach (Transform t in go.m_transform.m_children) MarkDying(t.m_go);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && mb.m_awoken) Call(mb, "OnDestroy");
            }
            foreach (Transform t in go.m_transform.m_children.ToArray()) SendDestroy(t.m_go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) { StopRoutines(mb); behaviours.Remove(mb); }
            }
            foreach (Transform t in go.m_transform.m_children) MarkDestroyed(t.m_go);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).m_go;
            if (src == null)
            {
                Object copy = original.CloneAsset();
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(src, map, pairs);
            root.m_name = src.m_name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) Serial.CopyInto(p.Key, p.Value, map);

            Transform rt = root.m_transform;
            if (parent != null)
            {
                rt.m_parent = parent;
                parent.m_children.Add(rt);
            }
            else
            {
                root.m_scene = ActiveScene;
                active.roots.Add(root);
                rt.m_pos = src.m_transform.position;
                rt.m_rot = src.m_transform.rotation;
            }
            if (pos.HasValue) rt.position = pos.Value;
            if (rot.HasValue) rt.rotation = rot.Value;
            Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.m_name, (SceneData)null);
            g.m_active = src.m_active;
            g.layer = src.layer;
            if (src.m_transform is RectTransform) EnsureRect(g);
            map[src] = g;
            map[src.m_transform] = g.m_transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.m_transform, g.m_transform));
            for (int i = 1; i < src.m_components.Count; i++)
            {
                Component sc = src.m_components[i];
                if (sc.m_destroyed) continue;
                Component c = NewComponent(g, sc.GetType());
                if (sc is Behaviour) ((Behaviour)c).m_enabled = ((Behaviour)sc).m_enabled;
                map[sc] = c;
                pairs.Add(new KeyValuePair<Component, Component>(sc, c));
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                GameObject cg = CopyTree(child.m_go, map, pairs);
                cg.m_transform.m_parent = g.m_transform;
                g.m_transform.m_children.Add(cg.m_transform);
            }
            return g;
        }

        // ---------------------------------------------------------------- finding

        internal static List<Object> FindAll(Type type)
        {
            List<Object> l = new List<Object>();
            foreach (SceneData s in LoadedScenes())
                foreach (GameObject g in s.roots) FindIn(g, type, l);
            return l;
        }

        static void FindIn(GameObject go, Type type, List<Object> l)
        {
            if (!go.m_active || go.m_dying) return;
            if (type.IsInstanceOfType(go)) l.Add(go);
            foreach (Component c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
            foreach (Transform t in go.m_transform.m_children) FindIn(t.m_go, type, l);
        }

        internal static GameObject FindByName(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (SceneData s in LoadedScenes())
                    foreach (GameObject g in s.roots)
                    {
                        if (g.m_name != parts[0] || !g.m_active || g.m_dying) continue;
                        Transform t = g.m_transform.Find(parts[1]);
                        if (t != null && t.m_go.activeInHierarchy) return t.m_go;
                    }
                return null;
            }
            foreach (SceneData s in LoadedScenes())
                foreach (GameObject g in s.roots)
                {
                    GameObject f = FindNamed(g, name);
                    if (f != null) return f;
                }
            return null;
        }

        static GameObject FindNamed(GameObject go, string name)
        {
            if (!go.m_active || go.m_dying) return null;
            if (go.m_name == name) return go;
            foreach (Transform t in go.m_transform.m_children)
            {
                GameObject f = FindNamed(t.m_go, name);
                if (f != null) return f;
            }
            return null;
        }

        internal static void Collect<T>(GameObject go, bool includeInactive, List<T> l, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
                if (c is T && !c.m_destroyed)
                {
                    l.Add((T)(object)c);
                    if (firstOnly) return;
                }
            foreach (Transform t in go.m_transform.m_children)
            {
                Collect(t.m_go, includeInactive, l, firstOnly);
                if (firstOnly && l.Count > 0) return;
            }
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                List<MethodInfo> l = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) l.Add(m);
                byName[name] = found = l.ToArray();
            }
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            foreach (MethodInfo m in Methods(mb.GetType(), name))
                if (m.GetParameters().Length == 0) { Invoke(mb, m, null); return; }
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(mb, args);
                IEnumerator e = r as IEnumerator;
                if (e != null && !mb.m_destroyed && IsLive(mb.m_go)) StartRoutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            if (!go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                MethodInfo best = null;
                foreach (MethodInfo m in Methods(mb.GetType(), name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { best = m; break; }
                    if (ps.Length == 0 && best == null) best = m;
                }
                if (best == null) continue;
                received = true;
                Invoke(mb, best, best.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutine(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            for (int i = coroutines.Count - 1; i >= 0; i--)
                if (coroutines[i].owner == owner) { coroutines[i].done = true; coroutines.RemoveAt(i); }
        }

        static void ResumeAll(Coroutine.Wait kind)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.wait != kind) continue;
                if (kind == Coroutine.Wait.Frame)
                {
                    if (co.frame >= frame) continue;
                    if (co.op != null && !co.op.isDone) continue;
                    if (timeD < co.resumeAt - 1e-5) continue;
                }
                Step(co);
            }
        }

        static void Step(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            co.frame = frame;
            co.wait = Coroutine.Wait.Frame;
            co.resumeAt = 0;
            co.op = null;
            if (y is WaitForSeconds) co.resumeAt = timeD + ((WaitForSeconds)y).m_Seconds;
            else if (y is WaitForFixedUpdate) co.wait = Coroutine.Wait.FixedUpdate;
            else if (y is WaitForEndOfFrame) co.wait = Coroutine.Wait.EndOfFrame;
            else if (y is AsyncOperation) co.op = (AsyncOperation)y;
            else if (y is Coroutine)
            {
                Coroutine target = (Coroutine)y;
                if (!target.done) { co.wait = Coroutine.Wait.Child; target.waiters.Add(co); }
            }
            else if (y is IEnumerator)
            {
                co.wait = Coroutine.Wait.Child;
                Coroutine child = new Coroutine(co.owner, (IEnumerator)y);
                child.waiters.Add(co);
                coroutines.Add(child);
                Step(child);
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine w in co.waiters.ToArray()) if (!w.done && w.wait == Coroutine.Wait.Child) Step(w);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Only named by UniRx; nothing is downloaded.</summary>
    public sealed class WWW : YieldInstruction { WWW() { } }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, FixedUpdate, EndOfFrame, Child }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal int frame;
        internal double resumeAt;
        internal AsyncOperation op;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float m_progress;
        internal int m_scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; private set; }
        public float progress { get { return m_progress; } }

        internal void Finish()
        {
            m_progress = 1f;
            isDone = true;
        }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.timeD; } }
        public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : Engine.FrameDelta(); } }
        public static float unscaledTime { get { return (float)Engine.unscaledD; } }
        /// <summary>
        /// Always the fixed 0.02 s frame; Unity measures the real time the frame took.
        /// </summary>
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float fixedTime { get { return (float)Math.Max(0, Engine.fixedD); } }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get { return Engine.frame; } }
        /// <summary>
        /// Write-only here; Unity's timeScale can also be read.
        /// </summary>
        public static float timeScale { set { Engine.timeScale = value; } }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists, and LoadSceneAsync ignores its mode; Unity also has Additive, which
    /// keeps the loaded scenes open.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data != null ? data.name : null; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool IsValid() { return data != null && !data.unloaded; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }
        public static void LoadScene(string sceneName) { int i = Engine.SceneIndex(sceneName); if (i >= 0) Engine.RequestLoad(i, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int i = Engine.SceneIndex(sceneName);
            if (i < 0) return null;
            AsyncOperation op = new AsyncOperation();
            Engine.RequestLoad(i, op);
            return op;
        }
    }
}
