/*
 * Wraps a single int refine level so it can travel inside a message body as its own element.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The refine level of one equipment position.
    /// </summary>
    public class PlayerEquipLevel : SerializeAble
    {
        public int m_level;

        public override int Serialize(BinaryWriter writer)
        {
            // Position is read before and after the one write, and the difference is the byte
            // count returned; Deserialize mirrors this with the reader.
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Int32(writer, m_level);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_level = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
