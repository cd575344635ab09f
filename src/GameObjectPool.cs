using UnityEngine;
using PathologicalGames;

/// <summary>
/// The two object pools the game spawns from: one for role models (players, NPCs, monsters,
/// furniture, pets) and one for visual effects. Each is a SpawnPool on its own object, made on
/// first use and kept across scenes.
/// </summary>
public static class GameObjectPool
{
    private static SpawnPool s_rolePool;
    private static SpawnPool s_vfxPool;

    public static SpawnPool rolePool
    {
        get
        {
            if (s_rolePool == null)
            {
                s_rolePool = CreatePool("RolePool");
            }
            return s_rolePool;
        }
    }

    public static SpawnPool vfxPool
    {
        get
        {
            if (s_vfxPool == null)
            {
                s_vfxPool = CreatePool("VfxPool");
            }
            return s_vfxPool;
        }
    }

    private static SpawnPool CreatePool(string name)
    {
        GameObject go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<SpawnPool>();
    }
}
