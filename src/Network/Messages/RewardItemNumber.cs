/*
 * Pairs a reward item id with its count, both ints, serialized item first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// An item and its count.
    /// </summary>
    public class RewardItemNumber : SerializeAble
    {
        public int m_itemid;
        public int m_number;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // Both fields are Int32, so swapping these writes would still read back without error,
            // but the item and the count would trade places on the other side; the order here and
            // in Deserialize must match.
            MessageSerializer.Write_Int32(writer, m_itemid);
            MessageSerializer.Write_Int32(writer, m_number);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_itemid = MessageSerializer.Read_Int32(reader);
            m_number = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
