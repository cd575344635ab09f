using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A role id and its name.
    /// </summary>
    public class NameTable : SerializeAble
    {
        public ulong m_roleID;
        public string m_name;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_String(writer, m_name);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_name = MessageSerializer.Read_String(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
