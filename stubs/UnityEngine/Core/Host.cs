// Stand-in for the engine's player loop: the host (the example or a test) drives frames; this runs the
// scripts' messages, coroutines, deferred destroys and scene loads in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Routines = new List<Coroutine>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly List<Action> PendingLoads = new List<Action>();
        private static readonly List<(int order, Action action)> Pre = new List<(int, Action)>(), Post = new List<(int, Action)>();
        private static readonly List<Action> Resets = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static int _suspended;

        /// <summary>Exceptions thrown by the scripts' messages; logged like the engine does, kept for the host.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool InFrame { get; private set; }

        public static void PreUpdate(int order, Action action) => Add(Pre, order, action);
        public static void PostUpdate(int order, Action action) => Add(Post, order, action);
        public static void OnReset(Action action) => Resets.Add(action);

        private static void Add(List<(int order, Action action)> list, int order, Action action)
        {
            list.Add((order, action));
            list.Sort((a, b) => a.order.CompareTo(b.order));
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f) => Frames(Mathf.CeilToInt(seconds / deltaTime - 1e-4f), deltaTime);

        public static void Frame(float deltaTime = 1f / 60f)
        {
            InFrame = true;
            try
            {
                Input.BeginFrame();
                Time.Advance(deltaTime);
                foreach (var hook in Pre.ToList()) Guard(hook.action);
                foreach (Component c in Live().ToList())
                {
                    if (c is MonoBehaviour b && !b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
                // FixedUpdate runs exactly once per frame here, with fixedDeltaTime equal to the
                // frame's scaled delta, whereas the engine runs it zero or more times per frame at
                // a fixed step.
                Call("FixedUpdate");
                Call("Update");
                foreach (var hook in Post.ToList()) Guard(hook.action);
                Resume(false);
                Call("LateUpdate");
                Resume(true);
            }
            finally
            {
                InFrame = false;
            }
            foreach (Object o in PendingDestroy.ToList()) DestroyNow(o);
            PendingDestroy.Clear();
            while (PendingLoads.Count > 0)
            {
                Action load = PendingLoads[0];
                PendingLoads.RemoveAt(0);
                load();
            }
        }

        /// <summary>Tears everything down for the next test: objects, scenes, routines, time, input and the hooks' state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            Objects.Clear();
            Routines.Clear();
            PendingDestroy.Clear();
            PendingLoads.Clear();
            Exceptions.Clear();
            SceneManager.Clear();
            Time.Reset();
            Input.Reset();
            foreach (Action reset in Resets) reset();
        }

        public static GameObject NewAsset(string name)
        {
            var go = new GameObject(name);
            go.sceneRef = null;
            return go;
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        private static void Call(string message)
        {
            foreach (Component c in Live().ToList())
            {
                if (c is MonoBehaviour b && b.started && b.isActiveAndEnabled && !b.destroyed) Send(b, message);
            }
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Messages[(type, message)] = method;
            }
            return method;
        }

        /// <summary>Calls the message on the object if its script defines it (as the engine sends its messages).</summary>
        public static void Send(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        // Objects and their life cycle.

        internal static Scene? SceneForNewObject => SceneManager.SceneForNewObject;

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static IEnumerable<GameObject> LiveObjects() => Objects.Where(g => !g.destroyed && g.sceneRef != null && g.sceneRef.Value.isLoaded).ToList();

        private static IEnumerable<Component> Live() => Objects.Where(IsLive).SelectMany(g => g.components).OrderBy(Order).ToList();

        private static readonly Dictionary<Type, int> Orders = new Dictionary<Type, int>();

        private static int Order(Component c)
        {
            Type type = c.GetType();
            // The order comes only from the DefaultExecutionOrder attribute; the engine also
            // applies the project's script execution order settings.
            if (!Orders.TryGetValue(type, out int order)) Orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        private static bool IsLive(GameObject go) => !go.destroyed && go.sceneRef != null && go.sceneRef.Value.isLoaded
            && !go.sceneRef.Value.building && _suspended == 0 && go.activeInHierarchy;

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject)) return LiveObjects().Where(g => g.activeInHierarchy).Cast<Object>();
            return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>();
        }

        /// <summary>
        /// The engine's serializer leaves no serialized field empty: strings become "", arrays and lists
        /// empty, and serializable classes (UnityEvent among them) a new instance.
        /// </summary>
        internal static object FillSerialized(object target, int depth = 0)
        {
            // Nesting deeper than seven levels is left as found here; the engine's serializer
            // stops at a depth of ten.
            if (depth > 7) return target;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Host).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    Type type = f.FieldType;
                    object value = f.GetValue(target);
                    if (type == typeof(string)) value = value ?? "";
                    else if (type.IsArray && type.GetArrayRank() == 1) value = value ?? Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = value ?? Activator.CreateInstance(type);
                    else if (type.IsSerializable && !type.IsPrimitive && !type.IsEnum && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
                        && !type.IsAbstract && !type.IsGenericTypeDefinition && type.Namespace?.StartsWith("System") != true)
                    {
                        if (value == null && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null) continue;
                        value = FillSerialized(value ?? Activator.CreateInstance(type), depth + 1);
                    }
                    else continue;
                    f.SetValue(target, value);
                }
            }
            return target;
        }

        internal static void Added(Component c)
        {
            FillSerialized(c);
            if (IsLive(c.gameObject)) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.destroyed || !IsLive(c.gameObject)) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.live && !c.destroyed && IsLive(c.gameObject) && (!(c is Behaviour b) || b.enabled))
            {
                c.live = true;
                Send(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (!c.live) return;
            c.live = false;
            Send(c, "OnDisable");
        }

        private static IEnumerable<Component> Subtree(GameObject go)
        {
            var list = new List<Component>();
            void Walk(Transform t)
            {
                list.AddRange(t.gameObject.components);
                foreach (Transform child in t.children.ToList()) Walk(child);
            }
            Walk(go.transform);
            return list;
        }

        internal static void ActivationChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before == after) return;
            foreach (Component c in Subtree(go))
            {
                if (after) Wake(c);
                else
                {
                    Sleep(c);
                    if (c is MonoBehaviour b) StopCoroutines(b);
                }
            }
        }

        internal static void Reparented(GameObject go, bool before)
        {
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                foreach (Component c in Subtree(go)) c.gameObject.sceneRef = parent.gameObject.sceneRef;
            }
            ActivationChanged(go, before);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!IsLive(b.gameObject)) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        /// <summary>Wakes the objects of a scene once it is built, lower DefaultExecutionOrder first.</summary>
        internal static void WakeScene(Scene scene)
        {
            var components = Objects.Where(g => g.sceneRef == scene).SelectMany(g => g.components).OrderBy(Order).ToList();
            foreach (Component c in components) Wake(c);
        }

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null)) return;
            // Outside a frame the object goes at once, as with the engine's DestroyImmediate.
            // Inside a frame it stays until after LateUpdate and the end-of-frame coroutines,
            // which still see it, whereas the engine always delays destruction but finishes it
            // before rendering.
            if (InFrame) PendingDestroy.Add(obj);
            else DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform passed in destroys its whole GameObject here; the engine refuses to
            // destroy a Transform component and logs an error instead.
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.Detach(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            Sleep(c);
            if (c is MonoBehaviour b) StopCoroutines(b);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        // Instantiate: clones the hierarchy and its components; references inside it point at the clones.

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is Component comp)
            {
                var copy = (GameObject)Clone(comp.gameObject, parent, position, rotation);
                int index = comp.gameObject.components.IndexOf(comp);
                return copy.components[index];
            }
            if (!(original is GameObject source))
            {
                // Objects other than GameObjects and components are copied with every field except
                // NonSerialized ones, private unmarked and readonly fields included, whereas the
                // engine's Instantiate carries over only serialized fields.
                Object so = (Object)CopyObject(original, new Dictionary<object, object>(), true);
                so.name = original.name + "(Clone)";
                return so;
            }
            _suspended++;
            var map = new Dictionary<object, object>();
            GameObject root;
            try
            {
                root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map, from.GetType().Assembly == typeof(Host).Assembly);
                    if (pair.Key is Transform ft)
                    {
                        var tt = (Transform)pair.Value;
                        tt.localPosition = ft.localPosition;
                        tt.localRotation = ft.localRotation;
                        tt.localScale = ft.localScale;
                        if (ft.GetType() != typeof(Transform)) CopyFields(ft, tt, map, true);
                    }
                }
                root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally
            {
                _suspended--;
            }
            if (IsLive(root))
            {
                foreach (Component c in Subtree(root)) Wake(c);
            }
            return root;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (source.transform.GetType() != typeof(Transform)) go.AddComponent(source.transform.GetType());
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            if (!source.activeSelf) go.SetActive(false);
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, bool engineType)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform)) break;
                bool all = engineType || t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !all || f.IsNotSerialized) continue;
                    if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        private static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object || value is string || value is Delegate || value.GetType().IsValueType || value is Type) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            if (value.GetType().IsSerializable) return CopyObject(value, map, false);
            return value;
        }

        private static object CopyObject(object value, Dictionary<object, object> map, bool engineType)
        {
            Type type = value.GetType();
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            // Mapping each source instance to one copy means two fields that shared a plain
            // serializable object share its copy too; without SerializeReference, the engine's
            // serializer gives each field its own copy.
            map[value] = copy;
            CopyFields(value, copy, map, engineType);
            return copy;
        }

        // Coroutines.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy && !owner.gameObject.isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            Routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in Routines.Where(c => c.Owner == owner).ToList())
            {
                co.Done = true;
                Routines.Remove(co);
            }
        }

        private static void Step(Coroutine co)
        {
            try
            {
                while (co.Stack.Count > 0 && !co.Done)
                {
                    IEnumerator top = co.Stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.Stack.Pop();
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested)
                    {
                        co.Stack.Push(nested);
                        continue;
                    }
                    co.Wait = current;
                    co.ReadyFrame = Time.frameCount + 1;
                    if (current is WaitForSeconds w) co.Due = Time.time + w.seconds;
                    if (current is WaitForEndOfFrame) co.ReadyFrame = InFrame ? Time.frameCount : Time.frameCount + 1;
                    return;
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
            co.Done = true;
            Routines.Remove(co);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.Done || co.Owner.destroyed || !co.Owner.gameObject.activeInHierarchy) return false;
            if ((co.Wait is WaitForEndOfFrame) != endOfFrame || Time.frameCount < co.ReadyFrame) return false;
            switch (co.Wait)
            {
                case WaitForSeconds _: return Time.time >= co.Due - 1e-4f;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in Routines.ToList())
            {
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void Defer(Action load)
        {
            // Scene loads deferred here run at once outside a frame, and at the end of the current
            // frame inside one, whereas the engine's SceneManager.LoadScene does not load before
            // the next frame.
            if (InFrame) PendingLoads.Add(load);
            else load();
        }
    }
}
