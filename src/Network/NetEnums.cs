namespace Network
{
    /// <summary>
    /// What a player does to a plot of the home farm (U2GS_HomePlantOperate_Request.m_operateType).
    /// </summary>
    public enum PlantOperate : byte
    {
        Plant = 1,
        Water = 2,
        Fertilize = 3,
        RemoveWeed = 4,
        KillAgain = 5,
        Uproot = 6,
    }

    /// <summary>
    /// Area of the home a piece of furniture belongs to (the m_areaType of furniture messages).
    /// </summary>
    public enum HomeMapArea : byte
    {
        Room = 1,
    }

    /// <summary>
    /// Map kinds as the server names them, in the values of the map config (Database.TMapType).
    /// MAP_RESERVED is the kind kept for play maps that no task runs on.
    /// </summary>
    public static class MAP_TYPE
    {
        public const Database.TMapType MAP_RESERVED = Database.TMapType.PlayMap;
    }

    /// <summary>
    /// Ids of the messages exchanged inside the client (not on the wire).
    /// </summary>
    public enum MessageID
    {
    }

    /// <summary>
    /// The server's clock as the network layer reads it: the game's GameTime.
    /// </summary>
    public static class GameTime
    {
        /// <summary>
        /// Server time, in seconds since 1970.
        /// </summary>
        public static ulong GetCurTime
        {
            get { return global::GameTime.GetCurTime; }
        }

        public static ulong GetCurServeTime
        {
            get { return global::GameTime.GetCurServeTime; }
        }

        public static string GetTimeDescrip(ulong timeData)
        {
            return global::GameTime.GetTimeDescrip(timeData);
        }
    }
}

// Namespaces that files import; their types live in Network and Network.Messages.
namespace Network.Protocol { }
namespace Network.Packets { }
namespace Network.Formatter { }
namespace Network.Handler { }
namespace Network.Handlers { }
namespace Network.FrequentlyControl { }
namespace Network.ServerConfig { }
namespace Protocol { }
