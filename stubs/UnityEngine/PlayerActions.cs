// Stand-in for what the engine does for a player: a UI button calling its handler by name (as a
// persistent listener does), pointer down/drag/up reaching an object's handlers, a collision between two
// objects, the app losing or regaining focus, and reading a value. Not a Unity type: the host's commands
// and the tests use it.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class PlayerActions
    {
        /// <summary>The scene's component of this type (by class name), on an active object or not.</summary>
        public static Component Find(string typeName)
        {
            return Engine.Live.SelectMany(g => g.components).FirstOrDefault(c => !c.destroyed && c.GetType().Name == typeName);
        }

        /// <summary>The scene's object with this name or path, active or not.</summary>
        public static GameObject FindObject(string path)
        {
            string[] parts = path.Split('/');
            return Engine.Live.FirstOrDefault(g =>
            {
                Transform t = g.transform;
                for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                    if (t == null || t.name != parts[i]) return false;
                return true;
            });
        }

        /// <summary>Calls a component's handler by name with the given arguments, as a button's listener does.</summary>
        public static object Press(string typeName, string method, params string[] args)
        {
            Component target = Find(typeName);
            if (target == null) throw new ArgumentException("no " + typeName + " in the scene");
            MethodInfo[] found = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == method && x.GetParameters().Length == args.Length).ToArray();
            // A button's listener names one overload: the first whose parameters the arguments read as.
            MethodInfo m = found.FirstOrDefault(x => x.GetParameters().Select((p, i) => Parses(args[i], p.ParameterType)).All(ok => ok)) ?? found.FirstOrDefault();
            if (m == null) throw new ArgumentException(typeName + " has no " + method + " taking " + args.Length + " arguments");
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(target.gameObject);
            object[] values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
            try { return m.Invoke(target, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static bool Parses(string text, Type type)
        {
            try { Parse(text, type); return true; }
            catch (Exception) { return false; }
        }

        static object Parse(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static Vector2 lastPointer;

        /// <summary>A pointer phase ("down", "drag", "up") at a screen position, sent to the object's handlers; its delta is the
        /// move since the pointer's last event.</summary>
        public static void Pointer(string objectPath, string phase, Vector2 position)
        {
            GameObject go = FindObject(objectPath);
            if (go == null) throw new ArgumentException("no object " + objectPath);
            if (phase == "down") lastPointer = position;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = position, delta = position - lastPointer, pressPosition = position, dragging = phase == "drag" };
            lastPointer = position;
            string[] handlers = phase == "down" ? new[] { "OnPointerDown" }
                : phase == "drag" ? new[] { "OnBeginDrag", "OnDrag" }
                : new[] { "OnPointerUp", "OnEndDrag", "OnPointerClick" };
            // The finger is a touch at that position while the handlers run; after "up" it is lifted.
            Input.SetTouches(new Touch(position));
            foreach (string handler in handlers) Engine.Deliver(go, handler, data);
            if (phase == "up") Input.SetTouches();
        }

        /// <summary>Delivers a collision between two objects to both, as the physics engine would (a trigger is passed
        /// through: OnTriggerEnter, then OnTriggerExit). A collider's messages also reach the Rigidbody it belongs to on a parent.</summary>
        public static void Collide(string first, string second)
        {
            GameObject a = FindObject(first), b = FindObject(second);
            if (a == null || b == null) throw new ArgumentException("no object " + (a == null ? first : second));
            Touch(a, b);
            Touch(b, a);
        }

        static void Touch(GameObject self, GameObject other)
        {
            Collider mine = self.GetComponent<Collider>(), theirs = other.GetComponent<Collider>() ?? other.AddComponent<Collider>();
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            GameObject[] receivers = body == null || body.gameObject == self ? new[] { self } : new[] { self, body.gameObject };
            if ((mine != null && mine.isTrigger) || theirs.isTrigger)
            {
                foreach (GameObject receiver in receivers) Engine.Deliver(receiver, "OnTriggerEnter", theirs);
                foreach (GameObject receiver in receivers) Engine.Deliver(receiver, "OnTriggerExit", theirs);
            }
            else foreach (GameObject receiver in receivers) Engine.Deliver(receiver, "OnCollisionEnter", new Collision(theirs, new ContactPoint(other.transform.position, mine)));
        }

        /// <summary>The app loses or regains focus: OnApplicationFocus reaches every active object's scripts.</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (GameObject go in Engine.Live.Where(g => g.activeInHierarchy).ToArray()) Engine.Deliver(go, "OnApplicationFocus", hasFocus);
        }

        /// <summary>A value by path: Type.member.member…</summary>
        public static object Show(string path)
        {
            string[] parts = path.Split('.');
            object value = Find(parts[0]);
            if (value == null) throw new ArgumentException("no " + parts[0] + " in the scene");
            foreach (string member in parts.Skip(1))
            {
                Type type = value.GetType();
                FieldInfo f = null;
                PropertyInfo p = null;
                for (Type t = type; t != null && f == null && p == null; t = t.BaseType)
                {
                    f = t.GetField(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (f == null) p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                }
                if (f == null && p == null) throw new ArgumentException(type.Name + " has no " + member);
                value = f != null ? f.GetValue(value) : p.GetValue(value);
                if (value == null) return null;
            }
            return value;
        }
    }
}
