/*
 * Encodes one attached item as a UInt64 unique id, an Int32 item id and a UInt32 count, sixteen
 * bytes in all. m_itemCount is an alias over the stored count, not a second field.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// An item attached to a mail.
    /// </summary>
    public class MailItem : SerializeAble
    {
        public ulong m_itemUID;
        public int m_itemID;
        public uint m_itemNumber;

        /// <summary>
        /// The same count under the name the mail screen's item list reads.
        /// </summary>
        public uint m_itemCount
        {
            // Both accessors go to m_itemNumber, so a value set through either name is the one
            // Serialize writes.
            get { return m_itemNumber; }
            set { m_itemNumber = value; }
        }

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_itemUID);
            MessageSerializer.Write_Int32(writer, m_itemID);
            // Only m_itemNumber is written; the property adds no bytes to the body.
            MessageSerializer.Write_UInt32(writer, m_itemNumber);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_itemUID = MessageSerializer.Read_UInt64(reader);
            m_itemID = MessageSerializer.Read_Int32(reader);
            m_itemNumber = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
