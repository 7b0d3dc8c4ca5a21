// A plain stand-in for Unity's value types, components and 2D physics, not Unity: vectors, an
// Animator that records what is played, box colliders and a raycast through them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta) => Vector3.MoveTowards(current, target, maxDistanceDelta);

        public static implicit operator Vector3(Vector2 vector) => new Vector3(vector.x, vector.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 way = target - current;
            float length = MathF.Sqrt(way.x * way.x + way.y * way.y + way.z * way.z), part = maxDistanceDelta / length;
            return length <= maxDistanceDelta ? target : current + new Vector3(way.x * part, way.y * part, way.z * part);
        }

        public static implicit operator Vector2(Vector3 vector) => new Vector2(vector.x, vector.y);
    }

    public static class Mathf
    {
        public static float Abs(float value) => Math.Abs(value);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public sealed class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    /// <summary>
    /// Plays no clips: it keeps the states played and the values set; the host fires the clips'
    /// events with SendMessage.
    /// </summary>
    public class Animator : Component
    {
        public readonly List<string> played = new List<string>();
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Play(string stateName) => played.Add(stateName);

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetBool(string name, bool value) => values[name] = value;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collision2D
    {
    }

    /// <summary>
    /// An axis-aligned box of the object's scale on its position.
    /// </summary>
    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// The box's size comes only from the object's localScale, giving a unit box at scale 1,
        /// where Unity's colliders have their own shape, size and offset.
        /// </summary>
        private Vector2 half => new Vector2(Math.Abs(transform.localScale.x) / 2, Math.Abs(transform.localScale.y) / 2);

        internal bool Overlaps(Collider2D other)
        {
            Vector3 way = transform.position - other.transform.position;
            return Math.Abs(way.x) < half.x + other.half.x && Math.Abs(way.y) < half.y + other.half.y;
        }

        /// <summary>
        /// How far along the ray the box starts, zero when it holds the origin, infinite when the ray
        /// misses it within distance.
        /// </summary>
        internal float Distance(Vector2 origin, Vector2 direction, float distance)
        {
            Vector3 way = transform.position - (Vector3)origin;
            float[] centre = { way.x, way.y }, reach = { half.x, half.y }, step = { direction.x, direction.y };
            float enter = 0, exit = distance;
            for (int axis = 0; axis < 2; axis++)
            {
                float low = centre[axis] - reach[axis], high = centre[axis] + reach[axis];
                if (step[axis] == 0 && (low > 0 || high < 0)) return float.PositiveInfinity;
                if (step[axis] == 0) continue;
                enter = Math.Max(enter, Math.Min(low / step[axis], high / step[axis]));
                exit = Math.Min(exit, Math.Max(low / step[axis], high / step[axis]));
            }
            return enter <= exit ? enter : float.PositiveInfinity;
        }
    }

    public struct RaycastHit2D
    {
        public Transform transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.transform;
    }

    public static class Physics2D
    {
        /// <summary>
        /// A hit here carries only the transform, whereas Unity's RaycastHit2D also gives the
        /// point, normal, distance and collider.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float length = Vector2.Distance(direction, Vector3.zero), nearest = float.PositiveInfinity;
            var hit = new RaycastHit2D();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.enabled || (layerMask & 1 << collider.gameObject.layer) == 0) continue;
                float along = collider.Distance(origin, new Vector2(direction.x / length, direction.y / length), distance);
                if (along >= nearest) continue;
                nearest = along;
                hit.transform = collider.transform;
            }
            return hit;
        }
    }
}
