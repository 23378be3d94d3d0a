// Stand-in for what the engine does for a player: a tap on a control of the scene raising its event (only
// while it is active and interactable), pointer down/drag/up reaching an active object's handlers, a collision
// between two active objects, the app going to the background and back, and reading a value (of a scene
// component or a static member). Not a Unity type: the host's commands and the tests use it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
            return Engine.Live.FirstOrDefault(g => Ends(g.transform, parts));
        }

        /// <summary>Whether the object's path ends with these names.</summary>
        static bool Ends(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        /// <summary>
        /// A tap on a control of the scene (a Button, Toggle or InputField, by its object's name or path; an InputField
        /// takes the typed text): the event system raises the control's event, then the object's EventTrigger click, only
        /// while the control is active in the hierarchy, enabled and interactable. Returns whether it was raised.
        /// </summary>
        public static bool Press(string control, string text = null)
        {
            string[] parts = control.Split('/');
            Selectable[] found = Engine.Live.Where(g => Ends(g.transform, parts)).Select(g => g.GetComponent<Selectable>()).Where(c => c != null).ToArray();
            if (found.Length == 0) throw new ArgumentException("no control " + control + " in the scene");
            Selectable target = found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found[0];
            if (!target.isActiveAndEnabled || !target.interactable) return false;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(target.gameObject);
            if (target is Button) ((Button)target).onClick.Invoke();
            else if (target is Toggle) ((Toggle)target).OnPointerClick(null);
            else if (target is InputField)
            {
                ((InputField)target).text = text ?? "";
                ((InputField)target).onEndEdit.Invoke(((InputField)target).text);
            }
            // The same tap reaches the object's other click handler, an EventTrigger, after the control's own.
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            if (trigger != null) trigger.Raise("OnPointerClick", new PointerEventData(EventSystem.current));
            return true;
        }

        static PointerEventData pointer;

        /// <summary>A pointer phase ("down", "drag", "up") at a screen position on an object. Each event goes to the nearest
        /// object, from this one up through its parents, that handles it (a script with the event's handler interface, or an
        /// EventTrigger entry for it); "up" raises the pointer up, the click (unless another object took the drag), then the end
        /// of a drag. The event data lasts from "down" to "up": pressPosition is the down's, delta the move since the pointer's
        /// last event, and dragging is true from the first drag through the click that ends it.</summary>
        public static void Pointer(string objectPath, string phase, Vector2 position)
        {
            GameObject go = FindObject(objectPath);
            if (go == null) throw new ArgumentException("no object " + objectPath);
            if (!go.activeInHierarchy) return;
            if (phase == "down" || pointer == null) pointer = new PointerEventData(EventSystem.current) { position = position, pressPosition = position };
            pointer.delta = position - pointer.position;
            pointer.position = position;
            // The finger is a touch at that position while the handlers run; after "up" it is lifted.
            Input.SetTouches(new Touch(position));
            if (phase == "down") Send(go, "OnPointerDown");
            else if (phase == "drag")
            {
                if (!pointer.dragging) Send(go, "OnBeginDrag");
                pointer.dragging = true;
                Send(go, "OnDrag");
            }
            else
            {
                Send(go, "OnPointerUp");
                // A drag that another object took cancels the click.
                if (!pointer.dragging || HandlerObject(go, "OnPointerClick") == HandlerObject(go, "OnDrag")) Send(go, "OnPointerClick");
                if (pointer.dragging) Send(go, "OnEndDrag");
                pointer = null;
                Input.SetTouches();
            }
        }

        /// <summary>The scripts of the nearest object, from this one up through its parents, that handle the event.</summary>
        static MonoBehaviour[] Handlers(GameObject go, string handler)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                MonoBehaviour[] scripts = t.gameObject.components.OfType<MonoBehaviour>().Where(m => !m.destroyed && m.isActiveAndEnabled
                    && (m is EventTrigger ? ((EventTrigger)m).Handles(handler) : m.GetType().GetInterface("I" + handler.Substring(2) + "Handler") != null)).ToArray();
                if (scripts.Length > 0) return scripts;
            }
            return new MonoBehaviour[0];
        }

        static GameObject HandlerObject(GameObject go, string handler)
        {
            return Handlers(go, handler).Select(m => m.gameObject).FirstOrDefault();
        }

        static void Send(GameObject go, string handler)
        {
            foreach (MonoBehaviour m in Handlers(go, handler))
                if (m is EventTrigger) ((EventTrigger)m).Raise(handler, pointer);
                else Engine.Call(m, handler, pointer);
        }

        /// <summary>Delivers a collision between two objects to both, at the first one's position, as the physics engine would
        /// (a trigger is passed through: OnTriggerEnter, then OnTriggerExit). A collider's messages also reach the Rigidbody it belongs to on a parent.</summary>
        public static void Collide(string first, string second)
        {
            GameObject a = FindObject(first), b = FindObject(second);
            if (a == null || b == null) throw new ArgumentException("no object " + (a == null ? first : second));
            if (!a.activeInHierarchy || !b.activeInHierarchy) return;
            // They touch where the object in flight, the first, is.
            DeliverCollision(a, b, a.transform.position);
            DeliverCollision(b, a, a.transform.position);
        }

        static void DeliverCollision(GameObject self, GameObject other, Vector3 contact)
        {
            Collider mine = self.GetComponent<Collider>(), theirs = other.GetComponent<Collider>() ?? other.AddComponent<Collider>();
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            GameObject[] receivers = body == null || body.gameObject == self ? new[] { self } : new[] { self, body.gameObject };
            if ((mine != null && mine.isTrigger) || theirs.isTrigger)
            {
                foreach (GameObject receiver in receivers) Engine.Deliver(receiver, "OnTriggerEnter", theirs);
                foreach (GameObject receiver in receivers) Engine.Deliver(receiver, "OnTriggerExit", theirs);
            }
            else foreach (GameObject receiver in receivers) Engine.Deliver(receiver, "OnCollisionEnter", new Collision(theirs, new ContactPoint(contact, mine)));
        }

        /// <summary>The app goes to the background (OnApplicationFocus(false), then OnApplicationPause(true)) or comes back
        /// (OnApplicationPause(false), then OnApplicationFocus(true)), as on Android; each reaches every active object's scripts.</summary>
        public static void Background(bool background)
        {
            foreach (string message in background ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" })
                foreach (GameObject go in Engine.Live.Where(g => g.activeInHierarchy).ToArray())
                    Engine.Deliver(go, message, message == "OnApplicationPause" ? background : !background);
        }

        /// <summary>A value by path: Type.member.member…, from the scene's component of that type, else from the type's static member.</summary>
        public static object Show(string path)
        {
            string[] parts = path.Split('.');
            object value = Find(parts[0]);
            Type type = value != null ? value.GetType() : StaticType(parts[0]);
            if (type == null) throw new ArgumentException("no " + parts[0] + " in the scene");
            foreach (string member in parts.Skip(1))
            {
                FieldInfo f = null;
                PropertyInfo p = null;
                for (Type t = type; t != null && f == null && p == null; t = t.BaseType)
                {
                    f = t.GetField(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (f == null) p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                }
                if (f == null && p == null) throw new ArgumentException(type.Name + " has no " + member);
                if (value == null && !(f != null ? f.IsStatic : p.GetGetMethod(true).IsStatic)) throw new ArgumentException("no " + parts[0] + " in the scene");
                value = f != null ? f.GetValue(value) : p.GetValue(value);
                if (value == null) return null;
                type = value.GetType();
            }
            return value;
        }

        /// <summary>A type of the stand-ins or of an assembly built on them (the game), by class name.</summary>
        static Type StaticType(string name)
        {
            Assembly stubs = typeof(Object).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name);
        }
    }
}
