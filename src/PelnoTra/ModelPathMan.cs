/*
 * Holds the player effect LOD level and switches cullDespawned on the prefab pools whose name
 * equals a given path. The pool's prefab list is locked while iterating and unlocked in finally,
 * so an exception still releases it; a null pool does nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using Common;
using UniScene;

namespace PelnoTra
{
    public static class ModelPathMan
    {
		static UniScene.ModelLODLevel s_curEffectLOD;
		public static UniScene.ModelLODLevel playerEffectLODLevel
		{
			get { return ModelPathMan.s_curEffectLOD; }
			set { ModelPathMan.s_curEffectLOD = value; }
		}

		// 设置模型剔除
		public static void SetPrefabPoolCull(SpawnPool pool, string prefabPath, bool cull)
		{
			if (pool == null)
				return;

			try
			{
				List<PrefabPool> prefabPools = pool.LockPrefabPoolsRef();
				for (int i = 0; i < prefabPools.Count; i++)
				{
					PrefabPool prefabPool = prefabPools[i];

                    if (prefabPath == prefabPool._prefabName)
                    {
                        prefabPool.cullDespawned = cull;
                    }
				}
			}
			finally 
			{
				pool.UnlockPrefabPoolsRef();
			}
		}
	}
}
