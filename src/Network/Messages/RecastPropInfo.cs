/*
 * Describes one recast property: the equipment position as a byte, the property index, its current
 * value and its maximum. The four fields go out and come back in exactly that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A recast property of an equipment position.
    /// </summary>
    public class RecastPropInfo : SerializeAble
    {
        public byte m_pos;
        public uint m_propIndex;
        public int m_propValue;
        public int m_propValMax;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // m_pos is a single byte, so it only holds 0 to 255; it is written first and must be
            // read first, or the index and both values shift.
            MessageSerializer.Write_Byte(writer, m_pos);
            MessageSerializer.Write_UInt32(writer, m_propIndex);
            MessageSerializer.Write_Int32(writer, m_propValue);
            MessageSerializer.Write_Int32(writer, m_propValMax);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_pos = MessageSerializer.Read_Byte(reader);
            m_propIndex = MessageSerializer.Read_UInt32(reader);
            m_propValue = MessageSerializer.Read_Int32(reader);
            m_propValMax = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
