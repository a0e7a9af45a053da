// Stand-in for Unity's physics (engine not rebuilt): plain sphere sweeps, trigger pairs, raycasts and the layer matrix.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        /// <summary>
        /// Imitates Unity's physics with spheres only. Simulate links each collider to its
        /// Rigidbody and moves each live body by its force, drag and frozen axes, stopping it at
        /// the first sphere its colliders would sweep into. It then compares trigger overlaps with
        /// the previous step to send enter, stay and exit messages. Pairs in touching block repeat
        /// collision messages until the two spheres part by more than 0.01. Raycast and SphereCast
        /// test the same spheres.
        /// </summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        const float Skin = 0.001f;

        class Pair
        {
            public Collider a;
            public Collider b;
        }

        static readonly bool[,] ignored = new bool[32, 32];
        static List<Pair> triggerPairs = new List<Pair>();
        static List<Pair> touching = new List<Pair>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        static bool LayersMeet(Collider a, Collider b)
        {
            return !ignored[a.gameObject.layer, b.gameObject.layer];
        }

        static bool TakesPart(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.scene.IsValid();
        }

        /// <summary>
        /// Any collider other than a SphereCollider counts as a point of radius 0, whatever its
        /// real shape would be in Unity.
        /// </summary>
        static float Radius(Collider c)
        {
            var sphere = c as SphereCollider;
            return sphere != null ? sphere.radius : 0f;
        }

        static List<Collider> Colliders()
        {
            Collider.all.RemoveAll(c => c == null);
            var list = new List<Collider>();
            foreach (var c in Collider.all)
                if (TakesPart(c)) list.Add(c);
            return list;
        }

        static int IndexOf(List<Pair> pairs, Collider a, Collider b)
        {
            for (int i = 0; i < pairs.Count; i++)
            {
                var p = pairs[i];
                if ((ReferenceEquals(p.a, a) && ReferenceEquals(p.b, b)) || (ReferenceEquals(p.a, b) && ReferenceEquals(p.b, a)))
                    return i;
            }
            return -1;
        }

        // Time t in [0, 1] at which a sphere moving by delta from center first touches a still sphere,
        // or -1; spheres that already overlap, or that move apart, never touch.
        static float Sweep(Vector3 center, Vector3 delta, Vector3 other, float radius)
        {
            var p = center - other;
            float c = Vector3.Dot(p, p) - radius * radius;
            if (Vector3.Dot(p, p) < (radius - Skin) * (radius - Skin)) return -1f;
            float b = Vector3.Dot(p, delta);
            if (b >= 0f) return -1f;
            if (c <= 0f) return 0f;
            float a = Vector3.Dot(delta, delta);
            float disc = b * b - a * c;
            if (disc < 0f) return -1f;
            float t = (-b - Mathf.Sqrt(disc)) / a;
            return t <= 1f ? Mathf.Max(t, 0f) : -1f;
        }

        static void Send(Collider c, string message, object arg)
        {
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (c.body != null && c.body.gameObject != c.gameObject)
                c.body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision NewCollision(Collider other, Vector3 point, Vector3 normal)
        {
            var contact = new ContactPoint();
            contact.point = point;
            contact.normal = normal;
            var collision = new Collision();
            collision.gameObject = other.gameObject;
            collision.contacts = new ContactPoint[] { contact };
            return collision;
        }

        // Stand-in only: one physics step, called by the frame loop after FixedUpdate.
        public static void Simulate(float step)
        {
            var colliders = Colliders();
            foreach (var c in colliders)
                c.body = c.attachedRigidbody;

            Rigidbody.all.RemoveAll(r => r == null);
            foreach (var body in Rigidbody.all.ToArray())
            {
                if (body == null || !body.gameObject.activeInHierarchy || !body.gameObject.scene.IsValid()) continue;
                Move(body, step, colliders);
            }

            touching.RemoveAll(p => !TakesPart(p.a) || !TakesPart(p.b) ||
                Vector3.Distance(p.a.transform.position, p.b.transform.position) > Radius(p.a) + Radius(p.b) + 0.01f);

            Triggers(colliders);
        }

        static void Move(Rigidbody body, float step, List<Collider> colliders)
        {
            // No gravity is added here, unlike Unity, which applies it to bodies with useGravity
            // set, as it is by default.
            body.velocity += body.force / body.mass * step;
            body.force = Vector3.zero;
            body.velocity *= Mathf.Max(0f, 1f - body.drag * step);
            var v = body.velocity;
            if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            body.velocity = v;
            var delta = v * step;
            if (delta == Vector3.zero) return;

            float first = 2f;
            Collider mine = null, hit = null;
            foreach (var c in colliders)
            {
                if (c.isTrigger || !ReferenceEquals(c.body, body) || !TakesPart(c)) continue;
                foreach (var o in colliders)
                {
                    if (o.isTrigger || ReferenceEquals(o.body, body) || !TakesPart(o) || !LayersMeet(c, o)) continue;
                    float t = Sweep(c.transform.position, delta, o.transform.position, Radius(c) + Radius(o));
                    if (t >= 0f && t < first)
                    {
                        first = t;
                        mine = c;
                        hit = o;
                    }
                }
            }

            if (hit == null)
            {
                body.transform.position += delta;
                return;
            }

            body.transform.position += delta * first;
            // A body that hits stops dead, with no bounce or sliding. Only OnCollisionEnter is
            // ever sent, never Unity's OnCollisionStay or OnCollisionExit.
            body.velocity = Vector3.zero;
            if (IndexOf(touching, mine, hit) != -1) return;
            touching.Add(new Pair { a = mine, b = hit });

            var normal = (mine.transform.position - hit.transform.position).normalized;
            var point = hit.transform.position + normal * Radius(hit);
            Send(mine, "OnCollisionEnter", NewCollision(hit, point, normal));
            if (TakesPart(hit))
                Send(hit, "OnCollisionEnter", NewCollision(mine, point, -normal));
        }

        static void Triggers(List<Collider> colliders)
        {
            var now = new List<Pair>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.body == null && b.body == null) continue;
                    if (ReferenceEquals(a.body, b.body)) continue;
                    if (!LayersMeet(a, b)) continue;
                    if (!TakesPart(a) || !TakesPart(b)) continue;
                    float r = Radius(a) + Radius(b);
                    if ((a.transform.position - b.transform.position).sqrMagnitude >= r * r) continue;

                    string message = IndexOf(triggerPairs, a, b) == -1 ? "OnTriggerEnter" : "OnTriggerStay";
                    now.Add(new Pair { a = a, b = b });
                    Send(a, message, b);
                    if (TakesPart(a) && TakesPart(b)) Send(b, message, a);
                }
            }

            var before = triggerPairs;
            triggerPairs = now;
            foreach (var p in before)
            {
                if (IndexOf(now, p.a, p.b) != -1) continue;
                if (!TakesPart(p.a) || !TakesPart(p.b)) continue;
                Send(p.a, "OnTriggerExit", p.b);
                if (TakesPart(p.a) && TakesPart(p.b)) Send(p.b, "OnTriggerExit", p.a);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
        }

        // Nearest non-trigger collider that a sphere of the given radius (0 for a ray) meets along the
        // direction; colliders it starts inside are skipped.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            var dir = direction.normalized;
            float best = float.MaxValue;
            Collider.all.RemoveAll(c => c == null);
            foreach (var c in Collider.all)
            {
                // Triggers are always skipped here, whereas Unity's casts hit triggers by default
                // through Physics.queriesHitTriggers.
                if (!TakesPart(c) || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var center = c.transform.position;
                float r = Radius(c) + radius;
                var p = origin - center;
                float cc = Vector3.Dot(p, p) - r * r;
                if (cc < 0f) continue;
                float b = Vector3.Dot(p, dir);
                float disc = b * b - cc;
                if (disc < 0f) continue;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f || t > maxDistance || t >= best) continue;
                best = t;
                var normal = (origin + dir * t - center).normalized;
                hitInfo.distance = t;
                hitInfo.point = center + normal * Radius(c);
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }
    }
}
