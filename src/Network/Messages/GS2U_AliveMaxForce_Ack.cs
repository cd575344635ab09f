/*
 * Carries one unsigned 32-bit force value from the server, so its body is always four bytes.
 * Create builds an empty instance and fills it through Deserialize. Serialize and Deserialize each
 * return the bytes they moved, taken as the stream position after minus before.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>The answer to U2GS_AliveMaxForce_Request: the highest force among the battle royale's players.</summary>
    public class GS2U_AliveMaxForce_Ack : BaseMessage
    {
        /// <summary>
        /// ID and GetId give the same value; Framing.MessageClass matches a class by what GetId
        /// returns on a default instance.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_AliveMaxForce_Ack;

        public uint m_maxForce;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_AliveMaxForce_Ack ret = new GS2U_AliveMaxForce_Ack();
            ret.Deserialize(s);
            return ret;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_AliveMaxForce_Ack;
        }

        public override int Serialize(BinaryWriter writer)
        {
            // The count comes from BaseStream.Position, so the writer's stream must support
            // Position, as the MemoryStream in BaseMessage.ToBytes does.
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_maxForce);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_maxForce = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
