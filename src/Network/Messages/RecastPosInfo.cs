using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The recast state of an equipment position.
    /// </summary>
    public class RecastPosInfo : SerializeAble
    {
        /// <summary>1-based</summary>
        public byte m_equipPos;
        public uint m_recastVal;
        public List<RecastPropInfo> m_recastInfo;
        public List<RecastPropInfo> m_recastInfo_ext;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Byte(writer, m_equipPos);
            MessageSerializer.Write_UInt32(writer, m_recastVal);
            MessageSerializer.WriteList_Struct(writer, m_recastInfo);
            MessageSerializer.WriteList_Struct(writer, m_recastInfo_ext);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_equipPos = MessageSerializer.Read_Byte(reader);
            m_recastVal = MessageSerializer.Read_UInt32(reader);
            m_recastInfo = MessageSerializer.ReadList_Struct<RecastPropInfo>(reader);
            m_recastInfo_ext = MessageSerializer.ReadList_Struct<RecastPropInfo>(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
