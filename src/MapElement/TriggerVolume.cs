using System;
using UnityEngine;
using Network.Messages;

namespace MapElement
{
    /// <summary>
    /// Base for trigger shapes. The hit tests read the wrapped collider, so it must not be null
    /// when they are called.
    /// </summary>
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

        public Bounds bounds { get { return m_collider.bounds; } }

        public override Collider GetCollider()
        {
            return m_collider;
        }
        public override bool Intersect(Vector3 point)
        {
			// Uses the collider's world-space bounds. Points on a face count as inside.
			Bounds bounds = this.bounds;

            if (point.x < bounds.min.x) return false;
            if (point.y < bounds.min.y) return false;
            if (point.z < bounds.min.z) return false;

            if (point.x > bounds.max.x) return false;
            if (point.y > bounds.max.y) return false;
            if (point.z > bounds.max.z) return false;

            return true;
        }

        public override bool Intersect(Bounds bounds)
        {
            return this.bounds.Intersects(bounds);
        }

        public TriggerBox(BoxCollider collider) : base(VolumeType.Box)
        {
            m_collider = collider;
        }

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

        public Vector3 center { get { return m_collider.center; } }
        public float radius { get { return m_collider.radius; } }

        public override Collider GetCollider()
        {
            return m_collider;
        }
        public override bool Intersect(Vector3 point)
        {
            // center is the collider's local center and is not moved by the transform, unlike the
            // gizmo drawing below.
            float distancesqr = (point - center).sqrMagnitude;
            return distancesqr <= (radius * radius);
        }
        public override bool Intersect(Bounds bounds)
        {
            // Approximate sphere-box test. The direction is scaled so its largest component is 1,
            // then multiplied by half the box extents, which is added to the radius as the box's
            // reach toward the sphere.
            Vector3 dir = center - bounds.center;
            float dirLen = dir.magnitude;
            dir.Normalize();

            if (dir.x >= dir.y && dir.x >= dir.z)
            {
                dir /= dir.x;
            }
            else if (dir.y >= dir.x && dir.y >= dir.z)
            {
                dir /= dir.y;
            }
            else
            {
                dir /= dir.z;
            }

            Vector3 extent = bounds.extents * 0.5f;

            dir.x = dir.x * extent.x;
            dir.y = dir.y * extent.y;
            dir.z = dir.z * extent.z;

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
                Gizmos.DrawWireSphere(transform.TransformPoint(m_collider.center), m_collider.radius);
            }
        }
    }

}
