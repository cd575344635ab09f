using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A server notice (marquee).
    /// </summary>
    public class NoticeInfo : SerializeAble
    {
        public int m_content;
        public float m_afterSecondStart;
        public string m_color;
        public float m_duration;
        public uint m_id;
        public float m_interval;
        /// <summary>0, 1 or 2: where it shows</summary>
        public byte m_pos;
        /// <summary>NoticeInfoType</summary>
        public sbyte m_type;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_content);
            MessageSerializer.Write_Single(writer, m_afterSecondStart);
            MessageSerializer.Write_String(writer, m_color);
            MessageSerializer.Write_Single(writer, m_duration);
            MessageSerializer.Write_UInt32(writer, m_id);
            MessageSerializer.Write_Single(writer, m_interval);
            MessageSerializer.Write_Byte(writer, m_pos);
            MessageSerializer.Write_SByte(writer, m_type);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_content = MessageSerializer.Read_Int32(reader);
            m_afterSecondStart = MessageSerializer.Read_Single(reader);
            m_color = MessageSerializer.Read_String(reader);
            m_duration = MessageSerializer.Read_Single(reader);
            m_id = MessageSerializer.Read_UInt32(reader);
            m_interval = MessageSerializer.Read_Single(reader);
            m_pos = MessageSerializer.Read_Byte(reader);
            m_type = MessageSerializer.Read_SByte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
