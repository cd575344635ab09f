using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A daily counter of the player.
    /// </summary>
    public class PlayerDailyCount : SerializeAble
    {
        public uint m_dailyID;
        public uint m_dailyType;
        public uint m_dailyValue;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_dailyID);
            MessageSerializer.Write_UInt32(writer, m_dailyType);
            MessageSerializer.Write_UInt32(writer, m_dailyValue);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_dailyID = MessageSerializer.Read_UInt32(reader);
            m_dailyType = MessageSerializer.Read_UInt32(reader);
            m_dailyValue = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
