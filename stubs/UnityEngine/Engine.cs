// Stand-in for the Unity engine's player loop: the lifecycle of behaviours (Awake, OnEnable, Start,
// Update, OnDisable, OnDestroy, found by name as Unity finds them), coroutines, deferred destruction,
// Instantiate's cloning of serialized fields, scenes, trigger contacts and the object registry. The host
// (UnityHost.Host) drives it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, double at)> pendingDestroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<(AsyncOperation op, string load, LoadSceneMode mode, SceneData unload)> sceneOps =
            new List<(AsyncOperation, string, LoadSceneMode, SceneData)>();
        private static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneData activeScene;
        private static SceneData loadingScene;

        internal static double time;
        internal static long frame;
        internal static bool mousePressed;
        internal static bool mouseHeld;
        internal static bool quitRequested;
        internal static readonly List<string> logs = new List<string>();
        internal static string prefsPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        // ───────────── registry and lifecycle ─────────────

        internal static void Register(GameObject go)
        {
            go.sceneData = loadingScene ?? activeScene;
            objects.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour m) behaviours.Add(m);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform)) return go.MakeRect();
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in require.types)
                {
                    if (needed != null && !needed.IsAbstract && go.GetComponent(needed) == null) AddComponent(go, needed);
                }
            }
            var component = (Component)New(type);
            InitSerialized(component, 0);
            Attach(go, component);
            if (component is Behaviour b && go.activeCache) Wake(b);
            return component;
        }

        /// <summary>
        /// Awake once, then OnEnable, as Unity does for each script of an object that becomes active.
        /// </summary>
        private static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enableSent && !b.destroyed && b.go.activeCache)
            {
                b.enableSent = true;
                Call(b, "OnEnable");
            }
        }

        private static void Disable(Behaviour b)
        {
            if (!b.enableSent) return;
            b.enableSent = false;
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || !b.go.activeCache) return;
            if (b.enabled) Wake(b);
            else Disable(b);
        }

        /// <summary>
        /// Sends OnEnable/OnDisable (and a first Awake) to every object below go whose activeInHierarchy
        /// changed; deactivation stops the coroutines running on it.
        /// </summary>
        internal static void RefreshActivation(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now == go.activeCache) return;
            go.activeCache = now;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (now) Wake(b);
                else Disable(b);
            }
            if (!now) coroutines.RemoveAll(co => co.owner.go == go && Stop(co));
            foreach (Transform child in go.transform.children.ToArray()) RefreshActivation(child.go);
        }

        internal static object Call(Behaviour target, string method, params object[] args)
        {
            MethodInfo mi = FindMethod(target.GetType(), method);
            if (mi == null) return null;
            // An exception thrown by a message such as Awake, Start or Update is rethrown with its
            // own stack trace and leaves Step, so the rest of that frame does not run. Unity
            // instead logs the exception and goes on with the other scripts.
            try
            {
                return mi.Invoke(target, mi.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T asT) yield return asT;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T found && !c.destroyed) yield return found;
                }
            }
        }

        // ───────────── destruction ─────────────

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (target is null || target.destroyed) return;
            pendingDestroys.Add((target, time + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            // A Transform matches none of the branches below and is left as it is. Unity also
            // refuses to destroy a Transform, but it logs an error, and none is logged here.
            if (target is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Disable(b);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
                }
                go.transform.parentT?.children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    g.activeCache = false;
                    foreach (Component c in g.components) Forget(c);
                    objects.Remove(g);
                }
            }
            else if (target is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.go.components.Remove(c);
                Forget(c);
            }
            else if (!(target is Transform))
            {
                target.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.go, into);
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                behaviours.Remove(m);
                coroutines.RemoveAll(co => co.owner == m && Stop(co));
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parentT != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneData = dontDestroyScene;
        }

        // ───────────── coroutines ─────────────

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null && Stop(co)) coroutines.Remove(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(co => co.owner == owner && Stop(co));

        /// <summary>
        /// Marks a coroutine finished, so whatever waits on it goes on; true, for use in RemoveAll.
        /// </summary>
        private static bool Stop(Coroutine co)
        {
            co.done = true;
            return true;
        }

        private static void Advance(Coroutine co)
        {
            if (!co.routine.MoveNext())
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object yielded = co.routine.Current;
            co.wait = yielded;
            co.waitFrame = frame;
            if (yielded is WaitForSeconds w) co.waitUntil = time + w.seconds;
            else if (yielded is IEnumerator nested) co.wait = StartCoroutine(co.owner, nested);
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return frame > co.waitFrame && time >= co.waitUntil;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return frame > co.waitFrame;
            }
        }

        // ───────────── the frame ─────────────

        internal static void Step(float deltaTime)
        {
            frame++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            time += Time.deltaTime;

            RunSceneOps();
            RunTriggers();

            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started || b.destroyed || !b.enableSent) continue;
                    b.started = true;
                    started = true;
                    if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
                }
            }

            // Only Update is sent each frame. Unity's FixedUpdate and LateUpdate are never called
            // by this loop.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && b.enableSent && !b.destroyed) Call(b, "Update");
            }

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co)) Advance(co);
            }

            LeanTween.Update(Time.deltaTime);

            foreach (var pending in pendingDestroys.ToArray())
            {
                if (pending.at > time) continue;
                pendingDestroys.Remove(pending);
                DestroyNow(pending.target);
            }
            mousePressed = false;
        }

        internal static void Reset(string sceneName)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.transform.parentT != null) continue;
                try
                {
                    DestroyNow(go);
                }
                catch (Exception e)
                {
                    logs.Add("Exception: " + e.Message);
                }
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            contacts.Clear();
            sceneOps.Clear();
            sceneBuilders.Clear();
            loadedScenes.Clear();
            LeanTween.tweens.Clear();
            logs.Clear();
            activeScene = new SceneData { name = sceneName, loaded = true };
            loadedScenes.Add(activeScene);
            loadingScene = null;
            time = 0;
            frame = 0;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            mousePressed = false;
            mouseHeld = false;
            quitRequested = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            PlayerPrefs.Forget();
            Random.Reseed(0);
        }

        internal static void Log(string kind, object message)
        {
            logs.Add(kind + ": " + message);
        }

        // ───────────── scenes ─────────────

        /// <summary>
        /// A scene no builder holds is not in the build: an error is logged and nothing is loaded.
        /// </summary>
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            if (!sceneBuilders.ContainsKey(name))
            {
                Log("Error", "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                op.isDone = true;
                return op;
            }
            sceneOps.Add((op, name, mode, null));
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            var op = new AsyncOperation();
            sceneOps.Add((op, null, LoadSceneMode.Additive, scene));
            return op;
        }

        private static void DestroyScene(Func<SceneData, bool> which)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentT == null && which(go.sceneData)) DestroyNow(go);
            }
        }

        /// <summary>
        /// Loads and unloads finish at the start of the frame after they were asked for. A loaded
        /// scene's objects are made by the builder the host registered under its name.
        /// </summary>
        private static void RunSceneOps()
        {
            foreach (var op in sceneOps.ToArray())
            {
                sceneOps.Remove(op);
                if (op.load != null)
                {
                    if (op.mode == LoadSceneMode.Single)
                    {
                        DestroyScene(s => s != dontDestroyScene);
                        loadedScenes.Clear();
                    }
                    var scene = new SceneData { name = op.load, loaded = true };
                    loadedScenes.Add(scene);
                    if (op.mode == LoadSceneMode.Single) activeScene = scene;
                    loadingScene = scene;
                    try
                    {
                        if (sceneBuilders.TryGetValue(op.load, out Action build)) build();
                    }
                    finally
                    {
                        loadingScene = null;
                    }
                }
                else if (op.unload != null && op.unload.loaded)
                {
                    // Unity refuses to unload the last loaded scene. Here that scene is unloaded
                    // as well, and activeScene then becomes null because loadedScenes is empty.
                    DestroyScene(s => s == op.unload);
                    op.unload.loaded = false;
                    loadedScenes.Remove(op.unload);
                    if (activeScene == op.unload) activeScene = loadedScenes.FirstOrDefault();
                }
                op.op.isDone = true;
            }
        }

        // ───────────── physics contacts ─────────────

        /// <summary>
        /// OnTriggerEnter goes to both objects on the frame a collider starts to overlap a trigger.
        /// </summary>
        private static void RunTriggers()
        {
            Collider[] colliders = Find<Collider>(false).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any overlapping pair with at least one trigger counts, even if neither
                    // object has a Rigidbody, which Unity needs. When a pair stays in contact or
                    // parts, nothing is sent: there is no OnTriggerStay or OnTriggerExit.
                    if ((!a.isTrigger && !b.isTrigger) || a.go == b.go || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    SendTrigger(a, b);
                    SendTrigger(b, a);
                }
            }
            contacts = now;
        }

        private static void SendTrigger(Collider self, Collider other)
        {
            foreach (Component c in self.go.components.ToArray())
            {
                if (c is MonoBehaviour m && !m.destroyed) Call(m, "OnTriggerEnter", other);
            }
        }

        // ───────────── Instantiate ─────────────

        internal static object New(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) as Unity does: new objects and components
        /// with their constructors run, serialized fields copied, references into the copied hierarchy
        /// re-pointed at the copies, and the lifecycle started once the copy is placed.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            foreach (var pair in map)
            {
                if (pair.Key is GameObject g) ((GameObject)pair.Value).activeSelfFlag = g.activeSelfFlag;
            }
            copy.name = source.name + "(Clone)";
            // When a position is given, the parent is not applied and the position is set as
            // local. Unity's Instantiate with both a position and a parent parents the copy and
            // places it at that world position.
            if (position.HasValue)
            {
                copy.transform.localPosition = position.Value;
                copy.transform.localRotation = rotation;
            }
            else if (parent != null)
            {
                copy.transform.parentT = parent;
                parent.children.Add(copy.transform);
            }
            RefreshActivation(copy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            map[source] = copy;
            if (source.transform is RectTransform) copy.MakeRect();
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)New(c.GetType());
                Attach(copy, cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.go, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)) yield return f;
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType())) f.SetValue(target, CloneValue(f.GetValue(source), map));
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Events.UnityEventBase e:
                    return e.CloneFor(map);
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)New(value.GetType());
                    foreach (object item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType) return value;
            object copy = New(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>
        /// Gives unset serialized fields the values the serializer would: empty strings, lists, arrays,
        /// events and nested serializable objects.
        /// </summary>
        internal static void InitSerialized(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                if (f.FieldType == typeof(string)) f.SetValue(target, "");
                else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (depth < 7)
                {
                    // Nesting stops below seven levels, so deeper fields stay null. Unity's
                    // serializer goes down to ten levels.
                    object value = New(f.FieldType);
                    if (!(value is IList) && !(value is Events.UnityEventBase)) InitSerialized(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }
    }

    internal sealed class SceneData
    {
        public string name;
        public bool loaded;
    }
}
