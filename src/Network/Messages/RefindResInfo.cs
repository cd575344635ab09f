/*
 * Carries one resource that can be recovered: an unsigned id and a signed count, in that wire
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A resource that can be found back.
    /// </summary>
    public class RefindResInfo : SerializeAble
    {
        public uint m_id;
        public int m_number;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // The id goes out unsigned and the count signed; Deserialize's Read_UInt32 then
            // Read_Int32 must keep this pairing, or a negative count would come back as a large
            // unsigned value.
            MessageSerializer.Write_UInt32(writer, m_id);
            MessageSerializer.Write_Int32(writer, m_number);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_id = MessageSerializer.Read_UInt32(reader);
            m_number = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
