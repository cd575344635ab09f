/*
 * Wraps a list of bytes. Serialize writes the list with MessageSerializer.WriteList_Byte, and
 * Deserialize replaces it with a freshly read list; each returns the number of bytes the stream
 * moved.
 */
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    public class MD5 : SerializeAble
    {
        public List<byte> m_md5;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.WriteList_Byte(writer, m_md5);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_md5 = MessageSerializer.ReadList_Byte(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
