// Stand-in for UnityEngine (the Unity engine): 2D colliders with trigger and collision contacts, and rigid bodies that fall and follow their velocity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal static HashSet<(Collider2D, Collider2D)> s_Overlaps = new HashSet<(Collider2D, Collider2D)>();

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>
        /// Ignores the transform's scale and rotation, which Unity applies.
        /// </summary>
        internal Vector2 Center { get { return (Vector2)transform.position + offset; } }

        // After Update: pairs of live colliders under different roots, at least one a trigger, whose shapes overlap, get
        // OnTriggerEnter2D when the overlap begins, OnTriggerStay2D every frame it lasts and OnTriggerExit2D when it ends. Two
        // solid colliders that overlap, one of them with a body, get OnCollisionStay2D every frame (they are not pushed apart).
        internal static void StepContacts()
        {
            var colliders = new List<Collider2D>();
            var roots = new List<Transform>();
            var bodies = new List<bool>();
            foreach (GameObject go in Host.s_All)
                foreach (Component c in go.m_Components)
                    if (c.m_Live && c is Collider2D col)
                    {
                        colliders.Add(col);
                        roots.Add(go.transform.root);
                        bodies.Add(go.GetComponent<Rigidbody2D>() != null);
                    }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var touching = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider2D a = colliders[i];
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider2D b = colliders[j];
                    if (j == i || ReferenceEquals(roots[i], roots[j]))
                        continue;
                    // Trigger pairs need no Rigidbody2D here, while Unity sends trigger messages
                    // only when at least one of the two colliders has one.
                    if (a.isTrigger && !(j < i && b.isTrigger) && Overlap(a, b))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    else if (j > i && !a.isTrigger && !b.isTrigger && (bodies[i] || bodies[j]) && Overlap(a, b))
                        touching.Add((a, b));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = s_Overlaps;
            s_Overlaps = now;
            foreach ((Collider2D a, Collider2D b) in before)
                if (!now.Contains((a, b)))
                {
                    Tell(a, "OnTriggerExit2D", b);
                    Tell(b, "OnTriggerExit2D", a);
                }
            foreach ((Collider2D a, Collider2D b) in now)
                if (!before.Contains((a, b)))
                {
                    Tell(a, "OnTriggerEnter2D", b);
                    Tell(b, "OnTriggerEnter2D", a);
                }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                Tell(a, "OnTriggerStay2D", b);
                Tell(b, "OnTriggerStay2D", a);
            }
            // Only OnCollisionStay2D is sent; Unity also sends OnCollisionEnter2D and
            // OnCollisionExit2D when a contact begins and ends.
            foreach ((Collider2D a, Collider2D b) in touching)
            {
                Tell(a, "OnCollisionStay2D", new Collision2D { collider = b });
                Tell(b, "OnCollisionStay2D", new Collision2D { collider = a });
            }
        }

        static void Tell(Collider2D self, string message, object other)
        {
            foreach (Component c in self.gameObject.m_Components.ToArray())
                if (c is MonoBehaviour)
                    Host.Send(c, message, other);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D && b is BoxCollider2D)
                (a, b) = (b, a);
            if (a is BoxCollider2D box && b is BoxCollider2D box2)
            {
                Vector2 d = box.Center - box2.Center;
                return Math.Abs(d.x) < (box.size.x + box2.size.x) / 2f && Math.Abs(d.y) < (box.size.y + box2.size.y) / 2f;
            }
            if (b is CircleCollider2D circle)
            {
                Vector2 p = circle.Center, q = p;
                float r = circle.radius;
                if (a is CircleCollider2D circle2)
                {
                    q = circle2.Center;
                    r += circle2.radius;
                }
                else if (a is BoxCollider2D box3)
                {
                    Vector2 c = box3.Center, h = box3.size / 2f;
                    q = new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
                }
                else
                    return false;
                return (p - q).sqrMagnitude < r * r;
            }
            return false;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }

        /// <summary>
        /// Velocity changes at once, as for mass 1 (Unity's default); Unity keeps a mass and
        /// applies the force at the next physics step.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force * Time.fixedDeltaTime; }

        // Before the contacts: gravity, then each body's position follows its velocity; a falling body comes to rest on
        // top of a solid box it comes down on (its velocity exactly 0, until what drives it sets it again). Nothing
        // else is simulated.
        internal static void StepBodies()
        {
            var bodies = new List<Rigidbody2D>();
            var solids = new List<BoxCollider2D>();
            // Kinematic bodies are skipped and so never move, while Unity still moves a kinematic
            // Rigidbody2D by its velocity, without gravity.
            foreach (GameObject go in Host.s_All)
                foreach (Component c in go.m_Components)
                    if (c.m_Live && c is Rigidbody2D body && !body.isKinematic)
                        bodies.Add(body);
                    else if (c.m_Live && c is BoxCollider2D box && !box.isTrigger)
                        solids.Add(box);
            float dt = Time.deltaTime;
            foreach (Rigidbody2D body in bodies)
            {
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                Vector2 size = own != null ? own.size : Vector2.zero, offset = own != null ? own.offset : Vector2.zero;
                Vector2 v = body.velocity;
                // Gravity is Unity's default 9.81 with no gravityScale, stepped by the frame's
                // deltaTime rather than by fixed physics steps.
                v.y -= 9.81f * dt;
                Vector3 p = body.transform.position;
                float x = p.x + v.x * dt, bottom = p.y + offset.y - size.y / 2f, next = bottom + v.y * dt;
                foreach (BoxCollider2D solid in solids)
                {
                    float top = solid.Center.y + solid.size.y / 2f;
                    if (v.y <= 0f && solid.gameObject != body.gameObject && bottom >= top - 0.01f && next <= top
                        && Math.Abs(x + offset.x - solid.Center.x) < (size.x + solid.size.x) / 2f)
                    {
                        next = top;
                        v = Vector2.zero;
                    }
                }
                body.transform.position = new Vector3(x, next - offset.y + size.y / 2f, p.z);
                body.velocity = v;
            }
        }
    }
}
