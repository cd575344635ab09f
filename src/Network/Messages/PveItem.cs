using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A reward item of a PVE result.
    /// </summary>
    public class PveItem : SerializeAble
    {
        public short m_id;
        public short m_num;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int16(writer, m_id);
            MessageSerializer.Write_Int16(writer, m_num);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_id = MessageSerializer.Read_Int16(reader);
            m_num = MessageSerializer.Read_Int16(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
