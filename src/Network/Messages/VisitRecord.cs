using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A home visit record.
    /// </summary>
    public class VisitRecord : SerializeAble
    {
        public uint m_opParam3;
        public byte m_opType;
        public ulong m_roleID;
        public string m_roleName;
        public uint m_timestamp;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_opParam3);
            MessageSerializer.Write_Byte(writer, m_opType);
            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_String(writer, m_roleName);
            MessageSerializer.Write_UInt32(writer, m_timestamp);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_opParam3 = MessageSerializer.Read_UInt32(reader);
            m_opType = MessageSerializer.Read_Byte(reader);
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_roleName = MessageSerializer.Read_String(reader);
            m_timestamp = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
