// A plain stand-in for Unity's 2D physics (Unity is not rebuilt): bodies move by their velocity,
// circle colliders report overlaps as collision and trigger messages, and the queries the game's
// scripts make are answered against those circles. There are no tile collisions and no collision
// response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyConstraints2D constraints;
    }

    public class Collider2D : Behaviour
    {
        private static int _count;
        internal readonly int id = ++_count;
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        /// <summary>
        /// The project's layer names, as Unity's tags and layers settings hold them.
        /// </summary>
        public static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var layerName in layerNames)
            {
                // A name not in layerNames gives -1, and shifting 1 by -1 sets the top bit;
                // Unity's GetMask leaves unknown names out of the mask.
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> _ignoredLayers = new HashSet<(int, int)>();
        private static Dictionary<(int, int), (Collider2D, Collider2D)> _contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore)
            {
                _ignoredLayers.Add(key);
            }
            else
            {
                _ignoredLayers.Remove(key);
            }
        }

        internal static void Reset()
        {
            _contacts.Clear();
        }

        private static List<CircleCollider2D> Colliders(int layerMask)
        {
            var found = new List<CircleCollider2D>();
            foreach (var collider in Object.FindObjectsOfType<CircleCollider2D>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    found.Add(collider);
                }
            }
            return found;
        }

        private static Vector2 Centre(Collider2D collider)
        {
            return collider.transform.position;
        }

        /// <summary>
        /// The default mask -1 takes every layer, where Unity's default leaves out the Ignore
        /// Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            return Colliders(layerMask).FindAll(c => Vector3.Distance(Centre(c), point) < radius + c.radius).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            var all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// The nearest collider along the ray; one that holds the origin is hit at once.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, 0, direction, distance, layerMask);
        }

        /// <summary>
        /// Sweeps the box as the circle around it.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, Math.Max(size.x, size.y) / 2, direction, distance, layerMask);
        }

        private static RaycastHit2D Cast(Vector2 origin, float width, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = distance;
            Vector3 d = ((Vector3)direction).normalized;
            foreach (var collider in Colliders(layerMask))
            {
                Vector3 f = (Vector3)origin - (Vector3)Centre(collider);
                float r = collider.radius + width;
                float b = f.x * d.x + f.y * d.y;
                float c = f.x * f.x + f.y * f.y - r * r;
                float t = c <= 0 ? 0 : -b - (float)Math.Sqrt(Math.Max(b * b - c, 0));
                if ((c <= 0 || (b * b >= c && t >= 0)) && t <= nearest)
                {
                    nearest = t;
                    hit.collider = collider;
                }
            }
            return hit;
        }

        internal static void Step(float deltaTime)
        {
            // Bodies move only by their set velocity: no gravity or drag is applied, unlike a
            // default dynamic body in Unity.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                var position = body.transform.position;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) == 0)
                {
                    position.x += body.velocity.x * deltaTime;
                }
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) == 0)
                {
                    position.y += body.velocity.y * deltaTime;
                }
                body.transform.position = position;
            }

            var contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            var colliders = Colliders(-1);
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    var layers = (Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer));
                    // Any two circles may touch here; Unity sends contact messages only when at
                    // least one of the two has a Rigidbody2D.
                    if (Root(a) != Root(b) && !_ignoredLayers.Contains(layers) && Vector3.Distance(Centre(a), Centre(b)) < a.radius + b.radius)
                    {
                        contacts[(a.id, b.id)] = (a, b);
                    }
                }
            }
            foreach (var pair in contacts)
            {
                if (!_contacts.ContainsKey(pair.Key))
                {
                    Touch(pair.Value.Item1, pair.Value.Item2, true);
                }
            }
            foreach (var pair in _contacts)
            {
                if (!contacts.ContainsKey(pair.Key) && pair.Value.Item1 && pair.Value.Item2)
                {
                    Touch(pair.Value.Item1, pair.Value.Item2, false);
                }
            }
            _contacts = contacts;
        }

        private static Transform Root(Component component)
        {
            var root = component.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            return root;
        }

        private static void Touch(Collider2D a, Collider2D b, bool enter)
        {
            // No Stay messages are sent, and a collision that ends sends nothing, where Unity
            // sends OnCollisionExit2D.
            if (a.isTrigger || b.isTrigger)
            {
                a.gameObject.SendMessage(enter ? "OnTriggerEnter2D" : "OnTriggerExit2D", b);
                b.gameObject.SendMessage(enter ? "OnTriggerEnter2D" : "OnTriggerExit2D", a);
            }
            else if (enter)
            {
                a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b });
                b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a });
            }
        }
    }
}
