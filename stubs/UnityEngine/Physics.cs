// A plain stand-in for the Unity engine (not Unity's code): plain physics. Non-kinematic bodies
// move by their velocity; sphere triggers are tested along the path that velocity takes them in the step
// (a transform set by a script is a teleport, as in Unity, and sweeps nothing) and send OnTriggerEnter
// when a pair starts to touch; raycasts test spheres on the mask's layers.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Step moves bodies first and then tests sphere pairs along their paths; only OnTriggerEnter
    /// is sent, with no OnTriggerStay or OnTriggerExit, solid spheres never push each other apart,
    /// and mesh colliders are never tested, all unlike Unity.
    /// </summary>
    public struct LayerMask {
        static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Friendly", "Enemy", "Bullet" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName); }
    }

    public struct Ray {
        Vector3 rayDirection;

        public Vector3 origin { get; set; }
        public Vector3 direction { get { return rayDirection; } set { rayDirection = value.normalized; } }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// The position is ignored, so no spin results, and mass is left out in favor of a fixed
        /// 1/60 step; Unity's version also applies torque and divides by mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) {
            if (!isKinematic) velocity += force * (1f / 60f);
        }
    }

    public class Collider : Component {
        public bool isTrigger;
    }

    public class SphereCollider : Collider {
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider {
        public Mesh sharedMesh;
    }

    public static class Physics {
        static HashSet<long> touching = new HashSet<long>();

        internal static void Reset() {
            touching.Clear();
        }

        static float Radius(SphereCollider c) {
            Vector3 s = c.transform.lossyScale;
            return c.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }

        static Rigidbody Body(Component c) {
            for (Transform t = c.transform; t != null; t = t.parent) {
                Rigidbody body = t.GetComponent<Rigidbody>();
                if (body != null) return body;
            }
            return null;
        }

        internal static void Step(float dt) {
            SphereCollider[] spheres = Object.FindObjectsOfType<SphereCollider>();
            var starts = new Vector3[spheres.Length];
            for (int i = 0; i < spheres.Length; i++)
                starts[i] = spheres[i].transform.position;
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) {
                if (body.isKinematic) continue;
                // Gravity is a fixed downward 9.81 here, not Unity's settable Physics.gravity.
                if (body.useGravity) body.velocity += new Vector3(0f, -9.81f, 0f) * dt;
                body.transform.position += body.velocity * dt;
            }
            var now = new HashSet<long>();
            var bodies = new Rigidbody[spheres.Length];
            for (int i = 0; i < spheres.Length; i++) bodies[i] = Body(spheres[i]);
            var entered = new List<KeyValuePair<SphereCollider, SphereCollider>>();
            for (int i = 0; i < spheres.Length; i++) {
                for (int j = i + 1; j < spheres.Length; j++) {
                    SphereCollider a = spheres[i], b = spheres[j];
                    if (!a.isTrigger && !b.isTrigger || bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
                    Vector3 from = starts[i] - starts[j];
                    Vector3 to = a.transform.position - b.transform.position;
                    if (SegmentDistance(from, to) > Radius(a) + Radius(b)) continue;
                    long key = (long)Math.Min(a.GetInstanceID(), b.GetInstanceID()) << 32 | (uint)Math.Max(a.GetInstanceID(), b.GetInstanceID());
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add(new KeyValuePair<SphereCollider, SphereCollider>(a, b));
                }
            }
            touching = now;
            foreach (var pair in entered) {
                if (pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
                    Engine.SendToObject(pair.Key.gameObject, "OnTriggerEnter", pair.Value);
                if (pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
                    Engine.SendToObject(pair.Value.gameObject, "OnTriggerEnter", pair.Key);
            }
        }

        // The smallest distance from the origin to the segment between two points.
        static float SegmentDistance(Vector3 from, Vector3 to) {
            Vector3 d = to - from;
            float t = d.sqrMagnitude > 0f ? Mathf.Clamp01(-Vector3.Dot(from, d) / d.sqrMagnitude) : 0f;
            return (from + d * t).magnitude;
        }

        public static bool Raycast(Ray ray, float distance, int layerMask) {
            foreach (SphereCollider s in Object.FindObjectsOfType<SphereCollider>()) {
                if ((layerMask & (1 << s.gameObject.layer)) == 0) continue;
                Vector3 toCenter = s.transform.position - ray.origin;
                float r = Radius(s);
                if (toCenter.sqrMagnitude <= r * r) continue;
                float along = Vector3.Dot(toCenter, ray.direction);
                float sqrMiss = toCenter.sqrMagnitude - along * along;
                if (along < 0f || sqrMiss > r * r) continue;
                if (along - Mathf.Sqrt(r * r - sqrMiss) <= distance) return true;
            }
            return false;
        }
    }
}
