/*
 * Holds ground-plane shapes for skill target search, each with a CollisionTest overload against a
 * circle. The Sector and Obb constructors normalize their direction, so the tests can use dot
 * products and angles on it directly. Circle pairs compare squared distances, sectors check
 * distance and then angle, and boxes clamp the circle's centre onto the box to find the closest
 * point.
 */
using UnityEngine;

namespace Common
{
    /// <summary>
    /// 2D shapes on the ground plane for skill target search, and their overlap tests with a
    /// body circle.
    /// </summary>
    public static class Math2d
    {
        public struct Circle
        {
            public Vector2 center;
            public float radius;

            public Circle(Vector2 center, float radius)
            {
                this.center = center;
                this.radius = radius;
            }
        }

        /// <summary>
        /// A pie slice: radius from center, halfAngle (radians) either side of direction.
        /// </summary>
        public struct Sector
        {
            public Vector2 center;
            public float radius;
            public Vector2 direction;
            public float halfAngle;

            public Sector(Vector2 center, float radius, Vector2 direction, float halfAngle)
            {
                this.center = center;
                this.radius = radius;
                // A near-zero direction falls back to +y, so the stored direction is unit length
                // and the angle test stays defined.
                this.direction = direction.sqrMagnitude > 1e-12f ? direction.normalized : new Vector2(0f, 1f);
                this.halfAngle = halfAngle;
            }
        }

        /// <summary>
        /// A box from center along axis for length, halfWidth either side of the axis.
        /// </summary>
        public struct Obb
        {
            public Vector2 center;
            public Vector2 axis;
            public float halfWidth;
            public float length;

            public Obb(Vector2 center, Vector2 axis, float halfWidth, float length)
            {
                this.center = center;
                this.axis = axis.sqrMagnitude > 1e-12f ? axis.normalized : new Vector2(0f, 1f);
                this.halfWidth = halfWidth;
                this.length = length;
            }
        }

        public static bool CollisionTest(ref Circle a, ref Circle b)
        {
            // Comparing squared distances avoids a square root; circles that just touch count as
            // overlapping.
            float r = a.radius + b.radius;
            return (a.center - b.center).sqrMagnitude <= r * r;
        }

        public static bool CollisionTest(ref Sector sector, ref Circle circle)
        {
            Vector2 d = circle.center - sector.center;
            float dist = d.magnitude;
            // A circle that covers the sector's centre overlaps it at any angle.
            if (dist <= circle.radius)
            {
                return true;
            }
            if (dist > sector.radius + circle.radius)
            {
                return false;
            }
            // Vector2.Angle gives 0 to 180 degrees; asin(radius / dist) widens the slice by the
            // circle's angular half-width, so radius 1 at distance 2 adds about 0.52 rad.
            float angle = Vector2.Angle(sector.direction, d) * Mathf.Deg2Rad;
            float allowance = Mathf.Asin(Mathf.Clamp01(circle.radius / dist));
            return angle <= sector.halfAngle + allowance;
        }

        public static bool CollisionTest(Obb box, Circle circle)
        {
            Vector2 d = circle.center - box.center;
            Vector2 side = new Vector2(-box.axis.y, box.axis.x);
            // The box runs only forward from center, 0 to length along axis. With axis (0,1),
            // length 4, halfWidth 1 and a circle at (3,2) of radius 1.5, the closest point is
            // (1,2); its squared distance is 4 > 2.25, so there is no hit.
            float along = Mathf.Clamp(Vector2.Dot(d, box.axis), 0f, box.length);
            float across = Mathf.Clamp(Vector2.Dot(d, side), -box.halfWidth, box.halfWidth);
            Vector2 closest = box.center + box.axis * along + side * across;
            return (circle.center - closest).sqrMagnitude <= circle.radius * circle.radius;
        }
    }
}
