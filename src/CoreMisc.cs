using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary of strings (asset path segments to their mapped names).
/// </summary>
public class DictsString : Dictionary<string, string>
{
}

/// <summary>
/// One server bit: its index and whether it is set.
/// </summary>
public class SwitchVariantInfo
{
    public uint m_bitIndex;
    public bool m_bitValue;
}

/// <summary>
/// The main scene loaded at start; its bundle stays loaded until the first map loads.
/// </summary>
public static class Launcher
{
    public const string MainSceneName = "Main";

    /// <summary>
    /// Bundle of the main scene when it came from a bundle, else null.
    /// </summary>
    public static AssetBundle mainSceneBundle;

    private static bool s_mainSceneLoaded;

    public static bool mainSceneLoaded
    {
        get { return s_mainSceneLoaded; }
    }

    /// <summary>
    /// Loads the main (empty world) scene once.
    /// </summary>
    public static void LoadMainScene()
    {
        if (s_mainSceneLoaded)
        {
            return;
        }
        s_mainSceneLoaded = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene(MainSceneName);
    }
}

/// <summary>
/// State of a game server line.
/// </summary>
public enum GameServer_State
{
    GameServer_State_Normal = 0,
    GameServer_State_Busy = 1,
    GameServer_State_Full = 2,
    GameServer_State_ForbidLogin = 3,
    GameServer_State_Closed = 4,
    GameServer_State_SpecCanVisable = 5,
}

/// <summary>
/// Depth bands of the chat text widgets.
/// </summary>
public enum TenginDepth
{
    BOTTOM_WORD = 10,
    MIDDLE_WORD = 20,
    TOP_WORD = 30,
}

/// <summary>
/// Map kinds (Cfgmapsetting.type).
/// </summary>
public enum RoleState
{
    NORMAL = 0,
    COPY = 1,
    DAILY = 3,
}

/// <summary>
/// PK modes of a map (Cfgmapsetting.pkflag).
/// </summary>
public enum RolePK_Mode
{
    PK_Mode_Peace = 0,
    PK_Mode_Crowd = 1,
    PK_Mode_Country_Battle = 2,
}

/// <summary>
/// Pages of the resource exchange panel: the normal exchange and the wood exchange.
/// </summary>
public enum ResExchangeType
{
    Normal = 0,
    Wood = 1,
}

/// <summary>
/// Sub-pages of the normal resource exchange.
/// </summary>
public enum ResExchangeNormalChildType
{
    None = 0,
    Gold = 1,
    Diamond = 2,
}

/// <summary>
/// Kinds of chat bubbles.
/// </summary>
public enum BubbleType
{
    Type_Text = 0,
    Type_Expression = 1,
}

/// <summary>
/// A string hash: FNV-1a of the text reduced modulo the table size given.
/// </summary>
public class StringHashGen
{
    private readonly uint m_modulo;
    private readonly Dictionary<string, uint> m_known;

    public StringHashGen(uint modulo, Dictionary<string, uint> known)
    {
        m_modulo = modulo == 0 ? uint.MaxValue : modulo;
        m_known = known;
    }

    public uint Gen(string text)
    {
        uint value;
        if (m_known != null && text != null && m_known.TryGetValue(text, out value))
        {
            return value;
        }
        uint hash = 2166136261;
        if (text != null)
        {
            for (int i = 0; i < text.Length; i++)
            {
                hash ^= text[i];
                hash *= 16777619;
            }
        }
        return hash % m_modulo;
    }
}

/// <summary>
/// Component on a loaded map's root: the static objects of the map, batched once loaded.
/// </summary>
public class SceneInfoCache : MonoBehaviour
{
    private bool m_batched;

    public bool batched
    {
        get { return m_batched; }
    }

    /// <summary>
    /// Marks the map's static meshes as batched (once); nothing is drawn in this build, so no
    /// mesh is combined.
    /// </summary>
    public void DoStaticBatching()
    {
        m_batched = true;
    }
}

/// <summary>
/// The login flow as a whole; Interupt stops it (the server kicked the client out).
/// </summary>
public class LoginModel
{
    public static readonly LoginModel model = new LoginModel();

    private bool m_interrupted;

    public bool interrupted
    {
        get { return m_interrupted; }
    }

    public void Interupt()
    {
        m_interrupted = true;
        Singleton<LoginLogic>.Instance.StopLoginTicker();
    }

    /// <summary>
    /// A new login starts.
    /// </summary>
    public void Resume()
    {
        m_interrupted = false;
    }
}

/// <summary>
/// Steps of the guide on the first entry of a map.
/// </summary>
public static class GuideLogic
{
    public enum FIRSTMAPPROCESS : uint
    {
        NOT_COMPELETE = 0,
        COMPELETE = 1,
    }
}

/// <summary>
/// Power saving: a low frame rate while the player is idle; ExitPowerSaving restores it.
/// </summary>
public static class PowerSaver
{
    public const int SavingFrameRate = 10;
    public const int NormalFrameRate = 30;

    private static bool s_saving;

    public static bool isSaving
    {
        get { return s_saving; }
    }

    /// <summary>
    /// The frame rate asked for now.
    /// </summary>
    public static int frameRate
    {
        get { return s_saving ? SavingFrameRate : NormalFrameRate; }
    }

    public static void EnterPowerSaving()
    {
        s_saving = true;
    }

    public static void ExitPowerSaving()
    {
        s_saving = false;
    }
}

/// <summary>
/// Prices of items.
/// </summary>
public static class PriceMath
{
    /// <summary>
    /// What the shop pays for an item: its config price raised by the quality's stat bonus
    /// (and 10% per enhance level).
    /// </summary>
    public static float CalculateSellPrice(int itemId, int quality, int enhanceLevel)
    {
        Database.Cfgitem cfg = Database.Cfgitem.Get(itemId);
        if (cfg == null)
        {
            return 0f;
        }
        return cfg.price * (1f + Goods.GoodsValue.GetQualityImprove(quality)) * (1f + 0.1f * enhanceLevel);
    }
}

namespace CSProtocol
{
    /// <summary>
    /// Marks of the login flow sent to the platform's analytics.
    /// </summary>
    public enum DemonMark
    {
        CONN_LOGINSERVER = 30,
        ENTERGAME = 31,
    }
}

namespace Common
{
    /// <summary>
    /// Limits how often a cache may be swept: at most once per interval seconds (0: always).
    /// </summary>
    public class GcSweepingStrategy
    {
        private readonly float m_interval;
        private float m_lastSweep = float.MinValue;

        public GcSweepingStrategy(float interval)
        {
            m_interval = interval;
        }

        public virtual bool Sweepable()
        {
            float now = Time.realtimeSinceStartup;
            if (now - m_lastSweep < m_interval)
            {
                return false;
            }
            m_lastSweep = now;
            return true;
        }
    }
}

namespace Common.BitMsger
{
    /// <summary>
    /// A message of the in-game message bus (picks and commands between scene objects).
    /// </summary>
    public class BaseMessage
    {
        /// <summary>
        /// The object that sent the message, or null.
        /// </summary>
        public object sender;
    }
}
