/*
 * Encodes the body of an opened mail in a fixed field order: id, content string, item list, coin
 * list, lock flag, remaining days. The lists go through WriteList_Struct and ReadList_Struct, so
 * each is a UInt16 count followed by each MailItem or MailCoin, encoded by its own Serialize.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The detail of a read mail: its attachments and lock state.
    /// </summary>
    public class MailDetail : SerializeAble
    {
        public ulong m_mailID;
        public string m_mailContent;
        public List<MailItem> m_itemList;
        public List<MailCoin> m_coinList;
        public bool m_isLocked;
        /// <summary>days left before the mail is deleted</summary>
        public int m_remainDay;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_mailID);
            MessageSerializer.Write_String(writer, m_mailContent);
            // A null list is written as a zero count, and a zero count reads back as null, not as
            // an empty list, so code reading m_itemList or m_coinList must allow null.
            MessageSerializer.WriteList_Struct(writer, m_itemList);
            MessageSerializer.WriteList_Struct(writer, m_coinList);
            MessageSerializer.Write_Boolean(writer, m_isLocked);
            MessageSerializer.Write_Int32(writer, m_remainDay);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_mailID = MessageSerializer.Read_UInt64(reader);
            m_mailContent = MessageSerializer.Read_String(reader);
            m_itemList = MessageSerializer.ReadList_Struct<MailItem>(reader);
            m_coinList = MessageSerializer.ReadList_Struct<MailCoin>(reader);
            m_isLocked = MessageSerializer.Read_Boolean(reader);
            m_remainDay = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
