using System;
using System.Collections.Generic;

namespace PelnoTra
{
    /// <summary>
    /// Base of the game's worlds (scenes): a world has a name. The active world is the scene
    /// that is loaded and ticked (WorldState.activeScene).
    /// </summary>
    public class GameWorld
    {
        public string name = string.Empty;
    }

    /// <summary>Which scene is active, and whether the player has entered a map.</summary>
    public static class WorldState
    {
        public static Scene activeScene;
        public static bool m_isEnterdMap;
    }
}
