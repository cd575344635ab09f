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
        public uint m_id;
        /// <summary>NoticeInfoType</summary>
        public sbyte m_type;
        /// <summary>0, 1 or 2: where it shows</summary>
        public byte m_pos;
        public string m_content;
        public string m_color;
        public float m_afterSecondStart;
        public float m_interval;
        public float m_duration;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_id);
            MessageSerializer.Write_SByte(writer, m_type);
            MessageSerializer.Write_Byte(writer, m_pos);
            MessageSerializer.Write_String(writer, m_content);
            MessageSerializer.Write_String(writer, m_color);
            MessageSerializer.Write_Single(writer, m_afterSecondStart);
            MessageSerializer.Write_Single(writer, m_interval);
            MessageSerializer.Write_Single(writer, m_duration);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_id = MessageSerializer.Read_UInt32(reader);
            m_type = MessageSerializer.Read_SByte(reader);
            m_pos = MessageSerializer.Read_Byte(reader);
            m_content = MessageSerializer.Read_String(reader);
            m_color = MessageSerializer.Read_String(reader);
            m_afterSecondStart = MessageSerializer.Read_Single(reader);
            m_interval = MessageSerializer.Read_Single(reader);
            m_duration = MessageSerializer.Read_Single(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
