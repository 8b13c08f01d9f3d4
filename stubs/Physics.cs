// Stand-in for the Unity engine, not Unity itself: axis-aligned box colliders, rays and bodies
// that move by their velocity, with no gravity and no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size;

        Vector3 Min => transform.position + center - size * 0.5f;
        Vector3 Max => transform.position + center + size * 0.5f;

        internal bool Overlaps(BoxCollider o)
        {
            Vector3 min = Min, max = Max, otherMin = o.Min, otherMax = o.Max;
            return Enumerable.Range(0, 3).All(i => min[i] < otherMax[i] && otherMin[i] < max[i]);
        }

        // Slab test; a ray that starts inside the box doesn't hit it.
        internal bool Hit(Ray ray, float dist)
        {
            Vector3 min = Min, max = Max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                var d = ray.direction[i];
                var o = ray.origin[i];
                if (d == 0f)
                {
                    if (o <= min[i] || o >= max[i])
                        return false;
                }
                else
                {
                    var a = (min[i] - o) / d;
                    var b = (max[i] - o) / d;
                    near = System.Math.Max(near, System.Math.Min(a, b));
                    far = System.Math.Min(far, System.Math.Max(a, b));
                }
            }

            return near > 0f && near <= far && near <= dist;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;

        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only "Default" is known here; Unity also numbers its other built-in layers, such as 4
        /// for "Water", which give -1 in this stub.
        /// </summary>
        public static int NameToLayer(string name) => name == "Default" ? 0 : -1;
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> s_touching = new HashSet<(BoxCollider, BoxCollider)>();

        public static RaycastHit[] RaycastAll(Ray ray, float dist) =>
            Engine.Components<BoxCollider>().Where(c => c.Hit(ray, dist)).Select(c => new RaycastHit { transform = c.transform }).ToArray();

        public static bool Raycast(Ray ray, float dist, int layerMask) =>
            RaycastAll(ray, dist).Any(h => ((1 << h.transform.gameObject.layer) & layerMask) != 0);

        // Moves each body by its velocity, then tells both objects of each box that starts to
        // overlap one of the body's boxes.
        internal static void Step()
        {
            var boxes = Engine.Components<BoxCollider>().ToList();
            foreach (var rb in Engine.Components<Rigidbody>().Where(r => !r.isKinematic))
            {
                rb.transform.position += rb.velocity * Time.fixedDeltaTime;
                var own = rb.GetComponentsInChildren<BoxCollider>();
                foreach (var box in own)
                {
                    foreach (var other in boxes.Except(own))
                    {
                        if (!box.Overlaps(other))
                            s_touching.Remove((box, other));
                        else if (s_touching.Add((box, other)))
                        {
                            // Only OnCollisionEnter is sent; Unity also sends OnCollisionStay and
                            // OnCollisionExit, which this stub never does.
                            Engine.Send(rb.gameObject, "OnCollisionEnter", new Collision { gameObject = other.gameObject });
                            Engine.Send(other.gameObject, "OnCollisionEnter", new Collision { gameObject = rb.gameObject });
                        }
                    }
                }
            }
        }
    }
}
