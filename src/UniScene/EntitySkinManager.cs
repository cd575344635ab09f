using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene
{
    /// <summary>
    /// Creates and recycles entity skins. A new skin gets a root GameObject on the given layer;
    /// UnLoad takes the skin apart and destroys its root.
    /// </summary>
    public class EntitySkinManager
    {
        static EntitySkinManager s_instance;
        public static EntitySkinManager Instance
        {
            get { return s_instance ?? (s_instance = new EntitySkinManager()); }
        }

        readonly List<EntitySkin> m_skins = new List<EntitySkin>();

        public int Count { get { return m_skins.Count; } }

        public T NewEntitySkin<T>(int id, int layer, bool needShadow = true) where T : EntitySkin, new()
        {
            T skin = new T();
            GameObject go = new GameObject("Skin_" + id);
            go.layer = layer;
            skin.id = id;
            skin.root = go.transform;
            skin.needShadow = needShadow;
            skin.available = true;
            m_skins.Add(skin);
            return skin;
        }

        public void UnLoad(EntitySkin skin)
        {
            if (skin == null)
                return;
            m_skins.Remove(skin);
            Transform root = skin.root;
            skin.UnLoad();
            skin.available = false;
            if (root != null)
                UnityEngine.Object.Destroy(root.gameObject);
            skin.root = null;
        }
    }
}
