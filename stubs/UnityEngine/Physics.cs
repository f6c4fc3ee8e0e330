// A stand-in for the Unity engine, written for this game: plain 2D physics with circles only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual float WorldRadius => 0f;
        internal bool Eligible => enabled && IsAlive && gameObject.activeInHierarchy;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * System.Math.Max(System.Math.Abs(scale.x), System.Math.Abs(scale.y));
            }
        }
    }

    /// <summary>
    /// Holds its body in place until the body is made to move faster than breakForce; then it breaks.
    /// </summary>
    public class Joint2D : Behaviour
    {
        /// <summary>
        /// In this stub breakForce is compared with the body's speed, unlike Unity, where it limits
        /// the reaction force the joint applies.
        /// </summary>
        public float breakForce = float.PositiveInfinity;
    }

    public class Collision2D
    {
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        private const float GRAVITY = -9.81f;
        /// <summary>
        /// Colliders this close count as touching, so a body resting on the ground keeps its contact.
        /// </summary>
        private const float CONTACT_TOLERANCE = 0.001f;
        private const float FRICTION = 0.4f;

        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D collider in Colliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) != 0
                    && ((Vector2)collider.transform.position - point).magnitude <= collider.WorldRadius + radius)
                {
                    return collider;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the zero-length cast the game makes: the collider under the origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Direction and distance are ignored here, unlike Unity, which casts along direction
            // up to distance.
            return new RaycastHit2D { collider = OverlapCircle(origin, 0f, layerMask) };
        }

        internal static void ClearContacts() => _contacts.Clear();

        private static List<Collider2D> Colliders()
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject o in Engine._objects)
            {
                foreach (Component component in o._components)
                {
                    if (component is Collider2D collider && collider.Eligible)
                    {
                        colliders.Add(collider);
                    }
                }
            }
            return colliders;
        }

        /// <summary>
        /// Moves the bodies and holds or breaks their joints, then sends the trigger and collision
        /// messages of the pairs that touch, at least one of them with a body.
        /// </summary>
        internal static void Step()
        {
            foreach (GameObject o in Engine._objects.ToArray())
            {
                Rigidbody2D body = o.GetComponent<Rigidbody2D>();
                if (body != null && o.activeInHierarchy)
                {
                    Move(body);
                }
            }

            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> colliders = Colliders();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    Rigidbody2D bodyA = a.GetComponent<Rigidbody2D>();
                    Rigidbody2D bodyB = b.GetComponent<Rigidbody2D>();
                    // Two colliders without a body, or on the same one, never meet.
                    if (!a.Eligible || !b.Eligible || bodyA == bodyB
                        || ((Vector2)(a.transform.position - b.transform.position)).magnitude > a.WorldRadius + b.WorldRadius + CONTACT_TOLERANCE)
                    {
                        continue;
                    }

                    bool known = _contacts.Contains((a, b));
                    touching.Add((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        string message = known ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        Engine.Send(a.gameObject, message, b);
                        Engine.Send(b.gameObject, message, a);
                        continue;
                    }

                    if (!known)
                    {
                        Vector2 velocityA = bodyA == null ? Vector2.zero : bodyA.velocity;
                        Vector2 velocityB = bodyB == null ? Vector2.zero : bodyB.velocity;
                        Collision2D collision = new Collision2D { relativeVelocity = velocityA - velocityB };
                        Engine.Send(a.gameObject, "OnCollisionEnter2D", collision);
                        Engine.Send(b.gameObject, "OnCollisionEnter2D", collision);
                    }
                    // Two bodies that meet get OnCollisionEnter2D but are never pushed apart,
                    // unlike Unity, which resolves contacts between bodies; OnCollisionStay2D and
                    // OnCollisionExit2D are never sent in this stub.
                    if (bodyB == null)
                    {
                        PushOut(bodyA, a, b);
                    }
                    else if (bodyA == null)
                    {
                        PushOut(bodyB, b, a);
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) in _contacts)
            {
                if (!touching.Contains((a, b)) && a.Eligible && b.Eligible && (a.isTrigger || b.isTrigger))
                {
                    Engine.Send(a.gameObject, "OnTriggerExit2D", b);
                    Engine.Send(b.gameObject, "OnTriggerExit2D", a);
                }
            }
            _contacts = touching;
        }

        private static void Move(Rigidbody2D body)
        {
            Joint2D joint = body.GetComponent<Joint2D>();
            if (joint != null && joint.enabled)
            {
                if (body.velocity.magnitude <= joint.breakForce)
                {
                    body.velocity = Vector2.zero;
                    body.angularVelocity = 0f;
                    return;
                }
                joint._destroyed = true;
                body.gameObject._components.Remove(joint);
                Engine.Send(body.gameObject, "OnJointBreak2D", joint);
            }

            float step = Time.fixedDeltaTime;
            // Every body falls at the fixed gravity, with no gravity scale or body type as in
            // Unity, and angularVelocity is never turned into rotation here.
            body.velocity = body.velocity + new Vector2(0f, GRAVITY * step);
            body.transform.position = body.transform.position + new Vector3(body.velocity.x * step, body.velocity.y * step, 0f);
        }

        /// <summary>
        /// Pushes a body out of a collider that has none, and takes away its speed into it.
        /// </summary>
        private static void PushOut(Rigidbody2D body, Collider2D bodyCollider, Collider2D wall)
        {
            Vector2 away = body.transform.position - wall.transform.position;
            float distance = away.magnitude;
            Vector2 normal = away * (1f / distance);
            float depth = bodyCollider.WorldRadius + wall.WorldRadius - distance;
            if (depth > 0f)
            {
                body.transform.position = body.transform.position + (Vector3)(normal * depth);
            }
            float speedInto = body.velocity.x * normal.x + body.velocity.y * normal.y;
            if (speedInto < 0f)
            {
                // Friction takes off sliding speed in proportion to the speed lost into the collider.
                Vector2 slide = body.velocity - normal * speedInto;
                float kept = slide.magnitude + FRICTION * speedInto;
                body.velocity = kept > 0f ? slide * (kept / slide.magnitude) : Vector2.zero;
            }
        }
    }
}
