/*
 * Turns field values into bytes and back over BinaryWriter and BinaryReader. The primitive readers
 * and writers map one to one onto BinaryReader and BinaryWriter calls; strings and lists prefix a
 * UInt16 count; structs hand off to their own Serialize and Deserialize, which call back into
 * these helpers for each field. ReadList and WriteList hold the count logic that every typed list
 * method shares. Read_Value and Write_Value pick an encoding from a Type at run time and recurse
 * for enums, arrays and lists. Nothing on the wire names a field, so every writer must be matched
 * by the reader of the same type, in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Network.Messages
{
    /// <summary>
    /// Encodings of the values found in message bodies (and in the binary map files).
    /// All numbers are little-endian as BinaryWriter writes them. A bool is one byte (0 or 1).
    /// A string is a UInt16 byte count followed by that many UTF-8 bytes. A fixed-size string is
    /// exactly `size` bytes of UTF-8, zero padded, read up to the first zero. A list is a UInt16
    /// element count followed by the elements. A struct (SerializeAble) is its fields as its
    /// Serialize writes them. Vector3 is x, y, z and Quaternion x, y, z, w as Singles.
    /// The ReadList_X/WriteList_X and Read_X/Write_X of each struct type are in
    /// MessageSerializer.Structs.cs.
    /// </summary>
    public static partial class MessageSerializer
    {
        /// <summary>
        /// Any nonzero byte reads as true, while Write_Boolean writes only 0 or 1.
        /// </summary>
        public static bool Read_Boolean(BinaryReader reader) { return reader.ReadByte() != 0; }
        public static byte Read_Byte(BinaryReader reader) { return reader.ReadByte(); }
        public static sbyte Read_SByte(BinaryReader reader) { return reader.ReadSByte(); }
        public static short Read_Int16(BinaryReader reader) { return reader.ReadInt16(); }
        public static ushort Read_UInt16(BinaryReader reader) { return reader.ReadUInt16(); }
        public static int Read_Int32(BinaryReader reader) { return reader.ReadInt32(); }
        public static uint Read_UInt32(BinaryReader reader) { return reader.ReadUInt32(); }
        public static long Read_Int64(BinaryReader reader) { return reader.ReadInt64(); }
        public static ulong Read_UInt64(BinaryReader reader) { return reader.ReadUInt64(); }
        /// <summary>
        /// Single and Double are the four- and eight-byte IEEE 754 forms that BinaryReader reads.
        /// </summary>
        public static float Read_Single(BinaryReader reader) { return reader.ReadSingle(); }
        public static double Read_Double(BinaryReader reader) { return reader.ReadDouble(); }

        public static void Write_Boolean(BinaryWriter writer, bool value) { writer.Write((byte)(value ? 1 : 0)); }
        public static void Write_Byte(BinaryWriter writer, byte value) { writer.Write(value); }
        public static void Write_SByte(BinaryWriter writer, sbyte value) { writer.Write(value); }
        public static void Write_Int16(BinaryWriter writer, short value) { writer.Write(value); }
        public static void Write_UInt16(BinaryWriter writer, ushort value) { writer.Write(value); }
        public static void Write_Int32(BinaryWriter writer, int value) { writer.Write(value); }
        public static void Write_UInt32(BinaryWriter writer, uint value) { writer.Write(value); }
        public static void Write_Int64(BinaryWriter writer, long value) { writer.Write(value); }
        public static void Write_UInt64(BinaryWriter writer, ulong value) { writer.Write(value); }
        public static void Write_Single(BinaryWriter writer, float value) { writer.Write(value); }
        public static void Write_Double(BinaryWriter writer, double value) { writer.Write(value); }

        public static string Read_String(BinaryReader reader)
        {
            // The count is in bytes, not characters: "é" is one character but counts as 2 UTF-8
            // bytes.
            ushort length = reader.ReadUInt16();
            if (length == 0)
            {
                return string.Empty;
            }
            // ReadBytes returns a shorter array at the end of the stream instead of throwing, so
            // the length check is what turns a cut string into an EndOfStreamException.
            byte[] bytes = reader.ReadBytes(length);
            if (bytes.Length < length)
            {
                throw new EndOfStreamException("string of " + length + " bytes cut short");
            }
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// A null string is written as an empty one.
        /// </summary>
        public static void Write_String(BinaryWriter writer, string value)
        {
            // The limit applies to the encoded bytes: 30000 characters of three UTF-8 bytes each
            // make 90000 bytes and throw, though 30000 is below 65535.
            byte[] bytes = string.IsNullOrEmpty(value) ? new byte[0] : Encoding.UTF8.GetBytes(value);
            if (bytes.Length > ushort.MaxValue)
            {
                throw new ArgumentException("string longer than " + ushort.MaxValue + " bytes");
            }
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes);
        }

        public static string Read_StringFixSize(BinaryReader reader, int size)
        {
            // The whole field is consumed even when the text ends early, so the next field starts
            // at a fixed offset.
            byte[] bytes = reader.ReadBytes(size);
            if (bytes.Length < size)
            {
                throw new EndOfStreamException("fixed string of " + size + " bytes cut short");
            }
            // With size 8 and the bytes 'A', 'B', 0, 'C', 0, 0, 0, 0 the result is "AB"; anything
            // after the first zero is dropped. With no zero at all, all size bytes are decoded.
            int end = Array.IndexOf(bytes, (byte)0);
            if (end < 0)
            {
                end = bytes.Length;
            }
            return Encoding.UTF8.GetString(bytes, 0, end);
        }

        /// <summary>
        /// Writes exactly size bytes: the UTF-8 text cut to fit, then zeros.
        /// </summary>
        public static void Write_StringFixSize(BinaryWriter writer, string value, int size)
        {
            // The buffer starts zeroed, so whatever the text leaves is padding: "ABC" with size 5
            // gives A, B, C, 0, 0, and with size 2 gives A, B.
            byte[] buffer = new byte[size];
            if (!string.IsNullOrEmpty(value))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                Array.Copy(bytes, buffer, Math.Min(bytes.Length, size));
            }
            writer.Write(buffer);
        }

        /// <summary>
        /// The three Singles are read x, y, z, twelve bytes in all, matching Write_Vector3.
        /// </summary>
        public static Vector3 Read_Vector3(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        public static void Write_Vector3(BinaryWriter writer, Vector3 value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        /// <summary>
        /// Vector2 is eight bytes, x then y. Read_Value and Write_Value have no Vector2 branch, so
        /// it is reached only through these direct calls.
        /// </summary>
        public static Vector2 Read_Vector2(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            return new Vector2(x, y);
        }

        public static void Write_Vector2(BinaryWriter writer, Vector2 value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
        }

        /// <summary>
        /// Reads exactly size raw bytes (no length prefix).
        /// </summary>
        public static byte[] Read_BytesFixSize(BinaryReader reader, int size)
        {
            // As with fixed strings, ReadBytes may return a short array at the end of the stream;
            // the check turns that into an exception.
            byte[] bytes = reader.ReadBytes(size);
            if (bytes.Length < size)
            {
                throw new EndOfStreamException("byte field of " + size + " bytes cut short");
            }
            return bytes;
        }

        /// <summary>
        /// Writes the raw bytes (no length prefix), at most maxSize of them; the reader must know
        /// the count.
        /// </summary>
        public static void Write_BytesFixSize(BinaryWriter writer, byte[] value, int maxSize)
        {
            if (value == null)
            {
                return;
            }
            // An array longer than maxSize is cut to maxSize; a shorter one is written at its own
            // length, with nothing added.
            writer.Write(value, 0, Math.Min(value.Length, maxSize));
        }

        public static Quaternion Read_Quaternion(BinaryReader reader)
        {
            // Sixteen bytes in x, y, z, w order, w last, the order Write_Quaternion uses.
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            float w = reader.ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        public static void Write_Quaternion(BinaryWriter writer, Quaternion value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
            writer.Write(value.w);
        }

        /// <summary>
        /// Each typed list reader passes the matching element reader to ReadList, so all of them
        /// share its count prefix and its null for a zero count.
        /// </summary>
        public static List<bool> ReadList_Boolean(BinaryReader reader) { return ReadList(reader, Read_Boolean); }
        public static List<byte> ReadList_Byte(BinaryReader reader) { return ReadList(reader, Read_Byte); }
        public static List<sbyte> ReadList_SByte(BinaryReader reader) { return ReadList(reader, Read_SByte); }
        public static List<short> ReadList_Int16(BinaryReader reader) { return ReadList(reader, Read_Int16); }
        public static List<ushort> ReadList_UInt16(BinaryReader reader) { return ReadList(reader, Read_UInt16); }
        public static List<int> ReadList_Int32(BinaryReader reader) { return ReadList(reader, Read_Int32); }
        public static List<uint> ReadList_UInt32(BinaryReader reader) { return ReadList(reader, Read_UInt32); }
        public static List<long> ReadList_Int64(BinaryReader reader) { return ReadList(reader, Read_Int64); }
        public static List<ulong> ReadList_UInt64(BinaryReader reader) { return ReadList(reader, Read_UInt64); }
        public static List<float> ReadList_Single(BinaryReader reader) { return ReadList(reader, Read_Single); }
        public static List<double> ReadList_Double(BinaryReader reader) { return ReadList(reader, Read_Double); }
        public static List<string> ReadList_String(BinaryReader reader) { return ReadList(reader, Read_String); }
        public static List<Vector3> ReadList_Vector3(BinaryReader reader) { return ReadList(reader, Read_Vector3); }

        /// <summary>
        /// Each typed list writer pairs with the reader of the same type above; Int32 and UInt32
        /// lists take the same bytes, but their values read differently if the types are swapped.
        /// </summary>
        public static void WriteList_Boolean(BinaryWriter writer, List<bool> list) { WriteList(writer, list, Write_Boolean); }
        public static void WriteList_Byte(BinaryWriter writer, List<byte> list) { WriteList(writer, list, Write_Byte); }
        public static void WriteList_SByte(BinaryWriter writer, List<sbyte> list) { WriteList(writer, list, Write_SByte); }
        public static void WriteList_Int16(BinaryWriter writer, List<short> list) { WriteList(writer, list, Write_Int16); }
        public static void WriteList_UInt16(BinaryWriter writer, List<ushort> list) { WriteList(writer, list, Write_UInt16); }
        public static void WriteList_Int32(BinaryWriter writer, List<int> list) { WriteList(writer, list, Write_Int32); }
        public static void WriteList_UInt32(BinaryWriter writer, List<uint> list) { WriteList(writer, list, Write_UInt32); }
        public static void WriteList_Int64(BinaryWriter writer, List<long> list) { WriteList(writer, list, Write_Int64); }
        public static void WriteList_UInt64(BinaryWriter writer, List<ulong> list) { WriteList(writer, list, Write_UInt64); }
        public static void WriteList_Single(BinaryWriter writer, List<float> list) { WriteList(writer, list, Write_Single); }
        public static void WriteList_Double(BinaryWriter writer, List<double> list) { WriteList(writer, list, Write_Double); }
        public static void WriteList_String(BinaryWriter writer, List<string> list) { WriteList(writer, list, Write_String); }
        public static void WriteList_Vector3(BinaryWriter writer, List<Vector3> list) { WriteList(writer, list, Write_Vector3); }

        /// <summary>
        /// A list is a UInt16 count, then each element. An empty list reads as null: the callers
        /// take a null list for "none".
        /// </summary>
        public static List<T> ReadList<T>(BinaryReader reader, Func<BinaryReader, T> readOne)
        {
            ushort count = reader.ReadUInt16();
            if (count == 0)
            {
                return null;
            }
            // The capacity is set from the count so the list does not grow inside the loop; a
            // count of 3 Int32 values uses 2 + 12 = 14 bytes.
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(readOne(reader));
            }
            return list;
        }

        /// <summary>
        /// A null list is written as an empty one.
        /// </summary>
        public static void WriteList<T>(BinaryWriter writer, IList<T> list, Action<BinaryWriter, T> writeOne)
        {
            // Example: two UInt64 values take 2 + 16 = 18 bytes, and a null list takes only the
            // two zero bytes of the count.
            int count = list == null ? 0 : list.Count;
            // The check runs before any byte is written, so an oversize list throws without
            // leaving a partial count in the stream.
            if (count > ushort.MaxValue)
            {
                throw new ArgumentException("list longer than " + ushort.MaxValue + " elements");
            }
            writer.Write((ushort)count);
            for (int i = 0; i < count; i++)
            {
                writeOne(writer, list[i]);
            }
        }

        public static T Read_Struct<T>(BinaryReader reader) where T : SerializeAble, new()
        {
            // The new() constraint lets each element be built empty and then filled from the
            // stream; ReadList_Struct uses this as its per-element step.
            T value = new T();
            value.Deserialize(reader);
            return value;
        }

        /// <summary>
        /// A null struct is written as a default-constructed one, so the reader stays in step.
        /// </summary>
        public static void Write_Struct<T>(BinaryWriter writer, T value) where T : SerializeAble, new()
        {
            (value ?? new T()).Serialize(writer);
        }

        public static List<T> ReadList_Struct<T>(BinaryReader reader) where T : SerializeAble, new()
        {
            // Read_Struct<T> is the element reader, so each element is a fresh instance decoded by
            // its own Deserialize.
            return ReadList(reader, Read_Struct<T>);
        }

        public static void WriteList_Struct<T>(BinaryWriter writer, IList<T> list) where T : SerializeAble, new()
        {
            // Each element goes through Write_Struct, so a null element inside the list is written
            // as a default-constructed struct and the bytes still match the count.
            WriteList(writer, list, Write_Struct<T>);
        }

        /// <summary>
        /// Reads a value of any supported type, chosen at run time: the primitives, string, enums
        /// (as their underlying integer), Vector3, Quaternion, structs, lists and arrays of those.
        /// </summary>
        public static object Read_Value(BinaryReader reader, Type type)
        {
            if (type.IsEnum)
            {
                // An enum is read as its underlying integer and converted back: an enum over byte
                // takes one byte, an enum over uint takes four.
                return Enum.ToObject(type, Read_Value(reader, Enum.GetUnderlyingType(type)));
            }
            // The branches are tested in order and the first match returns; each uses the
            // fixed-size reader of the same name above.
            if (type == typeof(bool)) return Read_Boolean(reader);
            if (type == typeof(byte)) return Read_Byte(reader);
            if (type == typeof(sbyte)) return Read_SByte(reader);
            if (type == typeof(short)) return Read_Int16(reader);
            if (type == typeof(ushort)) return Read_UInt16(reader);
            if (type == typeof(int)) return Read_Int32(reader);
            if (type == typeof(uint)) return Read_UInt32(reader);
            if (type == typeof(long)) return Read_Int64(reader);
            if (type == typeof(ulong)) return Read_UInt64(reader);
            if (type == typeof(float)) return Read_Single(reader);
            if (type == typeof(double)) return Read_Double(reader);
            if (type == typeof(string)) return Read_String(reader);
            if (type == typeof(Vector3)) return Read_Vector3(reader);
            if (type == typeof(Quaternion)) return Read_Quaternion(reader);
            // Any SerializeAble type is built through the parameterless constructor that
            // Activator.CreateInstance needs, then decodes itself.
            if (typeof(SerializeAble).IsAssignableFrom(type))
            {
                SerializeAble value = (SerializeAble)Activator.CreateInstance(type);
                value.Deserialize(reader);
                return value;
            }
            // Arrays are tested before lists and, unlike lists, a zero count yields an empty array
            // rather than null.
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                ushort count = reader.ReadUInt16();
                Array array = Array.CreateInstance(elementType, count);
                for (int i = 0; i < count; i++)
                {
                    array.SetValue(Read_Value(reader, elementType), i);
                }
                return array;
            }
            // ListElementType also finds List<T> in a base class, so a class derived from
            // List<int> reads as a list of Int32 values.
            Type listElement = ListElementType(type);
            if (listElement != null)
            {
                Type elementType = listElement;
                ushort count = reader.ReadUInt16();
                // A zero count returns null before any list is created, the same rule as ReadList.
                if (count == 0)
                {
                    return null;
                }
                // The requested type itself is instantiated, so a class derived from List<T> comes
                // back as that class; it needs a parameterless constructor.
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    list.Add(Read_Value(reader, elementType));
                }
                return list;
            }
            // Reached for any type no branch above handles, such as Vector2 or a Dictionary.
            throw new NotSupportedException("no wire encoding for " + type.FullName);
        }

        /// <summary>
        /// The element type of List&lt;T&gt; or of a class derived from it; null for other types.
        /// </summary>
        private static Type ListElementType(Type type)
        {
            // The walk stops at object or at a type with no base type, such as an interface, so an
            // interface like IList<T> is not treated as a list.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Writes a value as Read_Value reads it. Null strings, lists and structs are written
        /// empty.
        /// </summary>
        public static void Write_Value(BinaryWriter writer, Type type, object value)
        {
            if (type.IsEnum)
            {
                Type underlying = Enum.GetUnderlyingType(type);
                // Convert.ChangeType gives a boxed value of exactly the underlying type, which the
                // matching primitive branch then unboxes.
                Write_Value(writer, underlying, Convert.ChangeType(value, underlying));
                return;
            }
            // The casts unbox, so value must be boxed as exactly the named type: a boxed int
            // passed with typeof(long) throws InvalidCastException.
            if (type == typeof(bool)) { Write_Boolean(writer, (bool)value); return; }
            if (type == typeof(byte)) { Write_Byte(writer, (byte)value); return; }
            if (type == typeof(sbyte)) { Write_SByte(writer, (sbyte)value); return; }
            if (type == typeof(short)) { Write_Int16(writer, (short)value); return; }
            if (type == typeof(ushort)) { Write_UInt16(writer, (ushort)value); return; }
            if (type == typeof(int)) { Write_Int32(writer, (int)value); return; }
            if (type == typeof(uint)) { Write_UInt32(writer, (uint)value); return; }
            if (type == typeof(long)) { Write_Int64(writer, (long)value); return; }
            if (type == typeof(ulong)) { Write_UInt64(writer, (ulong)value); return; }
            if (type == typeof(float)) { Write_Single(writer, (float)value); return; }
            if (type == typeof(double)) { Write_Double(writer, (double)value); return; }
            if (type == typeof(string)) { Write_String(writer, (string)value); return; }
            if (type == typeof(Vector3)) { Write_Vector3(writer, (Vector3)value); return; }
            if (type == typeof(Quaternion)) { Write_Quaternion(writer, (Quaternion)value); return; }
            if (typeof(SerializeAble).IsAssignableFrom(type))
            {
                // A null struct is replaced by a default-constructed one so the reader still finds
                // every field, as in Write_Struct.
                SerializeAble item = (SerializeAble)(value ?? Activator.CreateInstance(type));
                item.Serialize(writer);
                return;
            }
            // Arrays and lists share one path through IList, and the bytes do not say which of the
            // two was written.
            if (type.IsArray || ListElementType(type) != null)
            {
                Type elementType = type.IsArray ? type.GetElementType() : ListElementType(type);
                IList list = (IList)value;
                // A null array or list writes a zero count, which Read_Value turns back into null
                // for a list but into an empty array for an array.
                int count = list == null ? 0 : list.Count;
                if (count > ushort.MaxValue)
                {
                    throw new ArgumentException("list longer than " + ushort.MaxValue + " elements");
                }
                writer.Write((ushort)count);
                for (int i = 0; i < count; i++)
                {
                    Write_Value(writer, elementType, list[i]);
                }
                return;
            }
            // The types accepted here are the same set Read_Value accepts, so a type with no
            // encoding fails in both directions.
            throw new NotSupportedException("no wire encoding for " + type.FullName);
        }
    }
}
