// Stand-in for Unity's physics types (engine not rebuilt): rigidbodies, sphere colliders, collisions, hits and layers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RigidbodyConstraints, this enum has no FreezeRotationY (32) and none of the
    /// combined FreezePosition, FreezeRotation or FreezeAll values.
    /// </summary>
    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        internal Vector3 force;

        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public Vector3 velocity { get; set; }

        public Rigidbody()
        {
            all.Add(this);
        }

        /// <summary>
        /// Takes no ForceMode, unlike Unity's AddForce, whose mode defaults to ForceMode.Force;
        /// here the call only adds into the force field.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            this.force += force;
        }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        internal Rigidbody body; // attachedRigidbody as of the current physics step

        public bool isTrigger;
        public bool enabled = true;

        public Collider()
        {
            all.Add(this);
        }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; set; }
        public ContactPoint[] contacts { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = NewNames();

        static string[] NewNames()
        {
            var n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            return n;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) result |= 1 << layer;
            }
            return result;
        }

        // Stand-in only: the host names the project's layers.
        public static void SetLayerName(int layer, string name)
        {
            names[layer] = name;
        }
    }
}
