using System;
using System.Collections.Generic;
using Common;

namespace Game
{
    /// <summary>
    /// Screens that live once per group (the HUD, tips, shared dialogs). Get opens the screen on
    /// first use and returns the same one afterwards; TryGet only returns an open one. A screen
    /// opens from its registered path, by default "UI/Panel/" + its type name.
    /// </summary>
    public class GlobalUI
    {
        public enum GroupId
        {
            Default = 0,
        }

        private static GlobalUI s_sharedInstance;
        private static readonly Dictionary<Type, string> s_paths = new Dictionary<Type, string>();

        private readonly Dictionary<GroupId, UIGroup> m_groups = new Dictionary<GroupId, UIGroup>();

        public static GlobalUI sharedInstance
        {
            get
            {
                if (s_sharedInstance == null)
                {
                    s_sharedInstance = new GlobalUI();
                }
                return s_sharedInstance;
            }
        }

        /// <summary>
        /// Sets the view path Get opens a screen of this type from.
        /// </summary>
        public static void RegisterPath(Type type, string path)
        {
            s_paths[type] = path;
        }

        public static string GetPath(Type type)
        {
            string path;
            if (s_paths.TryGetValue(type, out path))
            {
                return path;
            }
            return "UI/Panel/" + type.Name;
        }

        private UIGroup GetGroup(GroupId id)
        {
            UIGroup group;
            if (!m_groups.TryGetValue(id, out group))
            {
                group = new UIGroup();
                m_groups.Add(id, group);
            }
            return group;
        }

        /// <summary>
        /// The open screen of type T in the group's slot index, or null; a screen closed elsewhere
        /// counts as absent.
        /// </summary>
        public T TryGet<T>(GroupId id = GroupId.Default, int index = 0) where T : UIScene
        {
            T scene = GetGroup(id).Get<T>(index);
            if (scene == null || scene.hasClosed)
            {
                return null;
            }
            return scene;
        }

        /// <summary>
        /// The group's screen of type T, opened (and kept in the group) when absent.
        /// </summary>
        public T Get<T>(GroupId id = GroupId.Default, int index = 0) where T : UIScene
        {
            T scene = TryGet<T>(id, index);
            if (scene != null)
            {
                return scene;
            }
            scene = UIManager.Instance.OpenScene<T>(GetPath(typeof(T)));
            if (scene != null)
            {
                GetGroup(id).Add(typeof(T), scene, index);
            }
            return scene;
        }

        /// <summary>
        /// Closes the screen of type T in the group's slot.
        /// </summary>
        public bool Remove<T>(GroupId id = GroupId.Default, int index = 0) where T : UIScene
        {
            return GetGroup(id).Remove(typeof(T), index);
        }

        /// <summary>
        /// Closes every group's screens.
        /// </summary>
        public void CloseAll(bool playAnime = true)
        {
            foreach (var pair in m_groups)
            {
                pair.Value.CloseAll(playAnime);
            }
        }

        public void DestroyAll()
        {
            foreach (var pair in m_groups)
            {
                pair.Value.DestroyAll();
            }
        }
    }
}
