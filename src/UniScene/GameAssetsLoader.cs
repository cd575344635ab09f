/*
 * Loads, prepares and returns character models through the shared role pool. Models come from the
 * resource manager, either synchronously or asynchronously. InitCommonWithLayer then sets the
 * root's layer and adds the components chosen by flags. Unload hides a model, moves it back under
 * the pool's group and despawns it, while Sweep and TrimUnusedPrefabPools clear out pool contents.
 */
using System;
using UnityEngine;
using Shadow;

namespace UniScene
{
public static class GameAssetsLoader
{
	public static void LoadModelFromFileAsync(string prefabPath, System.Action<Transform> asyncCallback)
	{
        Res.ResManager.Instance.LoadAssetsFromPool(prefabPath,GameObjectPool.rolePool, (o, retPath, arr) =>
        {
            if (asyncCallback != null)
                asyncCallback.Invoke(o);
        });
	}

	public static Transform LoadModelFromFile(string prefabPath)
	{
		return Res.ResManager.Instance.LoadAssetsFromPool(prefabPath, GameObjectPool.rolePool);
	}
    
    public static void InitCommonWithLayer(Transform model, int layer, ModelComponent component = ModelComponent.All)
    {
        // Only the root object's layer is set; child objects keep their own layers.
        model.gameObject.layer = layer;

        GameObject root = model.gameObject;

        // Collider
        if ((component & ModelComponent.Collider) != 0)
        {
            // The returned controller is enabled whether or not it was already on.
            var character = Common.UnityUtils.RequireComponent<CharacterController>(root);
            character.enabled = true;
        }
        if ((component & ModelComponent.AnimEventDispatcher) != 0)
        {
            Common.UnityUtils.RequireComponent<AnimEventDispatcher>(root);
        }
        if ((component & ModelComponent.Shadow) != 0)
        {
            Common.UnityUtils.RequireComponent<Shadow.ShadowLocation>(root);
        }
        if ((component & ModelComponent.VFXPlayer) != 0)
        {
            Common.UnityUtils.RequireComponent<VFXPlayer>(root);
        }

        if ((component & ModelComponent.HitGrass) != 0)
        {
            Common.UnityUtils.RequireComponent<PelnoTra.OnHitGrass>(root);
        }
    }

    //---------------------------------------------
    public static void Unload(ref Transform trans)
    {
        if (trans != null)
        {
            trans.gameObject.SetActive(false);
            // Reparenting happens only when the model sits elsewhere. This overload also resets
            // the scale at that point and clears the caller's reference after despawning.
            if (trans.parent != GameObjectPool.rolePool.group)
            {
                trans.parent = GameObjectPool.rolePool.group;
                trans.localScale = Vector3.one;
            }
            GameObjectPool.rolePool.Despawn(trans);
            trans = null;
        }
    }

    /// <summary>
    /// Same as the ref overload, except that the scale is kept and the caller's variable still
    /// points at the despawned model.
    /// </summary>
    public static void Unload(Transform trans)
    {
        if (trans != null)
        {
            trans.gameObject.SetActive(false);
            if (trans.parent != GameObjectPool.rolePool.group)
            {
                trans.parent = GameObjectPool.rolePool.group;
            }
            GameObjectPool.rolePool.Despawn(trans);
        }
    }

    public static void Sweep(bool all = false)
    {
        if (GameObjectPool.rolePool != null)
        {
            AssetsLoader.Sweep(GameObjectPool.rolePool, all);
        }
    }

    public static void TrimUnusedPrefabPools()
    {
        GameObjectPool.rolePool.TrimUnusedPools();
    }
}
}
