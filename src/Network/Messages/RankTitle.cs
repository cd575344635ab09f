using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The titles shown on a rank entry.
    /// </summary>
    public class RankTitle : SerializeAble
    {
        public uint m_title1;
        public uint m_title2;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_title1);
            MessageSerializer.Write_UInt32(writer, m_title2);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_title1 = MessageSerializer.Read_UInt32(reader);
            m_title2 = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
