using UnityEngine;

namespace Common
{
    /// <summary>
    /// The client's mode of play: on its own server, moving into a cross-server map, or coming
    /// back from one to login.
    /// </summary>
    public static class Client
    {
        public enum GameLogicEnum
        {
            Normal = 0,
            LocalToCross = 1,
            CrossToLogin = 2,
        }

        public static GameLogicEnum gameLogicEnum = GameLogicEnum.Normal;

        private static bool s_created;

        public static bool created
        {
            get { return s_created; }
        }

        /// <summary>
        /// Sets the client up once the config tables are loaded: the mode starts as Normal and the
        /// text and asset path tables are read.
        /// </summary>
        public static void CreateClient()
        {
            if (s_created)
            {
                return;
            }
            s_created = true;
            gameLogicEnum = GameLogicEnum.Normal;
            Singleton<AssetsPathMapping>.Instance.Load();
        }
    }

    /// <summary>
    /// Smooths the frame time over the last frames so that one slow frame does not jerk movement.
    /// </summary>
    public class FrameTimeSmoother
    {
        public const int Frames = 8;

        private readonly float[] m_samples = new float[Frames];
        private int m_count;
        private int m_next;

        public void Clear()
        {
            m_count = 0;
            m_next = 0;
        }

        /// <summary>
        /// Adds a frame's time.
        /// </summary>
        public void Add(float deltaTime)
        {
            m_samples[m_next] = deltaTime;
            m_next = (m_next + 1) % Frames;
            if (m_count < Frames)
            {
                m_count++;
            }
        }

        /// <summary>
        /// The average of the last Frames frame times (0 before any).
        /// </summary>
        public float Get()
        {
            if (m_count == 0)
            {
                return 0f;
            }
            float sum = 0f;
            for (int i = 0; i < m_count; i++)
            {
                sum += m_samples[i];
            }
            return sum / m_count;
        }
    }

    /// <summary>
    /// Kinds of titles.
    /// </summary>
    public enum TitleType
    {
        Normal = 0,
        Limited = 1,
    }

    /// <summary>
    /// Finds types by full name across the loaded assemblies.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// Sets type to the type named fullName; false (type unchanged) when there is none.
        /// </summary>
        public static bool TryFindType(string fullName, ref System.Type type)
        {
            if (string.IsNullOrEmpty(fullName))
            {
                return false;
            }
            System.Type found = System.Type.GetType(fullName);
            if (found == null)
            {
                foreach (System.Reflection.Assembly asm in System.AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = asm.GetType(fullName);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            if (found == null)
            {
                return false;
            }
            type = found;
            return true;
        }
    }
}
