using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Network.Messages
{
    /// <summary>
    /// Anything that travels inside a message body: a message itself or a struct within one.
    /// Serialize writes the fields and Deserialize reads them back in the same order; both return
    /// the number of bytes written or read.
    /// A class that does not override them is written field by field in declaration order
    /// (public instance fields only), with the same encodings MessageSerializer uses, so both ends
    /// of a connection agree on it as long as they share the class.
    /// </summary>
    public abstract class SerializeAble
    {
        public virtual int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            foreach (FieldInfo field in WireFields(GetType()))
            {
                MessageSerializer.Write_Value(writer, field.FieldType, field.GetValue(this));
            }
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public virtual int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            foreach (FieldInfo field in WireFields(GetType()))
            {
                field.SetValue(this, MessageSerializer.Read_Value(reader, field.FieldType));
            }
            return (int)(reader.BaseStream.Position - beginPos);
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_wireFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Public instance fields in declaration order (base class fields first), which is the wire
        /// order of the classes that rely on the default Serialize/Deserialize.
        /// </summary>
        internal static FieldInfo[] WireFields(Type type)
        {
            FieldInfo[] fields;
            lock (s_wireFields)
            {
                if (!s_wireFields.TryGetValue(type, out fields))
                {
                    List<Type> chain = new List<Type>();
                    for (Type t = type; t != null && t != typeof(SerializeAble); t = t.BaseType)
                    {
                        chain.Insert(0, t);
                    }
                    List<FieldInfo> list = new List<FieldInfo>();
                    foreach (Type t in chain)
                    {
                        FieldInfo[] own = t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                        Array.Sort(own, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                        list.AddRange(own);
                    }
                    fields = list.ToArray();
                    s_wireFields[type] = fields;
                }
            }
            return fields;
        }
    }
}
