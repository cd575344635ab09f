using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A couple skill of the marriage: the skill group id and the experience gathered in it (its level follows from the experience, NewMarriageManager.GetSkillByGroupIDAndExp).
    /// </summary>
    public class SkillInfoForMarraige : SerializeAble
    {
        public uint m_id;
        public uint m_exp;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_id);
            MessageSerializer.Write_UInt32(writer, m_exp);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long beginPos = reader.BaseStream.Position;
            m_id = MessageSerializer.Read_UInt32(reader);
            m_exp = MessageSerializer.Read_UInt32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
