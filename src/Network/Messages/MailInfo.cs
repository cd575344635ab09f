/*
 * Encodes one mail header of the mail box list, in the same order both ways: UInt64 id, two
 * UInt16-length UTF-8 strings, two UInt32 times and a one-byte attachment flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The header of one mail in the mail box list.
    /// </summary>
    public class MailInfo : SerializeAble
    {
        public ulong m_mailID;
        public string m_senderName;
        public string m_mailTitle;
        /// <summary>server time the mail was sent</summary>
        public uint m_mailSendTime;
        /// <summary>0 while unread</summary>
        public uint m_mailReadTime;
        public bool m_ishaveAttach;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_mailID);
            // A null sender or title is sent as an empty string and reads back as string.Empty, so
            // a round trip never yields null for these fields.
            MessageSerializer.Write_String(writer, m_senderName);
            MessageSerializer.Write_String(writer, m_mailTitle);
            MessageSerializer.Write_UInt32(writer, m_mailSendTime);
            MessageSerializer.Write_UInt32(writer, m_mailReadTime);
            // Example: id 7, sender "Al", empty title, times 100 and 0, flag true take 8 + 4 + 2 +
            // 4 + 4 + 1 = 23 bytes, the 4 being the two-byte count plus the two letters.
            MessageSerializer.Write_Boolean(writer, m_ishaveAttach);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_mailID = MessageSerializer.Read_UInt64(reader);
            m_senderName = MessageSerializer.Read_String(reader);
            m_mailTitle = MessageSerializer.Read_String(reader);
            m_mailSendTime = MessageSerializer.Read_UInt32(reader);
            m_mailReadTime = MessageSerializer.Read_UInt32(reader);
            m_ishaveAttach = MessageSerializer.Read_Boolean(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
