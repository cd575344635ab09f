using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A seven-day target condition and its arguments.
    /// </summary>
    public class SevenDayAimUpdate : SerializeAble
    {
        public List<int> m_args;
        public int m_type;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.WriteList_Int32(writer, m_args);
            MessageSerializer.Write_Int32(writer, m_type);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_args = MessageSerializer.ReadList_Int32(reader);
            m_type = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
