/*
 * Stand-in of the Unity engine: the base Object with its name and hide flags, the engine's rule
 * that a destroyed object compares equal to null, and destruction, deferred to the end of the
 * frame by Destroy and done at once by DestroyImmediate.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideInInspector,
    }

    public class Object
    {
        /// <summary>
        /// Every live object in order of creation; the player loop runs behaviours in this order.
        /// </summary>
        internal static readonly List<Object> Live = new List<Object>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal bool Destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        protected Object()
        {
            Live.Add(this);
        }

        public static void Destroy(Object obj)
        {
            if (obj != null && !PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        /// <summary>
        /// The object's own teardown runs first, while it still compares unequal to null.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null || !Live.Remove(obj)) return;
            obj.OnDestroyed();
            obj.Destroyed = true;
        }

        /// <summary>
        /// The stand-in loads no scenes, so every object already outlives a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void OnDestroyed()
        {
        }

        public static bool operator ==(Object left, Object right)
        {
            bool leftNull = ReferenceEquals(left, null) || left.Destroyed;
            bool rightNull = ReferenceEquals(right, null) || right.Destroyed;
            return leftNull || rightNull ? leftNull && rightNull : ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right)
        {
            return !(left == right);
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
