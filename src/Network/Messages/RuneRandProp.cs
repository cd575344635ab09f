using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A random property of a rune: its index on the rune (which recasting picks) and the property.
    /// </summary>
    public class RuneRandProp : SerializeAble
    {
        public uint m_indexNumber;
        public AddProp m_prop;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_indexNumber);
            MessageSerializer.Write_Struct(writer, m_prop);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_indexNumber = MessageSerializer.Read_UInt32(reader);
            m_prop = MessageSerializer.Read_Struct<AddProp>(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
