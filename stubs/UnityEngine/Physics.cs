// Stand-in for Unity's physics types (Rigidbody, Collider, BoxCollider, HingeJoint, FixedJoint,
// Collision, ContactPoint, ForceMode): plain, holding what they are given. Nothing is simulated and
// no collisions are detected: the host or a test builds a Collision and delivers it, as the engine
// would. Forces only change the body's velocities. Written from the game's calls.

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float maxAngularVelocity { get; set; } = 7f;
        /// <summary>Held only: bodies do not settle by themselves here (see IsSleeping).</summary>
        public float sleepThreshold { get; set; } = 0.005f;

        /// <summary>The change of velocity a force gives in this mode (Force and Acceleration act for one fixed step).</summary>
        Vector3 Change(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return Vector3.zero;
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { angularVelocity += Change(new Vector3(x, y, z), mode); }

        /// <summary>Pushes the body away from the explosion, weaker with distance; nothing beyond the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(away.normalized * (explosionForce * falloff), mode);
        }

        /// <summary>Stops the body; a body at rest counts as sleeping.</summary>
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public bool IsSleeping() { return velocity == Vector3.zero && angularVelocity == Vector3.zero; }
    }

    /// <summary>As in Unity, a collider can be made with `new` (the game does so for placeholders) and has `enabled` without being a Behaviour.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>A field, so that the scene can set it.</summary>
        public bool isTrigger;
    }

    public class BoxCollider : Collider { }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 connectedAnchor { get; set; }
    }

    public class HingeJoint : Joint { }

    public class FixedJoint : Joint { }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Collider thisCollider)
        {
            this.point = point;
            this.thisCollider = thisCollider;
        }

        public Vector3 point { get; }
        /// <summary>The receiver's own collider that was touched.</summary>
        public Collider thisCollider { get; }
    }

    /// <summary>What OnCollisionEnter receives. The host or a test builds it: the other object's collider and the contact points.</summary>
    public class Collision
    {
        public Collision(Collider collider, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts ?? new ContactPoint[0];
        }

        /// <summary>The other object's collider.</summary>
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
    }
}
