/*
 * Holds the player's arena standing: rank, fighting capacity, challenges used and allowed, and a
 * price given as a money-type byte plus an amount. Serialize and Deserialize move the six fields
 * in one fixed order through MessageSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// The local player arena state.
    /// </summary>
    public class SelfBattleInfo : SerializeAble
    {
        public uint m_ranksort;
        public uint m_fightingCapacity;
        public int m_cur_ChallengeTimes;
        public int m_max_ChallengeTimes;
        public byte m_moneyType;
        public int m_money;

        public override int Serialize(BinaryWriter writer)
        {
            long beginPos = writer.BaseStream.Position;
            MessageSerializer.Write_UInt32(writer, m_ranksort);
            MessageSerializer.Write_UInt32(writer, m_fightingCapacity);
            MessageSerializer.Write_Int32(writer, m_cur_ChallengeTimes);
            MessageSerializer.Write_Int32(writer, m_max_ChallengeTimes);
            // The money type is a single byte between ints; reading it back with an Int32 reader
            // would misread both it and m_money.
            MessageSerializer.Write_Byte(writer, m_moneyType);
            MessageSerializer.Write_Int32(writer, m_money);
            return (int)(writer.BaseStream.Position - beginPos);
        }

        public override int Deserialize(BinaryReader reader)
        {
            // The returned count lets a caller that is reading a larger message know how far this
            // struct moved the reader.
            long beginPos = reader.BaseStream.Position;
            m_ranksort = MessageSerializer.Read_UInt32(reader);
            m_fightingCapacity = MessageSerializer.Read_UInt32(reader);
            m_cur_ChallengeTimes = MessageSerializer.Read_Int32(reader);
            m_max_ChallengeTimes = MessageSerializer.Read_Int32(reader);
            m_moneyType = MessageSerializer.Read_Byte(reader);
            m_money = MessageSerializer.Read_Int32(reader);
            return (int)(reader.BaseStream.Position - beginPos);
        }
    }
}
