// Stand-in for the Unity engine: the player loop. It keeps every live object, runs the lifecycle
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines, Invoke timers and deferred Destroy, loads registered scenes and clones objects for
// Instantiate. The start (or a test) drives it a frame at a time through StandIn.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_delayedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<SceneDef> s_scenes = new List<SceneDef>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static float s_time, s_deltaTime, s_fixedDeltaTime = 0.02f;
        internal static int s_frame;
        internal static bool s_inFixedUpdate;
        static float s_fixedAccum;
        static bool s_inEndOfFrame;
        static SceneDef s_activeScene;
        static SceneDef s_pendingScene;

        internal sealed class SceneDef
        {
            public string Name;
            public int Index;
            public Type[] Roots;
        }

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
            public int Frame;
            public bool Cancelled;
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static GameObject[] LiveObjects() { return s_objects.ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            InitSerializedFields(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && go.activeInHierarchy)
            {
                Awaken(b);
                if (b.enabled && go.activeInHierarchy) EnableCall(b);
            }
            return c;
        }

        static void Attach(GameObject go, Component c)
        {
            c.Attach(go);
            go.m_components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) s_behaviours.Add(b);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_methods.TryGetValue(type, out cache)) s_methods[type] = cache = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (cache.TryGetValue(name, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(InstanceMembers))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0) break;
                    }
                }
                if (found != null) break;
            }
            cache[name] = found;
            return found;
        }

        static object Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object CallMessage(object target, string name) { return Call(target, FindMethod(target.GetType(), name), null); }

        internal static object CallByName(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Trying to call method " + b.GetType().Name + "." + name + " which does not exist");
                return null;
            }
            return Call(b, m, arg);
        }

        /// <summary>Calls the named method, if it has one, on each script of the object, as SendMessage does.</summary>
        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) Call(c, FindMethod(c.GetType(), name), value);
        }

        // ---- lifecycle ----

        static void Awaken(MonoBehaviour b)
        {
            if (b.m_awoken) return;
            b.m_awoken = true;
            s_startQueue.Add(b);
            CallMessage(b, "Awake");
        }

        static void EnableCall(MonoBehaviour b)
        {
            if (b.m_enableCalled || b.m_destroyed) return;
            b.m_enableCalled = true;
            CallMessage(b, "OnEnable");
        }

        static void DisableCall(MonoBehaviour b)
        {
            if (!b.m_enableCalled) return;
            b.m_enableCalled = false;
            CallMessage(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActiveInHierarchy)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActiveInHierarchy) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void ParentChanged(GameObject go, bool wasActiveInHierarchy) { ActiveChanged(go, wasActiveInHierarchy); }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_destroyed) continue;
                if (!go.activeInHierarchy) return;
                Awaken(b);
                if (b.enabled && go.activeInHierarchy) EnableCall(b);
            }
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                DisableCall(b);
                StopCoroutines(b, x => true);
            }
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || !b.m_awoken || b.m_gameObject == null || !b.m_gameObject.activeInHierarchy) return;
            if (b.enabled) EnableCall(b); else DisableCall(b);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (t > 0) s_delayedDestroys.Add(new KeyValuePair<Object, float>(obj, s_time + t));
            else if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                Transform parent = go.transform.parent;
                DestroyTree(go);
                if ((object)parent != null) parent.Children.Remove(go.transform);
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (c != null)
            {
                DestroyComponent(c);
                c.m_gameObject.m_components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    CallMessage(obj, "OnDisable");
                    CallMessage(obj, "OnDestroy");
                }
                obj.m_destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.Children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
                DestroyComponent(c);
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                DisableCall(b);
                StopCoroutines(b, x => true);
                CancelInvoke(b, null);
                if (b.m_awoken) CallMessage(b, "OnDestroy");
                s_behaviours.Remove(b);
                s_startQueue.Remove(b);
            }
            c.m_destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            // Here any object is accepted, and the whole hierarchy above it is kept across loads.
            // Unity accepts only a root object or a component on one, and for a child it warns
            // without keeping anything.
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_coroutines)
                if (c.m_owner == owner && match(c)) c.m_done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_done)
            {
                if (c.m_stack.Count == 0) { c.m_done = true; return; }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_done = true; return; }
                if (c.m_done) return;
                if (!more) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
                c.m_wait = y;
                c.m_wakeFrame = y is WaitForEndOfFrame && !s_inEndOfFrame ? s_frame : s_frame + 1;
                WaitForSeconds ws = y as WaitForSeconds;
                c.m_wakeTime = ws != null ? s_time + ws.m_Seconds : 0f;
                return;
            }
        }

        enum Phase { Update, EndOfFrame }

        static bool Ready(Coroutine c, Phase phase)
        {
            object y = c.m_wait;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame && s_frame >= c.m_wakeFrame;
            if (phase != Phase.Update || s_frame < c.m_wakeFrame) return false;
            if (y is WaitForSeconds) return s_time >= c.m_wakeTime;
            if (y is Coroutine) return ((Coroutine)y).m_done;
            if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
            return true;
        }

        static void RunCoroutines(Phase phase)
        {
            s_inEndOfFrame = phase == Phase.EndOfFrame;
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed) { c.m_done = true; continue; }
                if (Ready(c, phase)) Advance(c);
            }
            s_coroutines.RemoveAll(c => c.m_done);
            s_inEndOfFrame = false;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            s_invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = s_time + delay, Rate = rate, Frame = s_frame });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_invokes)
                if (e.Owner == owner && (method == null || e.Method == method)) e.Cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (e.Cancelled || e.Owner.m_destroyed) { e.Cancelled = true; continue; }
                if (s_time < e.Time || s_frame <= e.Frame) continue;
                if (e.Rate < 0) e.Cancelled = true;
                else { e.Time += Math.Max(e.Rate, 0.0001f); e.Frame = s_frame; }
                CallByName(e.Owner, e.Method, null);
            }
            s_invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            s_frame++;
            s_deltaTime = dt;
            s_time += dt;
            Input.BeginFrame();

            foreach (MonoBehaviour b in s_startQueue.ToArray())
            {
                if (b.m_destroyed) { s_startQueue.Remove(b); continue; }
                if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
                s_startQueue.Remove(b);
                b.m_started = true;
                IEnumerator routine = CallMessage(b, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(b, routine, "Start");
            }

            s_fixedAccum += dt;
            for (int i = 0; s_fixedAccum >= s_fixedDeltaTime; i++)
            {
                s_fixedAccum -= s_fixedDeltaTime;
                // Catch-up is capped at five FixedUpdate calls per frame, and the leftover time is
                // dropped. Unity caps catch-up through Time.maximumDeltaTime instead, so it can
                // run more steps after a long frame. For example, with dt 0.2 and a step of 0.02,
                // ten steps are due, but only five run and the remaining 0.08 is zeroed.
                if (i >= 5) { s_fixedAccum = 0; break; }
                s_inFixedUpdate = true;
                CallAll("FixedUpdate");
                s_inFixedUpdate = false;
            }
            Physics.UpdateTriggers();

            CallAll("Update");
            RunInvokes();
            RunCoroutines(Phase.Update);
            foreach (KeyValuePair<Object, float> d in s_delayedDestroys.ToArray())
            {
                if (s_time < d.Value) continue;
                s_delayedDestroys.Remove(d);
                DestroyNow(d.Key);
            }
            CallAll("LateUpdate");
            RunCoroutines(Phase.EndOfFrame);

            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (s_pendingScene != null)
            {
                SceneDef scene = s_pendingScene;
                s_pendingScene = null;
                LoadSceneNow(scene);
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (b.m_destroyed || !b.m_started || !b.enabled || !b.m_gameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(b.GetType(), message);
                if (m != null) Call(b, m, null);
            }
        }

        // ---- scenes ----

        internal static void RegisterScene(string name, Type[] roots)
        {
            s_scenes.Add(new SceneDef { Name = name, Index = s_scenes.Count, Roots = roots });
        }

        internal static SceneDef ActiveScene { get { return s_activeScene; } }

        internal static SceneDef FindScene(string name, int index)
        {
            foreach (SceneDef s in s_scenes)
                if (name != null ? s.Name == name : s.Index == index) return s;
            Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        internal static void RequestLoad(SceneDef scene)
        {
            if (scene != null) s_pendingScene = scene;
        }

        internal static void LoadSceneNow(SceneDef scene)
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && (object)go.transform.parent == null && !go.m_dontDestroyOnLoad && !go.m_asset) DestroyNow(go);
            s_activeScene = scene;
            // Unity logs nothing when a scene loads; this message comes only from the stub.
            Debug.Log("Scene loaded: " + scene.Name);

            List<GameObject> roots = new List<GameObject>();
            foreach (Type t in scene.Roots)
            {
                GameObject go = new GameObject(t.Name, false);
                AddComponent(go, t);
                // A scene's camera is tagged as the camera of a new Unity scene is.
                if (t == typeof(Camera)) go.tag = "MainCamera";
                roots.Add(go);
            }
            foreach (GameObject go in roots)
                foreach (Component c in go.m_components.ToArray())
                    Wire(c, go.transform, new List<object> { c }, roots);
            foreach (GameObject go in roots)
                go.SetActive(true);
        }

        // ---- serialized fields: placeholders for a scene's references ----

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static IEnumerable<FieldInfo> FieldsOf(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceMembers))
                    yield return f;
        }

        static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            foreach (FieldInfo f in FieldsOf(type))
                if (f.DeclaringType.Assembly != EngineAssembly && IsSerialized(f)) yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !t.IsArray && !t.IsGenericType
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>As Unity's serializer does, a serialized array, list or [Serializable] class is never null.</summary>
        internal static void InitSerializedFields(object o) { InitSerializedFields(o, 0); }

        static void InitSerializedFields(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in ScriptFields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type ft = f.FieldType;
                if (ft.IsArray) { f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(o, Activator.CreateInstance(ft)); continue; }
                if (!IsSerializableClass(ft)) continue;
                object v = Activator.CreateInstance(f.FieldType);
                InitSerializedFields(v, depth + 1);
                f.SetValue(o, v);
            }
        }

        /// <summary>
        /// Wires each null reference field, as a scene file would: a script type the scene already
        /// holds gets that instance; any other component gets a blank placeholder object of its own
        /// under the owner (a script placeholder starts hidden, as a dialog does until shown, and is
        /// wired in turn); a ScriptableObject gets a shared instance, and art a blank asset.
        /// </summary>
        static void Wire(object owner, Transform holder, List<object> chain, List<GameObject> roots)
        {
            foreach (FieldInfo f in ScriptFields(owner.GetType()))
            {
                Type ft = f.FieldType;
                object cur = f.GetValue(owner);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if ((Object)cur != null) continue;
                    // Unity leaves an unassigned reference field null. Here such a field gets a
                    // placeholder instead, unless the type is abstract, an interface or has no
                    // parameterless constructor.
                    Object value = Placeholder(ft, f.Name, holder, chain, roots);
                    if ((object)value != null) f.SetValue(owner, value);
                }
                else if (cur != null && IsSerializableClass(ft) && !chain.Contains(cur))
                {
                    chain.Add(cur);
                    Wire(cur, holder, chain, roots);
                    chain.Remove(cur);
                }
            }
        }

        /// <summary>A placeholder made for another field of the same owner (under holder) is its own object.</summary>
        static Component FindInTree(GameObject go, Type type, Transform holder)
        {
            Component c = go.m_placeholder && go.transform.parent == holder ? null : go.GetComponent(type);
            foreach (Transform child in go.transform.Children)
                if (c == null) c = FindInTree(child.gameObject, type, holder);
            return c;
        }

        static readonly List<ScriptableObject> s_sharedAssets = new List<ScriptableObject>();

        static Object Placeholder(Type ft, string name, Transform holder, List<object> chain, List<GameObject> roots)
        {
            if (ft.IsAbstract || ft.IsInterface) return null;
            if (ft == typeof(GameObject) || ft == typeof(Transform) || ft == typeof(RectTransform))
            {
                GameObject g = new GameObject(name, true) { m_placeholder = true };
                g.transform.SetParent(holder, false);
                return ft == typeof(GameObject) ? (Object)g : g.transform;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                bool script = ft.Assembly != EngineAssembly;
                if (script)
                {
                    foreach (object o in chain)
                        if (ft.IsInstanceOfType(o)) return (Object)o;
                    foreach (GameObject r in roots)
                    {
                        Component found = FindInTree(r, ft, holder);
                        if (found != null) return found;
                    }
                    foreach (GameObject g0 in s_objects.ToArray())
                        if (g0.m_dontDestroyOnLoad && g0.GetComponent(ft) != null) return g0.GetComponent(ft);
                }
                GameObject g = new GameObject(name, !script) { m_placeholder = true };
                g.transform.SetParent(holder, false);
                Component c = AddComponent(g, ft);
                if (script)
                {
                    chain.Add(c);
                    Wire(c, g.transform, chain, roots);
                    chain.Remove(c);
                }
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft))
            {
                foreach (ScriptableObject so in s_sharedAssets)
                    if (ft.IsInstanceOfType(so) && so) return so;
                ScriptableObject asset = ScriptableObject.CreateInstance(ft);
                asset.name = name;
                s_sharedAssets.Add(asset);
                chain.Add(asset);
                Wire(asset, holder, chain, roots);
                chain.Remove(asset);
                return asset;
            }
            if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object art = (Object)Activator.CreateInstance(ft, true);
            art.name = name;
            return art;
        }

        // ---- assets: prefabs and ScriptableObjects that the start makes for a resource ----

        /// <summary>
        /// An inactive object that stands for a prefab: it stays across scene loads, its references
        /// are wired as a scene's are, and its clones come alive.
        /// </summary>
        internal static Component CreatePrefab(string name, Type type)
        {
            GameObject go = new GameObject(name, false) { m_placeholder = true, m_asset = true };
            Component c = AddComponent(go, type);
            Wire(c, go.transform, new List<object> { c }, new List<GameObject>());
            return c;
        }

        internal static ScriptableObject CreateAsset(Type type)
        {
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            GameObject holder = new GameObject(type.Name, false) { m_asset = true };
            Wire(so, holder.transform, new List<object> { so }, new List<GameObject>());
            return so;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, null, null); }

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).gameObject;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, map);
            root.name = src.name + "(Clone)";
            root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            // A placeholder (or a copy of one) may stand for a prefab: its clones come alive.
            root.SetActive(src.m_activeSelf || src.m_placeholder);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, m_placeholder = src.m_placeholder };
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in src.transform.Children)
            {
                GameObject cg = CloneTree(child.gameObject, map, pairs);
                cg.transform.SetParent(go.transform, false);
                cg.m_activeSelf = child.gameObject.m_activeSelf;
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                bool engine = f.DeclaringType.Assembly == EngineAssembly;
                if (!engine && !IsSerialized(f)) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), engine, map));
            }
        }

        /// <summary>Serialized data is copied deeply; references into the cloned tree point into the clone.</summary>
        static object CloneValue(object v, bool engine, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            Array a = v as Array;
            if (a != null)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), engine, map), i);
                return copy;
            }
            if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v) copy.Add(CloneValue(e, engine, map));
                return copy;
            }
            if (IsSerializableClass(v.GetType()))
            {
                object copy = Activator.CreateInstance(v.GetType());
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return engine ? v : null;
        }

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        // ---- host ----

        internal static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && (object)go.transform.parent == null) DestroyNow(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_startQueue.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_delayedDestroys.Clear();
            s_destroyQueue.Clear();
            s_scenes.Clear();
            s_sharedAssets.Clear();
            s_activeScene = null;
            s_pendingScene = null;
            s_time = s_deltaTime = s_fixedAccum = 0;
            s_frame = 0;
            Input.Reset();
            // Whoever still holds a resource sees it destroyed, and loads it again.
            foreach (Object asset in Resources.s_assets.Values) asset.m_destroyed = true;
            Resources.s_assets.Clear();
        }
    }
}
