/*
 * Static accessors for the local player, their role ID and PK mode, and the main camera, with a
 * null, false or default result when no scene or props exist. The player and camera come from
 * WorldState.activeScene, read again on each call, while the PK mode comes from
 * LPersistentData.props instead of the scene's player.
 */
namespace Common.CommonHelper
{
    using PelnoTra;
    using UnityEngine;

    public static class EntityHelps
    {
        private static Camera m_mainCamera;

        public static LocalPlayer GetLP()
        {
            Scene activeScene = WorldState.activeScene;
            return ((activeScene == null) ? null : activeScene.GetLocalPlayer());
        }

        /// <summary>
        /// Writes roleID only on success; when false is returned, the caller's value is left
        /// unchanged.
        /// </summary>
        public static bool GetLP_RoleID(ref ulong roleID)
        {
            LocalPlayer lP = GetLP();
            if ((lP != null) && (lP.props != null))
            {
                roleID = lP.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Falls back to PeaceMode when no persistent props exist.
        /// </summary>
        public static PKFlag GetLocalPlayerPKMode()
        {
            PKFlag peaceMode = PKFlag.PeaceMode;
            RolePropertyComponent props = LPersistentData.props;
            if (props != null)
            {
                peaceMode = (PKFlag) props.GetBaseProp<int>(RolebaseAttribute.PKMode);
            }
            return peaceMode;
        }

        /// <summary>
        /// Any flag other than the three handled keeps the default-mode text.
        /// </summary>
        public static string FlagStrToCN(PKFlag flag)
        {
            string modeText = Locale.TextManager.GetText_S(Locale.TextDef.skill_defaultMode);
            switch (flag)
            {
                case PKFlag.PeaceMode:
                    modeText = Locale.TextManager.GetText_S(Locale.TextDef.skill_peaceMode);
                    break;

                case PKFlag.GuildMode:
                    modeText = Locale.TextManager.GetText_S(Locale.TextDef.C_5);
                    break;

                case PKFlag.TeamMode:
                    modeText = Locale.TextManager.GetText_S(Locale.TextDef.skill_sSlaughteMode);
                    break;
            }
            return modeText;
        }

        /// <summary>
        /// Caches the first non-null scene camera; Unity's overloaded null check on the cached
        /// object makes it fetch again once that camera is destroyed.
        /// </summary>
        public static Camera getMainCamera
        {
            get
            {
                if (m_mainCamera == null)
                {
                    Scene activeScene = WorldState.activeScene;
                    if (activeScene != null)
                    {
                        m_mainCamera = activeScene.camera;
                    }
                }
                return m_mainCamera;
            }
        }
    }
}
