/*
 * Extension methods on Transform that change one axis of position, localPosition or localScale and
 * keep the other two. Each one copies the current vector, overwrites one component and assigns the
 * vector back.
 */
using UnityEngine;

namespace ExtensionMethods
{
    public static class TransformExtensions
    {
        public static void SetPositionY(this Transform transform, float y)
        {
            // Transform.position returns a Vector3 copy, so changing only the copy would not move
            // the object. The assignment two lines down applies it: (1, 2, 3) with y = 5 becomes
            // (1, 5, 3).
            Vector3 position = transform.position;
            position.y = y;
            transform.position = position;
        }

        public static void SetPositionZ(this Transform transform, float z)
        {
            Vector3 position = transform.position;
            position.z = z;
            transform.position = position;
        }

        public static void SetLocalPositionY(this Transform transform, float y)
        {
            Vector3 position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        public static void SetLocalScaleX(this Transform transform, float x)
        {
            Vector3 scale = transform.localScale;
            scale.x = x;
            transform.localScale = scale;
        }

        public static void SetLocalScaleY(this Transform transform, float y)
        {
            Vector3 scale = transform.localScale;
            scale.y = y;
            transform.localScale = scale;
        }
    }
}
