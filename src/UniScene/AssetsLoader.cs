/*
 * Spawns and sweeps instances through a SpawnPool. PoolInstantiate renames the source prefab to
 * its file path, spawns a copy, turns on culling for that prefab's pool and resets the copy. Sweep
 * walks every prefab pool under a lock that is released in a finally block. IsInPool looks a path
 * up in the pool's prefab table.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UniScene
{
public static class AssetsLoader
{
    /// <summary>
    /// Returns null when Spawn throws, after logging the exception. When pool is null, the renamed
    /// prefab itself is returned rather than a copy.
    /// </summary>
    public static Transform PoolInstantiate(string filePath, Transform prefab ,SpawnPool pool)
    {
        if (prefab != null)
            prefab.name = filePath;

        if (prefab != null && pool != null)
        {
            var temp = prefab;
            // Cleared first so that a Spawn that throws leaves null to return.
            prefab = null;
            try
            {
                PrefabPool ppool = null;
                prefab = pool.Spawn(temp,ref ppool);
                if(ppool != null)
                {
                    ppool.cullDespawned = true;
                }
            }
            catch(System.Exception e)
            {
                Debug.LogException(e);

            }
            if (prefab != null)
            {
                Common.UnityUtils.Reset(prefab);
            }
        }
        return prefab;
    }

    public static void Sweep(SpawnPool pool, bool all)
    {
        if (pool != null)
        {
            try
            {
                List<PrefabPool> list = pool.LockPrefabPoolsRef();
                for (int i = 0; i < list.Count; i++)
                {
                    PrefabPool prefabPool = list[i];
                    // With all set, each pool is switched to culling before its sweep, and the
                    // flag stays on afterwards.
                    if(all && !prefabPool.cullDespawned)
                        prefabPool.cullDespawned = true;
                    prefabPool.Sweep();
                }
            }
            finally
            {
                pool.UnlockPrefabPoolsRef();
            }
        }
    }
    
    public static bool IsInPool(string filePath,SpawnPool pool)
    {
        Transform prefab = null;
        if (pool.prefabs.TryGetValue(filePath,out prefab) && prefab != null)
        {
            return true;
        }
        return false;
    }
}
}
