/*
 * Carries one map mission object as four fields in a fixed order: the 64-bit code, the int id,
 * then x and y as floats. Serialize and Deserialize walk that same order through
 * MessageSerializer, so changing one without the other misaligns every later field.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>A mission (gather) object of the map: its object code, config id and ground position.</summary>
    public class MissionObjInfo : SerializeAble
    {
        public ulong m_code;

        public int m_id;

        public float m_x;

        public float m_y;

        public override int Serialize(BinaryWriter writer)
        {
            // The start position is kept so the method can return how many bytes this struct took,
            // which needs a stream that reports its Position.
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_code);
            MessageSerializer.Write_Int32(writer, m_id);
            MessageSerializer.Write_Single(writer, m_x);
            MessageSerializer.Write_Single(writer, m_y);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_code = MessageSerializer.Read_UInt64(reader);
            m_id = MessageSerializer.Read_Int32(reader);
            m_x = MessageSerializer.Read_Single(reader);
            m_y = MessageSerializer.Read_Single(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
