/*
 * Client request to embed runes: a target id followed by a list of rune unique ids. Create builds
 * an instance straight from a stream, and GetId reports MSG_RuneEmbedOn, so the type can be
 * matched to its id.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// Asks to embed runes (bag uids) on a target (1 the player, else a pet id); GS2U_RuneEmbedOnAck answers.
    /// </summary>
    public class RuneEmbedOn : BaseMessage
    {
        public const MessageType ID = MessageType.MSG_RuneEmbedOn;

        /// <summary>
        /// Reads the body from the stream's current position into a fresh instance and discards the
        /// byte count that Deserialize returns.
        /// </summary>
        public static BaseMessage Create(BinaryReader s)
        {
            RuneEmbedOn ret = new RuneEmbedOn();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_RuneEmbedOn;
        }

        public uint m_targetID;
        public List<ulong> m_runeUIDs;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_targetID);
            // The uids use MessageSerializer's list form, and Deserialize replaces m_runeUIDs with
            // the list that ReadList_UInt64 returns.
            MessageSerializer.WriteList_UInt64(writer, m_runeUIDs);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_targetID = MessageSerializer.Read_UInt32(reader);
            m_runeUIDs = MessageSerializer.ReadList_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
