/*
 * A small mutable 2D float vector. The operators return new instances and leave their operands
 * unchanged, while normalize changes the vector in place.
 */
using System;

namespace UiCore.Code
{
    class Vector2
    {
        public float x;
        public float y;

        public Vector2() { x = 0.0f; y = 0.0f;  }
        public Vector2(float x, float y) { this.x = x; this.y = y;  }

        public static Vector2 operator -( Vector2 v )
        {
            return new Vector2(-v.x, -v.y);
        }

        public static Vector2 operator -( Vector2 lhs, Vector2 rhs)
        {
            return new Vector2(lhs.x - rhs.x, lhs.y - rhs.y);
        }

        public static Vector2 operator +( Vector2 lhs, Vector2 rhs)
        {
            return new Vector2(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        private float length_squared()
        {
            return x*x + y*y;
        }

        private float length()
        {
            return (float)System.Math.Sqrt(length_squared());
        }

        public void normalize()
        {
            // Divides both parts by the length, so (3, 4) becomes (0.6, 0.8); a zero vector gives
            // 0/0 and both parts become NaN.
            float l = length();
            x /= l;
            y /= l;
        }
    };

}
