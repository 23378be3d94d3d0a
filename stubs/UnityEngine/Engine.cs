// Stand-in for the Unity player loop: the scene's objects, the Awake/OnEnable/Start/Update/LateUpdate/
// FixedUpdate calls (by reflection, private methods too), coroutines, Invoke, Time, Instantiate and
// Destroy. `Engine` itself is not a Unity type: the host and the tests drive frames through it.
// Not Unity's code: written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int wakeSuspended;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
            public object[] args;
        }

        /// <summary>While a scene is being built, scripts are not woken as they are added; EndLoad wakes them.</summary>
        public static bool Loading { get; private set; }

        public static void BeginLoad() { Loading = true; }

        public static void EndLoad()
        {
            Loading = false;
            foreach (GameObject go in Live)
                if (go.activeInHierarchy) WakeObject(go);
        }

        /// <summary>Destroys every object and clears coroutines, invokes, the clock, loaded assets and input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in all.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            all.Clear();
            coroutines.Clear();
            invocations.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            Loading = false;
            Time.Reset();
            Resources.Reset();
            Input.Reset();
            Purchasing.StandInStore.Reset();
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame(float deltaTime = FrameTime)
        {
            Time.Advance(deltaTime);
            Behaviour[] behaviours = Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
            foreach (Behaviour b in behaviours)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame, before Update, whatever the frame's length,
            // whereas Unity runs it zero or more times per frame, once for each
            // Time.fixedDeltaTime step of elapsed game time.
            Run(behaviours, "FixedUpdate");
            Run(behaviours, "Update");
            Action[] due = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action action in due)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            RunInvokes();
            RunCoroutines(false);
            Run(behaviours, "LateUpdate");
            RunCoroutines(true);
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
                if (entry.Value <= Time.time) { destroyQueue.Remove(entry); DestroyNow(entry.Key); }
            Time.EndFrame();
        }

        public static void Frames(int count, float deltaTime = FrameTime)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        static void Run(Behaviour[] behaviours, string method)
        {
            foreach (Behaviour b in behaviours)
                if (b.started && b.isActiveAndEnabled) Call(b, method);
        }

        /// <summary>For the stand-ins (network, store): runs an action in the next frame, after Update; its exception is logged.</summary>
        internal static void NextFrame(Action action) { nextFrame.Add(action); }

        internal static IEnumerable<GameObject> Live { get { return all.Where(g => !g.destroyed).ToArray(); } }

        internal static void Register(GameObject go) { all.Add(go); }

        // ---- lifecycle

        static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; if (c is MonoBehaviour) Call(c, "Awake"); }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnabled = true;
                if (b is MonoBehaviour || b is Animator) Call(b, "OnEnable");
            }
        }

        static void WakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
        }

        static void Disable(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            if (b is MonoBehaviour) Call(b, "OnDisable");
        }

        internal static void ComponentAdded(Component component)
        {
            if (Loading || wakeSuspended > 0 || !component.gameObject.activeInHierarchy) return;
            Wake(component);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (Loading || wakeSuspended > 0 || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else Disable(b);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (Loading || wakeSuspended > 0 || isActive == wasActive) return;
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
            {
                if (isActive)
                {
                    if (t.gameObject.activeInHierarchy) WakeObject(t.gameObject);
                }
                else
                {
                    foreach (Behaviour b in t.gameObject.components.OfType<Behaviour>().ToArray())
                    {
                        Disable(b);
                        if (b is MonoBehaviour) StopAllCoroutines((MonoBehaviour)b);
                    }
                }
            }
        }

        // ---- reflection calls

        internal static MethodInfo FindMethod(Type type, string name, int argumentCount = -1)
        {
            string key = type.FullName + ":" + name + ":" + argumentCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (argumentCount < 0 || m.GetParameters().Length == argumentCount || (argumentCount == 1 && m.GetParameters().Length == 0)));
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a script method by name as the engine does: a thrown exception is logged, and an IEnumerator result runs as a coroutine.</summary>
        public static bool Call(object target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args.Length);
            if (method == null) return false;
            Call(target, method, args);
            return true;
        }

        static void Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>A persistent call's fixed argument: the overload of `name` whose one parameter reads the text is called with it.</summary>
        internal static void DeliverText(GameObject go, string name, string text)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = m.destroyed ? null : m.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1 && Read(text, x.GetParameters()[0].ParameterType) != null);
                if (method != null) Call(m, method, new[] { Read(text, method.GetParameters()[0].ParameterType) });
            }
        }

        static object Read(string text, Type type)
        {
            try { return type == typeof(string) ? text : type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture); }
            catch (Exception) { return null; }
        }

        internal static bool Deliver(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray())
                if (!m.destroyed) received |= value == null && FindMethod(m.GetType(), name, 0) != null ? Call(m, name) : Call(m, name, value);
            return received;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == owner && c == routine)
                    Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.owner == owner) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (!moved) { c.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction)) { c.stack.Push((IEnumerator)current); continue; }
                c.wait = current;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null) c.resumeAt = Time.time + seconds.seconds;
                return;
            }
            Finish(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object wait = c.wait;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            // A yielded WaitForFixedUpdate resumes in the ordinary pass after Update, just as a
            // yielded null does, whereas Unity resumes it after the next FixedUpdate.
            if (wait == null || wait is WaitForFixedUpdate) return true;
            if (wait is WaitForSeconds) return Time.time >= c.resumeAt;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is CustomYieldInstruction) return !((CustomYieldInstruction)wait).keepWaiting;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                try { ready = Ready(c, endOfFrame); }
                catch (Exception e) { Debug.LogException(e); Finish(c); continue; }
                if (ready) Step(c);
            }
        }

        // ---- Invoke

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat, params object[] args)
        {
            invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat, args = args });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invocations.OrderBy(i => i.due).ToArray())
            {
                if (!invocations.Contains(i) || i.due > Time.time) continue;
                if (i.owner.destroyed) { invocations.Remove(i); continue; }
                if (i.repeat > 0f) i.due += i.repeat;
                else invocations.Remove(i);
                if (!Call(i.owner, i.method, i.args)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
                {
                    foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                all.RemoveAll(g => g.destroyed);
            }
            else if (component is Transform)
            {
                DestroyNow(component.gameObject);
            }
            else if (component != null)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null) Disable(b);
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null)
            {
                if (c.awoken) Call(m, "OnDestroy");
                StopAllCoroutines(m);
                CancelInvoke(m, null);
            }
            c.destroyed = true;
        }

        // ---- Find

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return Live.Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
            return Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToArray();
        }

        /// <summary>GameObject.Find: an active object by name, or by a path of names ('/' first: from a root).</summary>
        internal static GameObject FindByPath(string path)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in Live)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < 0 && (!fromRoot || t.parent == null)) return go;
            }
            return null;
        }

        // ---- Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            wakeSuspended++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                clone.name = source.name + "(Clone)";
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
                clone.transform.localScale = source.transform.localScale;
                if (parent != null)
                {
                    if (!worldPositionStays)
                    {
                        clone.transform.SetParent(parent, false);
                        clone.transform.localPosition = source.transform.localPosition;
                        clone.transform.localRotation = source.transform.localRotation;
                    }
                    else clone.transform.SetParent(parent, true);
                }
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { wakeSuspended--; }
            if (!Loading && clone.activeInHierarchy)
                foreach (Transform t in clone.transform.SelfAndDescendants().ToArray())
                    if (t.gameObject.activeInHierarchy) WakeObject(t.gameObject);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.active = source.active;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component copy = c is Transform ? (c.GetType() == typeof(Transform) ? clone.transform : clone.AddComponent(c.GetType())) : clone.AddComponent(c.GetType());
                if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                map[c] = copy;
            }
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            if (depth > 10 || value is Delegate) return value;
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsValueType) return value;
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // An instance of a class type without [Serializable] is shared by reference between
            // the original and the clone, whereas Unity does not serialize such fields, so a Unity
            // clone keeps the value its own construction gave it.
            return value;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>An operation that finishes at once unless its owner (a scene load, a web request) holds it open.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool finished = true;
        public bool isDone { get { return finished; } protected internal set { finished = value; } }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This is fixed at 0.02 and read-only here, while Unity lets scripts set it, and nothing
        /// in this stub's frame loop reads it.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // deltaTime is the given step times timeScale with no upper bound, whereas Unity
            // clamps it to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void EndFrame() { frameCount++; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
