using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A sign-in reward item.
    /// </summary>
    public class SignItem : SerializeAble
    {
        public uint m_itemID;
        public uint m_itemNumber;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_itemID);
            MessageSerializer.Write_UInt32(writer, m_itemNumber);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_itemID = MessageSerializer.Read_UInt32(reader);
            m_itemNumber = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
