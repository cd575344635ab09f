// <written by the scene part: structs the scene code reads from server messages>
using System;
using System.Collections.Generic;

namespace Network.Messages
{

    /// <summary>One buff on a character: instance id, buff id and seconds left.</summary>
    public class BuffBaseInfo : SerializeAble
    {
        public ulong m_buffUID;
        public uint m_buffID;
        public uint m_time;
    }

    /// <summary>The buffs on a character.</summary>
    public class BuffBaseInfo_List : List<BuffBaseInfo>
    {
    }

    /// <summary>Result codes the server answers with.</summary>
    public enum ErrorCodes : uint
    {
        Error_Success = 0,
        Error_Failed = 1,
    }
}

namespace PelnoTra
{
    /// <summary>Handler of a buff change message (see BuffCache.delegate_BuffInfo).</summary>
    public delegate void Handle_BuffInfo(Network.Messages.GS2U_BuffInfo msg);
}
