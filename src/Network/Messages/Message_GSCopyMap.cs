/*
 * Describes the binary layout of the dungeon-related messages and the nested records they carry.
 * Each message class names its MessageType twice, as the const ID and through GetId, and the two
 * give the same value. Classes that build outgoing data implement Serialize. Classes that decode
 * incoming data implement Deserialize plus a static Create that makes an instance and fills it,
 * and a few do both. Every Serialize and Deserialize walks its fields in a fixed order through
 * MessageSerializer helpers, notes the stream position first and returns how far it moved, so the
 * field order written here is the wire format.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Network.Messages
{
    /// <summary>
    /// 通知玩家公会副本开放时间有变更
    /// </summary>
    public class GS2U_SendGuildCopyOpenTime : BaseMessage
    {
        /// <summary>
        /// Same enum value GetId returns, so callers can refer to this message type without an
        /// instance.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_SendGuildCopyOpenTime;
        /// <summary>
        /// 副本开启时间
        /// </summary>
        public UInt64 m_time;

        /// <summary>
        /// Factory for incoming data: it makes an empty message, lets Deserialize fill m_time from
        /// the reader and hands it back typed as BaseMessage. The byte count Deserialize returns is
        /// dropped, so a caller that needs it must call Deserialize itself.
        /// </summary>
        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_SendGuildCopyOpenTime msg = new GS2U_SendGuildCopyOpenTime();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_SendGuildCopyOpenTime;
        }

        /// <summary>
        /// Reads one UInt64 and reports the bytes consumed as the change in BaseStream.Position, so
        /// the reader's stream must support getting Position.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            // Taken before any read so the difference at the end counts only this message's bytes,
            // not anything already consumed from the same stream.
            long start = reader.BaseStream.Position;

            m_time = MessageSerializer.Read_UInt64(reader);

            // The long difference is narrowed to int for the return value.
            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 激活公会副本的消息
    /// </summary>
    public class ActiveGuildCopy : BaseMessage
    {
        /// <summary>
        /// Unlike most neighbours this class has both Serialize and Deserialize plus Create, so the
        /// same single UInt32 layout is used whether this side builds the message or decodes it.
        /// </summary>
        public const MessageType ID = MessageType.MSG_ActiveGuildCopy;
        /// <summary>
        /// 激活的副本地图ID
        /// </summary>
        public UInt32 m_mapID;

        /// <summary>
        /// Same factory pattern as the other incoming messages: new instance, Deserialize from s,
        /// return as BaseMessage.
        /// </summary>
        public static BaseMessage Create(BinaryReader s)
        {
            ActiveGuildCopy msg = new ActiveGuildCopy();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_ActiveGuildCopy;
        }

        /// <summary>
        /// Writes only m_mapID, and Deserialize below reads the same single field, so any field
        /// added later must go into both methods at the same position.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_mapID);

            return (int)(writer.BaseStream.Position - start);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt32(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 请求进入公会副本
    /// </summary>
    public class U2GS_EnterGuildCopy : BaseMessage
    {
        /// <summary>
        /// Outgoing only: there is no Create or Deserialize, so this type is not built from a
        /// reader in this file.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_EnterGuildCopy;
        /// <summary>
        /// 地图ID
        /// </summary>
        public UInt32 m_mapID;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_EnterGuildCopy;
        }

        /// <summary>
        /// The map ID goes out as UInt32 here, while several later requests carry theirs as UInt16.
        /// The width is part of the byte layout the receiver reads, so changing a field type
        /// changes what is sent.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_mapID);

            return (int)(writer.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 通知玩家公会副本开放
    /// </summary>
    public class GS2U_IsGuildCopyOpen : BaseMessage
    {
        /// <summary>
        /// Incoming only, with a bool followed by a UInt64.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_IsGuildCopyOpen;
        /// <summary>
        /// 标记位
        /// </summary>
        public bool m_flag;
        /// <summary>
        /// 开放时间
        /// </summary>
        public UInt64 m_time;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_IsGuildCopyOpen msg = new GS2U_IsGuildCopyOpen();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_IsGuildCopyOpen;
        }

        /// <summary>
        /// Returns the combined size of both fields, measured as the stream position moved by the
        /// two reads.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            // The flag is read before the time and must follow the sender's order, since each read
            // starts where the previous one stopped.
            m_flag = MessageSerializer.Read_Boolean(reader);
            m_time = MessageSerializer.Read_UInt64(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class U2GS_RequestAutoDeal : BaseMessage
    {
        /// <summary>
        /// Outgoing only, with a single UInt16 map ID as the whole payload.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_RequestAutoDeal;
        public UInt16 m_mapID;


        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_RequestAutoDeal;
        }

        /// <summary>
        /// System.IO.BinaryWriter is the same type as the BinaryWriter imported at the top; only
        /// the spelling differs from the other overrides.
        /// </summary>
        public override int Serialize(System.IO.BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt16(writer, m_mapID);

            return (int)(writer.BaseStream.Position - start);
        }

    }

    public class U2GS_GoonCopyMap : BaseMessage
    {
        /// <summary>
        /// Outgoing only; m_mapID is written as UInt16, matching U2GS_RequestAutoDeal rather than
        /// the UInt32 guild copy requests.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_GoonCopyMap;
        /// <summary>
        /// 哪一种临时副本（暗黑塔、原料副本）
        /// </summary>
        public UInt16 m_mapID;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_GoonCopyMap;
        }

        /// <summary>
        /// Writes the one UInt16 and returns the position difference as the size.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt16(writer, m_mapID);

            return (int)(writer.BaseStream.Position - start);
        }
    }

    public class GS2U_CopySpecialSchedule : BaseMessage
    {
        /// <summary>
        /// Incoming only: two UInt16 values then a UInt64, with no Serialize in this class.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_CopySpecialSchedule;
        //地图ID
        public UInt16 m_mapID;
        //特殊阶段ID
        public UInt16 m_schedule;
        //特殊阶段计数ID,用于Trap
        public UInt64 m_code;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_CopySpecialSchedule msg = new GS2U_CopySpecialSchedule();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_CopySpecialSchedule;
        }

        /// <summary>
        /// Each read continues from where the previous one ended, so the three assignments must
        /// keep the sender's order to land in the right fields.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt16(reader);
            m_schedule = MessageSerializer.Read_UInt16(reader);
            m_code = MessageSerializer.Read_UInt64(reader);
            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 请求原料副本信息
    /// </summary>
    public class U2GS_RequestMaterialInfo : BaseMessage
    {
        /// <summary>
        /// Outgoing only, carrying a UInt16 map ID, the same width that GS2U_MaterialInfo reads as
        /// its first field.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_RequestMaterialInfo;
        public UInt16 m_mapID;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_RequestMaterialInfo;
        }

        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt16(writer, m_mapID);

            return (int)(writer.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// Nested record rather than a message: it has no ID or GetId and is decoded inside messages
    /// through MessageSerializer.Read_towerInfo and ReadList_towerInfo.
    /// </summary>
    public class towerInfo : SerializeAble
    {
        public UInt32 m_dataID;
        public UInt32 m_type;
        public UInt32 m_level;

        /// <summary>
        /// Writes dataID, type and level in that order; Deserialize below reads the same three
        /// fields in the same order, so the two methods are mirror images and must be changed
        /// together.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_dataID);
            MessageSerializer.Write_UInt32(writer, m_type);
            MessageSerializer.Write_UInt32(writer, m_level);

            return (int)(writer.BaseStream.Position - start);
        }

        /// <summary>
        /// Fills all three UInt32 fields from the reader and returns the bytes consumed.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_dataID = MessageSerializer.Read_UInt32(reader);
            m_type = MessageSerializer.Read_UInt32(reader);
            m_level = MessageSerializer.Read_UInt32(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class chapterInfo : SerializeAble
    {
        /// <summary>
        /// Shared record read by both GS2U_MaterialInfo and GS2U_ChapterInfo through
        /// Read_chapterInfo, so a layout change here changes both messages at once.
        /// </summary>
        public UInt32 m_nextChapterSeconds;
        public UInt16 m_headCount;
        public UInt16 m_maxChapter;
        public UInt16 m_curChapter;
        public UInt16 m_curChapterMonsterMax;
        public UInt16 m_curChapterMonsterKilled;
        public UInt16 m_mapMonterMax;
        public UInt32 m_materialVal;

        /// <summary>
        /// Eight fields in a fixed order: one UInt32, six UInt16 values, then another UInt32.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_nextChapterSeconds);
            MessageSerializer.Write_UInt16(writer, m_headCount);
            MessageSerializer.Write_UInt16(writer, m_maxChapter);
            MessageSerializer.Write_UInt16(writer, m_curChapter);
            MessageSerializer.Write_UInt16(writer, m_curChapterMonsterMax);
            MessageSerializer.Write_UInt16(writer, m_curChapterMonsterKilled);
            MessageSerializer.Write_UInt16(writer, m_mapMonterMax);
            MessageSerializer.Write_UInt32(writer, m_materialVal);

            return (int)(writer.BaseStream.Position - start);
        }

        /// <summary>
        /// Reads the same eight fields in the same order as Serialize; moving one line here without
        /// moving its partner above shifts every later field.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_nextChapterSeconds = MessageSerializer.Read_UInt32(reader);
            m_headCount = MessageSerializer.Read_UInt16(reader);
            m_maxChapter = MessageSerializer.Read_UInt16(reader);
            m_curChapter = MessageSerializer.Read_UInt16(reader);
            m_curChapterMonsterMax = MessageSerializer.Read_UInt16(reader);
            m_curChapterMonsterKilled = MessageSerializer.Read_UInt16(reader);
            m_mapMonterMax = MessageSerializer.Read_UInt16(reader);
            m_materialVal = MessageSerializer.Read_UInt32(reader);


            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 服务器返回副本信息
    /// </summary>
    public class GS2U_MaterialInfo : BaseMessage
    {
        /// <summary>
        /// Incoming only; the map ID and remaining seconds come first, followed by a nested record
        /// and a list.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_MaterialInfo;
        public UInt16 m_mapID;
        public UInt32 m_leftSeconds;
        public chapterInfo m_chapter;
        public List<towerInfo> m_towerList;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_MaterialInfo msg = new GS2U_MaterialInfo();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_MaterialInfo;
        }

        /// <summary>
        /// Reads the scalars, then the embedded chapterInfo, then the tower list. The nested
        /// helpers consume their bytes from the same reader, so the returned count covers the whole
        /// message including every tower entry.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt16(reader);
            m_leftSeconds = MessageSerializer.Read_UInt32(reader);
            // m_chapter is replaced by the record the helper returns; it is not filled in place.
            m_chapter = MessageSerializer.Read_chapterInfo(reader);
            // m_towerList is replaced by the list the helper returns, so any earlier list on this
            // instance is dropped.
            m_towerList = MessageSerializer.ReadList_towerInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class GS2U_ChapterInfo : BaseMessage
    {
        /// <summary>
        /// Carries only a chapterInfo, the same record embedded in GS2U_MaterialInfo, with no map
        /// ID, time or tower list.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_ChapterInfo;
        public chapterInfo m_chapter;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_ChapterInfo msg = new GS2U_ChapterInfo();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_ChapterInfo;
        }

        /// <summary>
        /// The returned size is exactly the bytes Read_chapterInfo consumed, since nothing else is
        /// read.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_chapter = MessageSerializer.Read_chapterInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class U2GS_UpTower : BaseMessage
    {
        /// <summary>
        /// Outgoing only; dataID and type are the first two fields of towerInfo with the same
        /// UInt32 widths, sent as two plain values without level.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_UpTower;
        public UInt32 m_dataID;
        public UInt32 m_type;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_UpTower;
        }

        /// <summary>
        /// Writes dataID before type; the receiver decodes them in this order.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_dataID);
            MessageSerializer.Write_UInt32(writer, m_type);

            return (int)(writer.BaseStream.Position - start);
        }


    }

    public class GS2U_TowerInfo : BaseMessage
    {
        /// <summary>
        /// Incoming only, wrapping a single towerInfo read through Read_towerInfo.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_TowerInfo;
        public towerInfo m_info;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_TowerInfo msg = new GS2U_TowerInfo();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_TowerInfo;
        }

        /// <summary>
        /// Returns the bytes taken by the one nested record.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_info = MessageSerializer.Read_towerInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class U2GS_startNextChapter : BaseMessage
    {
        /// <summary>
        /// Request with no fields; the message type alone identifies it.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_startNextChapter;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_startNextChapter;
        }

        /// <summary>
        /// No payload: the position is read twice with nothing written in between, so the method
        /// returns 0.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            return (int)(writer.BaseStream.Position - start);
        }


    }

    public class GS2U_MoneyDungeonInfo : BaseMessage
    {
        /// <summary>
        /// Incoming only; three lists sit between the scalar fields and the trailing byte.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_MoneyDungeonInfo;

        /// <summary>
        /// 副本剩余时间
        /// </summary>
        public UInt32 m_leftSeconds;
        //最大章节数
        public UInt16 m_maxChapter;
        //当前章节
        public UInt16 m_curChapter;
        //怪物列表
        public List<UInt16> m_listMonsterID;
        //怪物最大数量列表
        public List<byte> m_listMonsterCountMax;
        //已杀怪物列表
        public List<byte> m_listMonsterCountKill;
        //当前章节剩余怪物数量
        public byte m_curLeftCount;



        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_MoneyDungeonInfo msg = new GS2U_MoneyDungeonInfo();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_MoneyDungeonInfo;
        }

        /// <summary>
        /// Reads UInt32, two UInt16, three lists and a final byte in that order.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_leftSeconds = MessageSerializer.Read_UInt32(reader);
            m_maxChapter = MessageSerializer.Read_UInt16(reader);
            m_curChapter = MessageSerializer.Read_UInt16(reader);
            // The three lists are read one after another, each by its own ReadList call. Code that
            // pairs entries by index relies on the sender giving them equal lengths, since nothing
            // here compares their counts.
            m_listMonsterID = MessageSerializer.ReadList_UInt16(reader);
            m_listMonsterCountMax = MessageSerializer.ReadList_Byte(reader);
            m_listMonsterCountKill = MessageSerializer.ReadList_Byte(reader);
            // m_curLeftCount comes after the three lists, so it is read correctly only if each
            // list helper consumes exactly the bytes the sender wrote for it.
            m_curLeftCount = MessageSerializer.Read_Byte(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class U2GS_MoneyDungeonNext : BaseMessage
    {
        /// <summary>
        /// Outgoing request with no fields.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_MoneyDungeonNext;

        /// <summary>
        /// Returns the const ID instead of repeating the enum name; both forms give the same value.
        /// </summary>
        public override MessageType GetId()
        {
            return ID;
        }

        /// <summary>
        /// Writes nothing and returns 0.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            return (int)(writer.BaseStream.Position - start);
        }


    }

    public class U2GS_MoneyDungeonGiveup : BaseMessage
    {
        /// <summary>
        /// Outgoing request with no fields, shaped like U2GS_MoneyDungeonNext.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_MoneyDungeonGiveup;

        public override MessageType GetId()
        {
            return ID;
        }

        /// <summary>
        /// Writes nothing and returns 0; only the message type distinguishes this from the other
        /// empty requests.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            return (int)(writer.BaseStream.Position - start);
        }


    }

    public class GS2U_SpiritArea_Tick_Sync : BaseMessage
    {
        /// <summary>
        /// Incoming only: two UInt32 values, two bytes and a bool.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_SpiritArea_Tick_Sync;

        /// <summary>
        /// 剩余时间
        /// </summary>
        public UInt32 m_time;


        /// <summary>
        /// 总时间
        /// </summary>
        public UInt32 m_timeAll;

        /// <summary>
        /// 战斗波数
        /// </summary>				
        public byte m_wave;

        /// <summary>
        /// 0, 战斗中, 1 成功, 2 失败
        /// </summary>
        public byte m_state;

        /// <summary>
        /// 是否增援状态
        /// </summary>
        public bool m_isAssist;



        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_SpiritArea_Tick_Sync msg = new GS2U_SpiritArea_Tick_Sync();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_SpiritArea_Tick_Sync;
        }

        /// <summary>
        /// Decoding makes no range check on m_state or m_wave, so any byte the sender writes is
        /// stored as it arrived.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_time = MessageSerializer.Read_UInt32(reader);
            m_timeAll = MessageSerializer.Read_UInt32(reader);
            m_wave = MessageSerializer.Read_Byte(reader);
            m_state = MessageSerializer.Read_Byte(reader);
            m_isAssist = MessageSerializer.Read_Boolean(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class GS2U_SpiritArea_Wake_Sync : BaseMessage
    {
        /// <summary>
        /// Incoming only, carrying a single UInt32 skill ID.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_SpiritArea_Wake_Sync;
        public UInt32 m_skillID;


        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_SpiritArea_Wake_Sync msg = new GS2U_SpiritArea_Wake_Sync();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_SpiritArea_Wake_Sync;
        }

        /// <summary>
        /// Returns the bytes taken by the one UInt32 read.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_skillID = MessageSerializer.Read_UInt32(reader);


            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 服务器下发副本使用剩余时间
    /// </summary>
    public class GS2U_CopyMapLeftTime : BaseMessage
    {
        /// <summary>
        /// Incoming only: a UInt16 map ID followed by a UInt32 time.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_CopyMapLeftTime;
        /// <summary>
        /// 副本地图ID
        /// </summary>
        public UInt16 m_mapID;

        /// <summary>
        /// 剩余时间;
        /// 
        /// 对玩家来讲，剩余进入时间为0表明玩家离开副本
        /// 
        /// 对守护女神光柱来讲，剩余进入时间是VIP活动的结束时间
        /// </summary>
        public UInt32 m_leftTimeMs;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_CopyMapLeftTime msg = new GS2U_CopyMapLeftTime();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_CopyMapLeftTime;
        }

        /// <summary>
        /// Map ID must be read before the time, matching the sender's order.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt16(reader);
            m_leftTimeMs = MessageSerializer.Read_UInt32(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 客户端结束并收到序列动画消息
    /// </summary>
    public class U2GS_CopyMapSchedulePlayAnimationOver : BaseMessage
    {
        /// <summary>
        /// Outgoing only; it sends back just the animation ID, not the map or schedule that
        /// GS2U_CopyMapSchedulePlayAnimation carries.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_CopyMapSchedulePlayAnimationOver;
        public UInt32 m_animationID;


        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_CopyMapSchedulePlayAnimationOver;
        }

        /// <summary>
        /// Writes the single UInt32 animation ID.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_animationID);

            return (int)(writer.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 服务器下发播放序列动画消息
    /// </summary>
    public class GS2U_CopyMapSchedulePlayAnimation : BaseMessage
    {
        /// <summary>
        /// Incoming only: UInt16 map ID, then UInt32 schedule and animation ID.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_CopyMapSchedulePlayAnimation;
        public UInt16 m_mapID;
        public UInt32 m_schedule;
        public UInt32 m_animationID;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_CopyMapSchedulePlayAnimation msg = new GS2U_CopyMapSchedulePlayAnimation();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_CopyMapSchedulePlayAnimation;
        }

        /// <summary>
        /// Reads map ID, schedule and animation ID in that order; the animation ID read here is the
        /// value U2GS_CopyMapSchedulePlayAnimationOver has a field for.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt16(reader);
            m_schedule = MessageSerializer.Read_UInt32(reader);
            m_animationID = MessageSerializer.Read_UInt32(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 客户端结束并收到剧情对白消息
    /// </summary>
    public class U2GS_CopyMapSchedulePlayCharacterOver : BaseMessage
    {
        /// <summary>
        /// Outgoing only; m_schedule is UInt32, the same width as m_schedule in
        /// GS2U_CopyMapSchedulePlayCharacter.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_CopyMapSchedulePlayCharacterOver;
        public UInt32 m_schedule;


        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_CopyMapSchedulePlayCharacterOver;
        }

        /// <summary>
        /// Writes the single UInt32 schedule value.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_schedule);

            return (int)(writer.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// 服务器下发播放剧情对白消息
    /// </summary>
    public class GS2U_CopyMapSchedulePlayCharacter : BaseMessage
    {
        /// <summary>
        /// Incoming only, ending in a list of UInt32 IDs.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_CopyMapSchedulePlayCharacter;
        public UInt16 m_mapID;
        public UInt32 m_schedule;
        public List<UInt32> m_characterIDs;
        /// <summary>
        /// GetId is declared before Create here; member order in the class has no effect on the
        /// layout, which depends only on the sequence inside Deserialize.
        /// </summary>
        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_CopyMapSchedulePlayCharacter;
        }

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_CopyMapSchedulePlayCharacter msg = new GS2U_CopyMapSchedulePlayCharacter();
            msg.Deserialize(s);
            return msg;
        }

        /// <summary>
        /// Reads the map ID and schedule before the list; the list comes last, so its length read
        /// by the helper decides where this message ends.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt16(reader);
            m_schedule = MessageSerializer.Read_UInt32(reader);
            m_characterIDs = MessageSerializer.ReadList_UInt32(reader);
            return (int)(reader.BaseStream.Position - start);
        }
    }
    
	public class U2GS2U_CopyMapScheduleShow2 : BaseMessage
    {
        /// <summary>
        /// Has both Serialize and Deserialize plus Create, so the same five-field layout is used
        /// whether this side sends or decodes it.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS2U_CopyMapScheduleShow2;

        //地图ID
        public UInt16 m_mapID;

        public UInt16 m_show2ID;

        public UInt64 m_groupID;

        public UInt32 m_scheduleID;

        public bool m_isInit;

        public static BaseMessage Create(BinaryReader s)
        {
            U2GS2U_CopyMapScheduleShow2 msg = new U2GS2U_CopyMapScheduleShow2();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS2U_CopyMapScheduleShow2;
        }


        /// <summary>
        /// Writes UInt16, UInt16, UInt64, UInt32 and bool in that order. Deserialize below reads
        /// the same sequence, so the two methods must change together.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt16(writer, m_mapID);
            MessageSerializer.Write_UInt16(writer, m_show2ID);
            MessageSerializer.Write_UInt64(writer, m_groupID);
            MessageSerializer.Write_UInt32(writer, m_scheduleID);
            MessageSerializer.Write_Boolean(writer, m_isInit);
            return (int)(writer.BaseStream.Position - start);
        }

        /// <summary>
        /// Mirror of Serialize: each field is read in the position it was written.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_mapID = MessageSerializer.Read_UInt16(reader);
            m_show2ID = MessageSerializer.Read_UInt16(reader);
            m_groupID = MessageSerializer.Read_UInt64(reader);
            m_scheduleID = MessageSerializer.Read_UInt32(reader);
            m_isInit = MessageSerializer.Read_Boolean(reader);
            return (int)(reader.BaseStream.Position - start);
        }

    }

    public class U2GS_QueryDevilCopyMapStarList : BaseMessage
    {
        /// <summary>
        /// Outgoing request with no fields; GS2U_DevilCopyMapStarList reads a list of
        /// DevilCopyMapStarInfo.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_QueryDevilCopyMapStarList;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_QueryDevilCopyMapStarList;
        }

        /// <summary>
        /// Writes nothing and returns 0.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            return (int)(writer.BaseStream.Position - start);
        }
    }

    /// <summary>
    /// Nested record read both as a list entry in GS2U_DevilCopyMapStarList and as the single
    /// record in GS2U_UpdateDevilCopyMapStar, so its layout is shared by both messages.
    /// </summary>
    public class DevilCopyMapStarInfo : SerializeAble
    {
        public UInt32 m_instanceGroup;
        public UInt16 m_star;

        /// <summary>
        /// UInt32 group then UInt16 star; Deserialize reads them in the same order.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_instanceGroup);
            MessageSerializer.Write_UInt16(writer, m_star);

            return (int)(writer.BaseStream.Position - start);
        }

        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_instanceGroup = MessageSerializer.Read_UInt32(reader);
            m_star = MessageSerializer.Read_UInt16(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class GS2U_DevilCopyMapStarList : BaseMessage
    {
        /// <summary>
        /// Incoming only, holding the whole star list.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_DevilCopyMapStarList;
        public List<DevilCopyMapStarInfo> m_starList;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_DevilCopyMapStarList msg = new GS2U_DevilCopyMapStarList();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return ID;
        }

        /// <summary>
        /// Replaces m_starList with the list returned by the helper and reports its total byte
        /// size.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_starList = MessageSerializer.ReadList_DevilCopyMapStarInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class GS2U_UpdateDevilCopyMapStar : BaseMessage
    {
        /// <summary>
        /// Incoming only, holding one DevilCopyMapStarInfo rather than a list.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_UpdateDevilCopyMapStar;
        public DevilCopyMapStarInfo m_starInfo;

        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_UpdateDevilCopyMapStar msg = new GS2U_UpdateDevilCopyMapStar();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return ID;
        }

        /// <summary>
        /// Returns the bytes taken by the single nested record.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_starInfo = MessageSerializer.Read_DevilCopyMapStarInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class U2GS_QueryDevilCopyMapRankList : BaseMessage
    {
        /// <summary>
        /// Outgoing only; sends one UInt32 group value, the same width as the m_instanceGroup read
        /// back in GS2U_DevilCopyMapRankList.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_QueryDevilCopyMapRankList;

        public UInt32 m_instanceGroup;

        public override MessageType GetId()
        {
            return MessageType.MSG_U2GS_QueryDevilCopyMapRankList;
        }

        /// <summary>
        /// Writes the single UInt32 group value.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_instanceGroup);

            return (int)(writer.BaseStream.Position - start);
        }
    }

    public class CopyRankTeamMemberInfo : SerializeAble
    {
        /// <summary>
        /// Innermost record of the rank data: a UInt64 ID and a string, used for both the leader
        /// and each member of CopyRankTeamInfo.
        /// </summary>
        public UInt64 m_roleID;
        /// <summary>
        /// Starts as an empty string rather than null until Deserialize replaces it.
        /// </summary>
        public string m_roleName = string.Empty;

        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt64(writer, m_roleID);
            MessageSerializer.Write_String(writer, m_roleName);

            return (int)(writer.BaseStream.Position - start);
        }

        /// <summary>
        /// Reads the ID before the name; the string's length is decided by Read_String, so the
        /// returned count varies with the name.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_roleID = MessageSerializer.Read_UInt64(reader);
            m_roleName = MessageSerializer.Read_String(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }
    public class CopyRankTeamInfo : SerializeAble
    {
        /// <summary>
        /// m_diffTime is a float written with Write_Single, unlike the integer fields around it.
        /// </summary>
        public float m_diffTime;
        public UInt32 m_time;
        public Int16 m_rankPos;

        /// <summary>
        /// Starts as null until Deserialize assigns the record read from the stream.
        /// </summary>
        public CopyRankTeamMemberInfo m_leader = null;
        public List<CopyRankTeamMemberInfo> m_membersList;

        /// <summary>
        /// Writes three scalars, then the leader record, then the members list; Deserialize reads
        /// them back in the same order.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_Single(writer, m_diffTime);
            MessageSerializer.Write_UInt32(writer, m_time);
            MessageSerializer.Write_Int16(writer, m_rankPos);
            MessageSerializer.Write_CopyRankTeamMemberInfo(writer, m_leader);
            MessageSerializer.WriteList_CopyRankTeamMemberInfo(writer, m_membersList);

            return (int)(writer.BaseStream.Position - start);
        }

        /// <summary>
        /// The leader record is read before the members list, so the returned size spans both
        /// nested parts.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_diffTime = MessageSerializer.Read_Single(reader);
            m_time = MessageSerializer.Read_UInt32(reader);
            m_rankPos = MessageSerializer.Read_Int16(reader);
            m_leader = MessageSerializer.Read_CopyRankTeamMemberInfo(reader);
            m_membersList = MessageSerializer.ReadList_CopyRankTeamMemberInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class CopyMapRankInfo : SerializeAble
    {
        /// <summary>
        /// Middle level of the rank data: each entry holds a list of CopyRankTeamInfo, which in
        /// turn holds member records.
        /// </summary>
        public UInt32 m_copyMapID;
        public UInt16 m_star;
        /// <summary>
        /// Starts as null until Deserialize assigns the list returned by the helper.
        /// </summary>
        public List<CopyRankTeamInfo> m_teamList = null;

        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_UInt32(writer, m_copyMapID);
            MessageSerializer.Write_UInt16(writer, m_star);
            MessageSerializer.WriteList_CopyRankTeamInfo(writer, m_teamList);

            return (int)(writer.BaseStream.Position - start);
        }

        /// <summary>
        /// Reads two scalars, then the team list, which itself reads nested members.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_copyMapID = MessageSerializer.Read_UInt32(reader);
            m_star = MessageSerializer.Read_UInt16(reader);
            m_teamList = MessageSerializer.ReadList_CopyRankTeamInfo(reader);

            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class GS2U_DevilCopyMapRankList : BaseMessage
    {
        /// <summary>
        /// Incoming only; the top of a three-level structure: CopyMapRankInfo list, each with
        /// CopyRankTeamInfo teams, each with CopyRankTeamMemberInfo entries.
        /// </summary>
        public const MessageType ID = MessageType.MSG_GS2U_DevilCopyMapRankList;

        public UInt32 m_instanceGroup;
        public List<CopyMapRankInfo> m_rankList = null;
        public static BaseMessage Create(BinaryReader s)
        {
            GS2U_DevilCopyMapRankList msg = new GS2U_DevilCopyMapRankList();
            msg.Deserialize(s);
            return msg;
        }

        public override MessageType GetId()
        {
            return MessageType.MSG_GS2U_DevilCopyMapRankList;
        }

        /// <summary>
        /// Because every nested helper reads from the same reader, one position difference covers
        /// all levels; for example, a stream that moves from 0 to 350 during these two reads
        /// returns 350.
        /// </summary>
        public override int Deserialize(BinaryReader reader)
        {
            long start = reader.BaseStream.Position;

            m_instanceGroup = MessageSerializer.Read_UInt32(reader);
            m_rankList = MessageSerializer.ReadList_CopyMapRankInfo(reader);


            return (int)(reader.BaseStream.Position - start);
        }
    }

    public class U2GS_DateEnter_Request : BaseMessage
    {
        /// <summary>
        /// Outgoing request carrying a single byte.
        /// </summary>
        public const MessageType ID = MessageType.MSG_U2GS_DateEnter_Request;

        public byte m_id;
        public override MessageType GetId()
        {
           return ID;
        }

        /// <summary>
        /// Writes m_id as one byte via Write_Byte and returns the position difference.
        /// </summary>
        public override int Serialize(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;

            MessageSerializer.Write_Byte(writer, m_id);

            return (int)(writer.BaseStream.Position - start);
        }
    }
}
