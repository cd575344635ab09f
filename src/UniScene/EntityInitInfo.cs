using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UniScene
{
    /// <summary>
    /// What an entity is created from: its code (unique in the scene), config id, name and
    /// place on the ground (x, z) facing `m_dir` degrees. Built from the server's look info:
    /// the fields of the same names are copied from it.
    /// </summary>
    public class EntityInitInfo
    {
        public ulong m_code;
        public uint m_id;
        public string m_name = string.Empty;
        public float m_x;
        public float m_z;
        public float m_dir;

        public EntityInitInfo()
        {
        }

        public EntityInitInfo(object source)
        {
            CopyFields(source, this);
        }

        /// <summary>Facing direction on the ground plane.</summary>
        public Vector3 GetDirection()
        {
            float rad = m_dir * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(rad), 0, Mathf.Cos(rad));
        }

        /// <summary>
        /// Copies every public field of `source` into the field of the same name of `target`,
        /// converting numbers; fields the source lacks keep their value. The source's m_y (the
        /// server's second ground coordinate) fills m_z when the source has no m_z.
        /// </summary>
        public static void CopyFields(object source, object target)
        {
            if (source == null || target == null) return;
            Type st = source.GetType();
            foreach (FieldInfo tf in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldInfo sf = st.GetField(tf.Name);
                if (sf == null && tf.Name == "m_z") sf = st.GetField("m_y");
                if (sf == null) continue;
                object v = sf.GetValue(source);
                try
                {
                    if (v == null || tf.FieldType.IsAssignableFrom(sf.FieldType))
                        tf.SetValue(target, v);
                    else if (tf.FieldType.IsEnum)
                        tf.SetValue(target, Enum.ToObject(tf.FieldType, Convert.ToInt64(v)));
                    else if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(tf.FieldType))
                        tf.SetValue(target, Convert.ChangeType(v, tf.FieldType));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
