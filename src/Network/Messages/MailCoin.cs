/*
 * Encodes a mail's money attachment as five bytes: one byte of coin type, then a little-endian
 * UInt32 amount. MailDetail carries a list of these.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// Money attached to a mail.
    /// </summary>
    public class MailCoin : SerializeAble
    {
        public byte m_coinType;
        public uint m_coinNum;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // Field order is the wire order; Deserialize must read in the same order or every
            // later field of the enclosing list shifts.
            MessageSerializer.Write_Byte(writer, m_coinType);
            MessageSerializer.Write_UInt32(writer, m_coinNum);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_coinType = MessageSerializer.Read_Byte(reader);
            m_coinNum = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
