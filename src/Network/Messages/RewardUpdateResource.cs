using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The reward of a resource update.
    /// </summary>
    public class RewardUpdateResource : SerializeAble
    {
        public bool m_flag;
        public int m_count;
        public List<RewardItemNumber> m_rewardList;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_Boolean(writer, m_flag);
            MessageSerializer.Write_Int32(writer, m_count);
            MessageSerializer.WriteList_Struct(writer, m_rewardList);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_flag = MessageSerializer.Read_Boolean(reader);
            m_count = MessageSerializer.Read_Int32(reader);
            m_rewardList = MessageSerializer.ReadList_Struct<RewardItemNumber>(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
