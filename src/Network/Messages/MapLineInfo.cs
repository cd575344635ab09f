using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// One line (channel) of a map.
    /// </summary>
    public class MapLineInfo : SerializeAble
    {
        public int m_inStates;
        public int m_lineID;
        /// <summary>players on the line</summary>
        public int m_number;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_inStates);
            MessageSerializer.Write_Int32(writer, m_lineID);
            MessageSerializer.Write_Int32(writer, m_number);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_inStates = MessageSerializer.Read_Int32(reader);
            m_lineID = MessageSerializer.Read_Int32(reader);
            m_number = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
