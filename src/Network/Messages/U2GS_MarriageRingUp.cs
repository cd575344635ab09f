/*
 * Client request carrying one UInt32 amount of intimacy to spend on the ring. Serialize writes
 * that field and Deserialize reads it back, and each returns how far the stream position moved.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// Asks to raise the wedding ring, spending up to m_closeness of intimacy; GS2U_MarriageRingUp_Sync answers.
    /// </summary>
    public class U2GS_MarriageRingUp : BaseMessage
    {
        /// <summary>
        /// NetMessageReg.IdOf falls back to this constant when MessageFactory has no id registered
        /// for the class.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_MarriageRingUp;

        /// <summary>
        /// Builds an empty message and fills it from the reader's current position.
        /// </summary>
        public static BaseMessage Create(BinaryReader s)
        {
            U2GS_MarriageRingUp ret = new U2GS_MarriageRingUp();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_MarriageRingUp;
        }

        public uint m_closeness;

        public override int Serialize(BinaryWriter writer)
        {
            // The result is the difference between the start and end positions, 4 for the single
            // UInt32, so the stream must report Position.
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_closeness);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_closeness = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
