using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The portrait of a role and its MD5.
    /// </summary>
    public class RoleHeadPic : SerializeAble
    {
        public List<byte> m_md5;
        public ulong m_roleID;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.WriteList_Byte(writer, m_md5);
            MessageSerializer.Write_UInt64(writer, m_roleID);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_md5 = MessageSerializer.ReadList_Byte(reader);
            m_roleID = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
