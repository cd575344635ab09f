/*
 * Client request to raise a couple skill group, carrying two UInt32s: first the intimacy to spend,
 * then the group. Serialize and Deserialize handle the two fields in that order and return the
 * bytes moved, 8 for a whole message.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// Asks to raise a couple skill group, spending up to m_closeness of intimacy; GS2U_MarriageSkillUp_Ack answers.
    /// </summary>
    public class U2GS_MarriageSkillUp : BaseMessage
    {
        /// <summary>
        /// NetMessageReg.IdOf falls back to this constant when MessageFactory has no id for the
        /// class.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_MarriageSkillUp;

        public static BaseMessage Create(BinaryReader s)
        {
            U2GS_MarriageSkillUp ret = new U2GS_MarriageSkillUp();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_MarriageSkillUp;
        }

        public uint m_closeness;
        public uint m_group;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            // The reader takes closeness first. Writing the two fields in the other order would
            // swap their values on the other side.
            MessageSerializer.Write_UInt32(writer, m_closeness);
            MessageSerializer.Write_UInt32(writer, m_group);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_closeness = MessageSerializer.Read_UInt32(reader);
            m_group = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
