/*
 * Describes a trigger region as an abstract shape backed by a collider, with box and sphere forms.
 * Each form answers whether a point or an axis-aligned bounds overlaps the collider's world-space
 * geometry and draws a yellow wire gizmo. The constructor fixes a VolumeType tag that identifies
 * the form. ObjectSerializer maps the nested enum's type name back to this enum when loading.
 */
using System;
using UnityEngine;
using Network.Messages;

namespace MapElement
{
    [System.Serializable]
    public abstract class TriggerVolume
    {
        public enum VolumeType
        {
            None,
            Box,
            Sphere,
        }

        public TriggerVolume.VolumeType m_volumeType = TriggerVolume.VolumeType.None;
        public TriggerVolume.VolumeType volumeType { get { return m_volumeType; } }

        /// <summary>
        /// Draws nothing by default; subclasses draw their own shape.
        /// </summary>
        public virtual void DrawGizmos(Transform transform)
        {
        }

        public abstract bool Intersect(Vector3 point);
        public abstract bool Intersect(Bounds bounds);

        public abstract Collider GetCollider();

        public TriggerVolume(VolumeType type)
        {
            m_volumeType = type;
        }
    }

    [System.Serializable]
    public class TriggerBox : TriggerVolume
    {
        BoxCollider m_collider = null;

        /// <summary>
        /// The collider's world-space axis-aligned bounds. The point test is inclusive on the
        /// faces: with min (0,0,0) and max (2,2,2), the point (2,1,1) is inside and (2.1,1,1) is
        /// not.
        /// </summary>
        public Bounds bounds { get { return m_collider.bounds; } }

        public override Collider GetCollider()
        {
            return m_collider;
        }
        public override bool Intersect(Vector3 point)
        {
			Bounds bounds = this.bounds;

            if (point.x < bounds.min.x) return false;
            if (point.y < bounds.min.y) return false;
            if (point.z < bounds.min.z) return false;

            if (point.x > bounds.max.x) return false;
            if (point.y > bounds.max.y) return false;
            if (point.z > bounds.max.z) return false;

            return true;
        }

        /// <summary>
        /// Plain axis-aligned overlap between the collider bounds and the given bounds.
        /// </summary>
        public override bool Intersect(Bounds bounds)
        {
            return this.bounds.Intersects(bounds);
        }

        public TriggerBox(BoxCollider collider) : base(VolumeType.Box)
        {
            m_collider = collider;
        }

        /// <summary>
        /// Draws an axis-aligned wire cube at the collider center mapped through the given
        /// transform, using the collider's size unchanged.
        /// </summary>
        public override void DrawGizmos(Transform transform)
        {
            if (m_collider != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireCube(transform.TransformPoint(m_collider.center), m_collider.size);
            }
        }
    }

    [System.Serializable]
    public class TriggerSphere : TriggerVolume
    {
        SphereCollider m_collider = null;

        public Vector3 center { get { return m_collider.transform.TransformPoint(m_collider.center); } }
        /// <summary>
        /// Scales the collider radius by the largest absolute axis of lossyScale: radius 0.5 with
        /// scale (1,3,-2) gives 1.5.
        /// </summary>
        public float radius { get { Vector3 s = m_collider.transform.lossyScale; return m_collider.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        public override Collider GetCollider()
        {
            return m_collider;
        }
        public override bool Intersect(Vector3 point)
        {
            // center and radius are the collider's world-space center and scaled radius, matching
            // the world-space bounds used by TriggerBox.
            float distancesqr = (point - center).sqrMagnitude;
            return distancesqr <= (radius * radius);
        }
        public override bool Intersect(Bounds bounds)
        {
            // Approximate sphere-box test. The direction is scaled so its largest absolute component is 1,
            // then multiplied by the box extents, which is added to the radius as the box's
            // reach toward the sphere.
            Vector3 dir = center - bounds.center;
            float dirLen = dir.magnitude;
            // Coinciding centers count as overlapping. This also keeps the later division by the
            // largest component away from zero.
            if (dirLen <= Vector3.kEpsilon) return true;
            dir.Normalize();
            float ax = Mathf.Abs(dir.x), ay = Mathf.Abs(dir.y), az = Mathf.Abs(dir.z);

            if (ax >= ay && ax >= az)
            {
                dir /= ax;
            }
            else if (ay >= ax && ay >= az)
            {
                dir /= ay;
            }
            else
            {
                dir /= az;
            }

            Vector3 extent = bounds.extents;

            dir.x = dir.x * extent.x;
            dir.y = dir.y * extent.y;
            dir.z = dir.z * extent.z;

            // Example: a box with extents (1,1,1) at the origin and a sphere centered at (3,0,0).
            // The direction becomes (1,0,0) with reach 1, so radius 2 gives 3 ≤ 3, which is true,
            // and radius 1.5 gives false. A diagonal center (2,2,0) gives reach about 1.414.
            return dirLen <= (radius + dir.magnitude);
        }

        public TriggerSphere(SphereCollider collider)
            : base(VolumeType.Sphere)
        {
            m_collider = collider;
        }

        public override void DrawGizmos(Transform transform)
        {
            if (m_collider != null)
            {
                Gizmos.color = Color.yellow;
                // Draws the wire sphere with the unscaled collider radius at the center mapped
                // through the given transform.
                Gizmos.DrawWireSphere(transform.TransformPoint(m_collider.center), m_collider.radius);
            }
        }
    }

}
