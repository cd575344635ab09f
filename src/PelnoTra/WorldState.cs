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

    /// <summary>The active scene, as the game's world state (global WorldState) tells it.</summary>
    public static class WorldState
    {
        public static Scene activeScene { get { return global::WorldState.activeScene; } }
    }
}
