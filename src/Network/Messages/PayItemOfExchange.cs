/*
 * Holds one cost line of an exchange, an item id and an unsigned count, written and read in that
 * order through MessageSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A cost of an equipment exchange.
    /// </summary>
    public class PayItemOfExchange : SerializeAble
    {
        public int m_item;
        public uint m_number;

        public override int Serialize(BinaryWriter writer)
        {
            // The return value is how far the stream position moved, so it follows
            // MessageSerializer's encodings rather than a size fixed here.
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_item);
            MessageSerializer.Write_UInt32(writer, m_number);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_item = MessageSerializer.Read_Int32(reader);
            m_number = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
