/*
 * Shows one rune bag cell. The child sprites, label and mark objects are looked up once, on first
 * use, and cached. Clear empties the cell and hides every mark. SetClosed and SetData both call
 * Clear first, so each cell state starts from blank. The three mark setters switch their mark on
 * or off without touching the rest of the cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

namespace Rune
{
    /// <summary>
    /// One cell of the rune bag (UI/Panel/Rune/RuneItem): shows a rune (icon, quality, level),
    /// or nothing, or a closed cell, and the marks for selected, locked (chosen as target) and
    /// used (chosen as material). runeUID is 0 for an empty or closed cell.
    /// </summary>
    public class RuneBagItem : MonoBehaviour
    {
        public ulong runeUID;

        private UISprite m_icon;
        private UISprite m_quality;
        private UILabel m_level;
        private GameObject m_selected;
        private GameObject m_locked;
        private GameObject m_used;
        private GameObject m_closed;
        /// <summary>
        /// Set before the lookups, so FindChildren runs only once; a child missing at that moment
        /// stays null for the life of the cell.
        /// </summary>
        private bool m_found;

        private void FindChildren()
        {
            if (m_found)
                return;
            m_found = true;
            m_icon = FindComponent<UISprite>("SpItem");
            m_quality = FindComponent<UISprite>("SpQuality");
            m_level = FindComponent<UILabel>("LblLv");
            m_selected = FindObject("SpSelected");
            m_locked = FindObject("SpLocked");
            m_used = FindObject("SpUsed");
            m_closed = FindObject("SpClosed");
        }

        /// <summary>
        /// Gives null when no child sits at the path, and every use of the result checks for null.
        /// </summary>
        private T FindComponent<T>(string path) where T : Component
        {
            Transform t = transform.Find(path);
            return t == null ? null : t.GetComponent<T>();
        }

        private GameObject FindObject(string path)
        {
            Transform t = transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        /// <summary>
        /// Tolerates null so a cell prefab lacking a mark object still works.
        /// </summary>
        private static void Show(GameObject go, bool show)
        {
            if (go != null)
                go.SetActive(show);
        }

        /// <summary>An empty open cell.</summary>
        public void Clear()
        {
            FindChildren();
            // A uid of 0 is how callers tell an empty or closed cell.
            runeUID = 0;
            if (m_icon != null) m_icon.spriteName = "";
            if (m_quality != null) m_quality.spriteName = "";
            if (m_level != null) m_level.text = "";
            Show(m_selected, false);
            Show(m_locked, false);
            Show(m_used, false);
            Show(m_closed, false);
        }

        /// <summary>A cell of the bag that is not open yet.</summary>
        public void SetClosed(bool closed)
        {
            // Clear runs first so a closed cell never keeps the uid, icon or marks of an earlier
            // rune.
            Clear();
            Show(m_closed, closed);
        }

        /// <summary>Shows a rune; the panel's current choices decide the marks.</summary>
        public void SetData(RuneInfo info, RunePanel panel)
        {
            // Clearing first drops the previous rune's icon and marks; a null info leaves an open
            // empty cell.
            Clear();
            if (info == null)
                return;
            runeUID = info.m_runeUID;
            Cfgrune cfg = Cfgrune.Get((int)info.m_runeID);
            // With no config the icon and quality stay blank, but the level is still shown.
            if (cfg != null)
            {
                if (m_icon != null)
                    UIResourPath.SetAllIcon(ResourceType.Rune, m_icon, cfg.Icon.ToString());
                if (m_quality != null)
                {
                    if (cfg.quality == 0)
                        m_quality.spriteName = "";
                    else
                        UIResourPath.SetQualityBgGrid(m_quality, cfg.quality);
                }
            }
            if (m_level != null)
                m_level.text = "LV." + info.m_level;
        }

        /// <summary>
        /// SetData and Clear hide this mark, so call it after them.
        /// </summary>
        public void SetSelected(bool selected)
        {
            FindChildren();
            Show(m_selected, selected);
        }

        public void SetLocked(bool locked)
        {
            FindChildren();
            Show(m_locked, locked);
        }

        public void SetUsed(bool used)
        {
            FindChildren();
            Show(m_used, used);
        }
    }
}
