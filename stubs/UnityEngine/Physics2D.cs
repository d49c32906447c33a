// Stand-in for Unity's 2D physics: not a physics engine, a plain step over axis-aligned boxes (no rotation,
// friction, bounce or joints). Bodies fall and move, solid colliders push dynamic bodies out, and the contact and
// trigger messages go to the colliders' objects and their bodies' objects. Casts and raycasts answer queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static Dictionary<string, int> s_layers = new Dictionary<string, int>();

        public int value;

        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static implicit operator int(LayerMask mask) { return mask.value; }

        /// <summary>Host: names a layer, as the project settings do.</summary>
        public static void SetLayerName(int layer, string name)
        {
            s_layers[name] = layer;
        }

        public static int NameToLayer(string name)
        {
            // Only names given through SetLayerName are known here; Unity also knows its built-in
            // layers, such as Default, without any setup.
            return s_layers.TryGetValue(name, out int layer) ? layer : -1;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float drag;
        [NonSerialized] internal Vector2? m_moveTo;

        /// <summary>The body's transform follows its position.</summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Moves the body there at the next physics step.</summary>
        public void MovePosition(Vector2 position)
        {
            m_moveTo = position;
        }
    }

    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public abstract class Collider2D : Behaviour
    {
        private static int s_count;
        [NonSerialized] internal int m_id = ++s_count;

        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The Rigidbody2D on this object or its nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal abstract Vector2 LocalHalfSize();

        internal void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 centre = transform.TransformPoint(offset);
            Vector3 scale = transform.lossyScale;
            Vector2 half = LocalHalfSize();
            half = new Vector2(half.x * Mathf.Abs(scale.x), half.y * Mathf.Abs(scale.y));
            min = centre - half;
            max = centre + half;
        }

        /// <summary>
        /// The colliders of the filter's layers, not of this body, that touch this collider moved by
        /// direction times distance; returns how many were written into results.
        /// </summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            GetBox(out Vector2 min, out Vector2 max);
            Vector2 move = direction.normalized * distance;
            Rigidbody2D body = attachedRigidbody;
            int count = 0;
            foreach (Collider2D other in Physics2D.Colliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (other == this || (body != null && other.attachedRigidbody == body)
                    || (contactFilter.m_useLayerMask && (contactFilter.m_layerMask & (1 << other.gameObject.layer)) == 0))
                {
                    continue;
                }
                other.GetBox(out Vector2 otherMin, out Vector2 otherMax);
                // Only the box at the end of the move is tested, and each hit carries only its
                // collider, unlike Unity's Collider2D.Cast, which sweeps the shape along the path
                // and also fills in distance, point and normal.
                if (Physics2D.Touch(min + move, max + move, otherMin, otherMax))
                {
                    results[count++] = new RaycastHit2D { collider = other };
                }
            }
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 LocalHalfSize()
        {
            return size * 0.5f;
        }
    }

    /// <summary>Taken as its bounding box.</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 LocalHalfSize()
        {
            return new Vector2(radius, radius);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct ContactFilter2D
    {
        internal bool m_useLayerMask;
        internal int m_layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            m_useLayerMask = true;
            m_layerMask = layerMask;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        private const float TOUCH = 0.01f;
        private static bool[,] s_ignore = new bool[32, 32];
        private static Dictionary<(int, int), (Collider2D, Collider2D, bool)> s_touching = new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();

        public static Vector2 gravity = new Vector2(0, -9.81f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_ignore[layer1, layer2] = ignore;
            s_ignore[layer2, layer1] = ignore;
        }

        /// <summary>The nearest collider of the mask that the segment meets; collider is null where none.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized * distance;
            // The hit carries only its collider; Unity's Raycast also fills in point, normal,
            // distance and fraction.
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                c.GetBox(out Vector2 min, out Vector2 max);
                float enter = 0f, exit = 1f;
                if (Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) && Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit) && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }

        private static bool Slab(float start, float delta, float min, float max, ref float enter, ref float exit)
        {
            if (delta == 0f)
            {
                return start >= min && start <= max;
            }
            float t0 = (min - start) / delta, t1 = (max - start) / delta;
            enter = Math.Max(enter, Math.Min(t0, t1));
            exit = Math.Min(exit, Math.Max(t0, t1));
            return enter <= exit;
        }

        internal static bool Touch(Vector2 aMin, Vector2 aMax, Vector2 bMin, Vector2 bMax)
        {
            return aMin.x <= bMax.x + TOUCH && bMin.x <= aMax.x + TOUCH && aMin.y <= bMax.y + TOUCH && bMin.y <= aMax.y + TOUCH;
        }

        internal static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in EngineLoop.Objects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_components)
                    {
                        if (c is Collider2D col && col.enabled)
                        {
                            list.Add(col);
                        }
                    }
                }
            }
            return list;
        }

        internal static void Clear()
        {
            s_touching.Clear();
        }

        /// <summary>One step: move the bodies, then find, resolve and report contacts.</summary>
        internal static void Step(float dt)
        {
            foreach (GameObject go in EngineLoop.Objects())
            {
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body == null || !go.activeInHierarchy)
                {
                    continue;
                }
                if (body.m_moveTo.HasValue)
                {
                    body.position = body.m_moveTo.Value;
                    body.m_moveTo = null;
                }
                if (!body.isKinematic)
                {
                    body.velocity = (body.velocity + gravity * (body.gravityScale * dt)) * (1f / (1f + body.drag * dt));
                }
                body.position = body.position + body.velocity * dt;
            }

            var touching = new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();
            List<Collider2D> colliders = Colliders();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB || !a.enabled || !b.enabled
                        || s_ignore[a.gameObject.layer, b.gameObject.layer])
                    {
                        continue;
                    }
                    a.GetBox(out Vector2 aMin, out Vector2 aMax);
                    b.GetBox(out Vector2 bMin, out Vector2 bMax);
                    if (!Touch(aMin, aMax, bMin, bMax))
                    {
                        continue;
                    }
                    var key = (Math.Min(a.m_id, b.m_id), Math.Max(a.m_id, b.m_id));
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool isNew = !s_touching.ContainsKey(key);
                    touching[key] = (a, b, trigger);
                    // Triggers get only enter and exit messages in this stub; Unity also sends
                    // OnTriggerStay2D on each step while they overlap.
                    if (trigger)
                    {
                        if (isNew)
                        {
                            Notify(a, "OnTriggerEnter2D", b);
                            Notify(b, "OnTriggerEnter2D", a);
                        }
                        continue;
                    }
                    Resolve(a, b, bodyA, bodyB, aMin, aMax, bMin, bMax, isNew);
                }
            }
            foreach (var pair in s_touching)
            {
                // Only trigger pairs get an exit message here; solid pairs that part send no
                // OnCollisionExit2D, unlike in Unity.
                if (!touching.ContainsKey(pair.Key) && pair.Value.Item3)
                {
                    Notify(pair.Value.Item1, "OnTriggerExit2D", pair.Value.Item2);
                    Notify(pair.Value.Item2, "OnTriggerExit2D", pair.Value.Item1);
                }
            }
            s_touching = touching;
        }

        /// <summary>Pushes dynamic bodies out along the shallower axis, stops them going in, and reports the contact.</summary>
        private static void Resolve(Collider2D a, Collider2D b, Rigidbody2D bodyA, Rigidbody2D bodyB,
            Vector2 aMin, Vector2 aMax, Vector2 bMin, Vector2 bMax, bool isNew)
        {
            float overlapX = Math.Min(aMax.x, bMax.x) - Math.Max(aMin.x, bMin.x);
            float overlapY = Math.Min(aMax.y, bMax.y) - Math.Max(aMin.y, bMin.y);
            bool alongX = overlapX < overlapY;
            Vector2 normal = alongX
                ? new Vector2((aMin.x + aMax.x) >= (bMin.x + bMax.x) ? 1 : -1, 0)
                : new Vector2(0, (aMin.y + aMax.y) >= (bMin.y + bMax.y) ? 1 : -1);
            Vector2 point = new Vector2((Math.Max(aMin.x, bMin.x) + Math.Min(aMax.x, bMax.x)) / 2, (Math.Max(aMin.y, bMin.y) + Math.Min(aMax.y, bMax.y)) / 2);
            bool dynamicA = bodyA != null && !bodyA.isKinematic, dynamicB = bodyB != null && !bodyB.isKinematic;
            float depth = Math.Max(0f, alongX ? overlapX : overlapY);
            float share = dynamicA && dynamicB ? 0.5f : 1f;
            if (dynamicA)
            {
                Push(bodyA, normal, depth * share);
            }
            if (dynamicB)
            {
                Push(bodyB, -normal, depth * share);
            }
            if (!dynamicA && !dynamicB)
            {
                return;
            }
            if (isNew)
            {
                Notify(a, "OnCollisionEnter2D", Contact(b, normal, point));
                Notify(b, "OnCollisionEnter2D", Contact(a, -normal, point));
            }
            Notify(a, "OnCollisionStay2D", Contact(b, normal, point));
            Notify(b, "OnCollisionStay2D", Contact(a, -normal, point));
        }

        private static void Push(Rigidbody2D body, Vector2 normal, float depth)
        {
            body.position = body.position + normal * depth;
            Vector2 v = body.velocity;
            if (v.x * normal.x < 0)
            {
                v.x = 0;
            }
            if (v.y * normal.y < 0)
            {
                v.y = 0;
            }
            body.velocity = v;
        }

        private static Collision2D Contact(Collider2D other, Vector2 normal, Vector2 point)
        {
            return new Collision2D { gameObject = other.gameObject, contacts = new[] { new ContactPoint2D { normal = normal, point = point } } };
        }

        /// <summary>The message goes to the collider's object and, where different, to its body's object.</summary>
        private static void Notify(Collider2D c, string message, object arg)
        {
            if (c.m_destroyed)
            {
                return;
            }
            var targets = new List<GameObject> { c.gameObject };
            Rigidbody2D body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (GameObject go in targets)
            {
                foreach (Component comp in go.m_components.ToArray())
                {
                    EngineLoop.Send(comp, message, arg);
                }
            }
        }
    }
}
