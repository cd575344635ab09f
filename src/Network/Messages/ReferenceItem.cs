using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A listing of the same item on the trade market.
    /// </summary>
    public class ReferenceItem : SerializeAble
    {
        public int m_diamond;
        public int m_sellNumber;
        public uint m_itemID;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_diamond);
            MessageSerializer.Write_Int32(writer, m_sellNumber);
            MessageSerializer.Write_UInt32(writer, m_itemID);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_diamond = MessageSerializer.Read_Int32(reader);
            m_sellNumber = MessageSerializer.Read_Int32(reader);
            m_itemID = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
