// The engine host's part of the Unity stand-in (Unity itself is not rebuilt): it keeps the scene's
// objects, delivers the MonoBehaviour messages, steps frames (1/60 s each, scaled by Time.timeScale),
// resumes coroutines, destroys objects at the end of a frame, copies objects for Instantiate and gives
// the blank scene its placeholders. The Player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs
{
    public static class Engine
    {
        /// <summary>
        /// Every frame is this fixed length of game time, however long its work takes, whereas
        /// Unity measures the real time between frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> loaded = new List<Component>();
        static bool loading;
        static int suspended;
        static int fillDepth;
        static float fixedTime;

        /// <summary>Errors and exceptions logged since the last Reset, as the console shows them.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Lengths of serialized arrays in the blank scene, keyed "Type.field" (when not
        /// given: one blank entry in an array of objects, none in other arrays).</summary>
        public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>();

        /// <summary>Serialized references the scene leaves empty (None), keyed "Type.field".</summary>
        public static readonly HashSet<string> LeftEmpty = new HashSet<string>();

        /// <summary>Called on Reset, so the stand-ins' own statics start clean.</summary>
        public static event Action OnReset;

        /// <summary>Called once per fixed step, after FixedUpdate (the physics stand-in).</summary>
        internal static event Action FixedStep;

        /// <summary>Called at the end of each frame (input state moves on).</summary>
        internal static event Action EndOfFrame;

        /// <summary>Forgets the whole scene and the time, as a new start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            loaded.Clear();
            loading = false;
            fixedTime = 0f;
            Errors.Clear();
            ArraySizes.Clear();
            LeftEmpty.Clear();
            Time.Reset();
            OnReset?.Invoke();
        }

        /// <summary>Objects created from here on are part of a scene being loaded: they get Awake and
        /// OnEnable only at EndScene, after their serialized references are filled.</summary>
        public static void BeginScene() { loading = true; }

        public static void EndScene()
        {
            loading = false;
            List<Component> scene = new List<Component>(loaded);
            loaded.Clear();
            foreach (Component c in scene)
                FillSerializedFields(c, true);
            foreach (MonoBehaviour b in scene.OfType<MonoBehaviour>().OrderBy(Order))
                Activate(b.owner);
            foreach (GameObject go in objects.ToArray())
                Activate(go);
            UnityEngine.SceneManagement.SceneManager.Loaded();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Frame();
        }

        static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (MonoBehaviour b in Running())
                if (!b.started)
                {
                    b.started = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator routine)
                        b.StartCoroutine(routine);
                }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Send("FixedUpdate");
                FixedStep?.Invoke();
                Time.inFixedStep = false;
            }
            Send("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready())
                    Guard(c.Advance);
            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");
            foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
                if (d.Value <= Time.time)
                {
                    pendingDestroy.Remove(d);
                    DestroyNow(d.Key);
                }
            EndOfFrame?.Invoke();
        }

        /// <summary>A finger down or up at a screen point, seen by Input during the next frame.</summary>
        public static void Touch(bool down, float x, float y) { Input.Pointer(down, new Vector2(x, y)); }

        /// <summary>A key (the Android Back button is Escape) pressed for the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.Key(key); }

        /// <summary>Names a layer in the project's Tags and Layers settings.</summary>
        public static void DefineLayer(int layer, string name) { LayerMask.names[layer] = name; }

        /// <summary>The app is closed by the OS: pause and quit messages, then the scene goes.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Running())
                Call(b, "OnApplicationPause", true);
            foreach (MonoBehaviour b in Running())
                Call(b, "OnApplicationQuit");
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            PlayerPrefs.Save();
        }

        /// <summary>Sends the app to the background (true) or back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Running())
                Call(b, "OnApplicationPause", paused);
        }

        /// <summary>A per-frame message to every started script still enabled when its turn comes.</summary>
        static void Send(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (b.enableSent && b.started && !b.destroyed)
                    Call(b, message);
        }

        static List<MonoBehaviour> Running()
        {
            return behaviours.Where(b => b.enableSent && !b.destroyed).ToList();
        }

        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        static int Order(MonoBehaviour b)
        {
            int order;
            if (!orders.TryGetValue(b.GetType(), out order))
                orders[b.GetType()] = order = b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            return order;
        }

        /// <summary>Keeps the scripts in execution order, in creation order within one order.</summary>
        static void AddBehaviour(MonoBehaviour b)
        {
            int order = Order(b), i = behaviours.Count;
            while (i > 0 && Order(behaviours[i - 1]) > order)
                i--;
            behaviours.Insert(i, b);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => !go.asset && !go.destroyed).ToList();
        }

        /// <summary>Every component of the type in the scene, active or not, in creation order.</summary>
        public static List<Component> Components(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject go in SceneObjects())
                found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            return found;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>())
                if (go.GetComponent(r.m_Type0) == null)
                    AddComponent(go, r.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            if (c is MonoBehaviour b)
                AddBehaviour(b);
            if (loading)
                loaded.Add(c);
            else
                Activate(go);
            return c;
        }

        /// <summary>A component the missing art carried: added with its own references filled.</summary>
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            if (type == typeof(UnityEngine.UI.Graphic))
                type = typeof(UnityEngine.UI.Image);
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
                return null;
            bool wasLoading = loading;
            loading = true;
            Component c = AddComponent(go, type);
            loaded.Remove(c);
            loading = wasLoading;
            FillSerializedFields(c, true);
            if (loading)
                loaded.Add(c);
            else
                Activate(go);
            return c;
        }

        /// <summary>A blank placeholder object, as a scene whose art is missing has one.</summary>
        public static GameObject Blank(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.placeholder = true;
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A loaded prefab with no art: a blank object outside the scene.</summary>
        internal static GameObject BlankAsset(string name)
        {
            GameObject go = Blank(name);
            go.asset = true;
            return go;
        }

        /// <summary>Serialized references left empty get what a deserialized scene would hold: "" for
        /// strings, empty arrays and lists, new [Serializable] classes and, when placeholders is true,
        /// blank objects for engine and script references.</summary>
        internal static void FillSerializedFields(object target, bool placeholders)
        {
            // Nested blank filling stops after five levels (fillDepth 0 to 4 go on, 5 returns),
            // whereas Unity's serializer goes ten levels deep into [Serializable] classes before
            // it stops.
            if (fillDepth > 4 || target == null)
                return;
            fillDepth++;
            try
            {
                Transform parent = (target as Component)?.transform;
                for (Type t = target.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(target) != null
                            || LeftEmpty.Contains(t.Name + "." + f.Name))
                            continue;
                        object value = BlankValue(f.FieldType, t.Name + "." + f.Name, f.Name, parent, placeholders);
                        if (value != null)
                            f.SetValue(target, value);
                    }
            }
            finally
            {
                fillDepth--;
            }
        }

        static object BlankValue(Type type, string key, string name, Transform parent, bool placeholders)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                bool objects = typeof(Object).IsAssignableFrom(element);
                int size;
                if (!ArraySizes.TryGetValue(key, out size))
                    size = objects ? 1 : 0;
                Array array = Array.CreateInstance(element, !objects || placeholders ? size : 0);
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(BlankValue(element, key + "[]", name + i, parent, true), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (!placeholders)
                    return null;
                if (type == typeof(GameObject))
                    return Blank(name, parent);
                if (typeof(Component).IsAssignableFrom(type))
                    return Blank(name, parent).GetComponent(type);
                if (type.IsAbstract)
                    return null;
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = name;
                return blank;
            }
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object instance = Activator.CreateInstance(type);
                FillSerializedFields(instance, placeholders);
                return instance;
            }
            return null;
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to the object and its children as their active
        /// and enabled state now asks.</summary>
        internal static void Activate(GameObject go)
        {
            if (loading || suspended > 0 || go == null || go.asset)
                return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed)
                    continue;
                bool active = go.activeInHierarchy;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                    active = go.activeInHierarchy;
                }
                if (active && b.enabledValue && !b.enableSent)
                {
                    b.enableSent = true;
                    Call(b, "OnEnable");
                }
                else if ((!active || !b.enabledValue) && b.enableSent)
                {
                    b.enableSent = false;
                    Call(b, "OnDisable");
                }
                if (!go.activeInHierarchy)
                    StopCoroutines(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        static MethodInfo Message(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (messageCache.TryGetValue(key, out m))
                return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            messageCache[key] = m;
            return m;
        }

        /// <summary>Calls a message if the script has it; an exception is logged, as the engine does.</summary>
        internal static object Call(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null)
                return null;
            object result = null;
            Guard(() => result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return result;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                Call(b, name, value);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Guard(c.Advance);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && c.routine == routine)
                    c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner)
                    c.done = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null)
                pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                go.activeSelfValue = false;
                Activate(go);
                foreach (Component c in go.components.ToArray())
                    DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            MonoBehaviour b = obj as MonoBehaviour;
            if (b != null)
            {
                if (b.enableSent)
                {
                    b.enableSent = false;
                    Call(b, "OnDisable");
                }
                StopCoroutines(b);
                if (b.awoken)
                    Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            (obj as Component)?.owner?.components.Remove((Component)obj);
            obj.destroyed = true;
        }

        /// <summary>Instantiate: a copy of the object and its children, references inside the copied
        /// hierarchy pointing at the copies, as the engine does.</summary>
        internal static Object Clone(Object original, Transform parent, bool deferActivation = false, bool worldPositionStays = false)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            suspended++;
            GameObject root;
            try
            {
                root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (Object copy in map.Values.ToArray())
                    if (copy is Component)
                        Remap(copy, map);
                if (parent != null)
                    root.transform.SetParent(parent, worldPositionStays);
            }
            finally
            {
                suspended--;
            }
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>())
                AddBehaviour(b);
            if (!deferActivation)
                Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.placeholder = source.placeholder;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                    copy.Attach(cc);
                CopyFields(c, cc, c.GetType());
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                Transform t = childCopy.transform;
                Vector3 p = t.localPosition; Quaternion r = t.localRotation; Vector3 s = t.localScale;
                t.SetParent(copy.transform, false);
                t.localPosition = p; t.localRotation = r; t.localScale = s;
            }
            return copy;
        }

        static readonly HashSet<string> engineState = new HashSet<string> { "owner", "destroyed", "id", "awoken", "started", "enableSent", "parentTransform", "children" };

        static void CopyFields(object from, object to, Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineState.Contains(f.Name) || f.IsInitOnly && !engineType)
                        continue;
                    // The copy is shallow: arrays, lists and [Serializable] class instances in
                    // serialized fields are shared by reference between original and copy, whereas
                    // Unity's Instantiate gives the copy its own deserialized instances of them.
                    if (engineType || f.IsPublic && (f.Attributes & FieldAttributes.NotSerialized) == 0 || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, f.GetValue(from));
                }
            }
        }

        static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineState.Contains(f.Name) || f.IsInitOnly)
                        continue;
                    object value = f.GetValue(target);
                    Object o = value as Object;
                    // Only a field holding an Object, or an array of Objects, is pointed at the
                    // copies; a List of Objects, or an Object inside a nested [Serializable]
                    // class, keeps referring to the original hierarchy, whereas Unity's
                    // Instantiate remaps those as well.
                    if (!ReferenceEquals(o, null) && map.ContainsKey(o))
                        f.SetValue(target, map[o]);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.ContainsKey(e))
                                copy.SetValue(map[e], i);
                        f.SetValue(target, copy);
                    }
                }
        }
    }
}
