/*
 * Common base for closet sub-panels. Each typed instance registers itself in a static table keyed
 * by its eClosetUIType, and a later instance of the same type replaces the earlier one. The
 * constructor also caches the closet manager, the local player, the base career and the fashion
 * item template found under the closet root. Dispose drops the instance's key and calls Release
 * for subclass cleanup; Refrash updates every registered panel, and Clear empties the table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Closet.UI
{
    class ClosetUIBase : System.IDisposable
    {
        //station variable
        static protected Dictionary<eClosetUIType, ClosetUIBase> mUIDic = new Dictionary<eClosetUIType, ClosetUIBase>();
        protected GameObject mFashionItemTem;//时装的item模版
        protected GameObject mRoot;

        protected GameObject mClosetPanel;//the root of closet panel
        protected Career mCareer;//职业
        protected PelnoTra.LocalPlayer mLP;//主角
        protected Closet.Model.IClosetInternal mManager;//内部接口
        protected eClosetUIType mUIType;

        public ClosetUIBase(Transform node, Transform closetRoot, eClosetUIType uiType = eClosetUIType.None)
        {
            // A uiType of None keeps the panel out of the table.
            if (uiType != eClosetUIType.None)
            {
                mUIType = uiType;
                if (mUIDic.ContainsKey(uiType))
                    mUIDic[uiType] = this;
                else
                    mUIDic.Add(uiType, this);
            }

            mManager = Singleton<Closet.Model.ClosetManager>.Instance;
            mLP = GameUtil.GetLocalPlayer();
            int careerId = mLP.props.GetBaseProp<int>(RolebaseAttribute.Career);
            mCareer = (Career)Database.Cfgplayer_desc.GetBaseCareer(careerId);

            mRoot = node.gameObject;
            mClosetPanel = closetRoot.gameObject;
            // The closet root must contain AnchorRight/Panel/ItemGrid/Item.
            mFashionItemTem = closetRoot.FindChild("AnchorRight/Panel/ItemGrid/Item").gameObject;
        }
        public void Dispose()
        {
            // Removes the entry for this instance's type, whichever instance it currently holds,
            // then runs Release.
            if (mUIDic.ContainsKey(mUIType))
                mUIDic.Remove(this.mUIType);
            Release();
        }
        /// <summary>
        /// 销毁
        /// </summary>
        protected virtual void Release()
        {
        }
        /// <summary>
        /// 控制界面的显示
        /// </summary>
        public virtual void Show(bool show = true)
        {
            mRoot.SetActive(show);
        }
        public virtual void Update()
        {
        }
        /// <summary>
        /// 切换模块的时候要清空界面块
        /// </summary>
        static public void Clear()
        {
            mUIDic.Clear();
        }
        static public void Refrash()
        {
            // Called each frame from ClosetPanel.OnUpdate; null entries are skipped.
            if (mUIDic.Count == 0)
                return;
            foreach (var iterator in mUIDic)
            {
                if (iterator.Value != null)
                    iterator.Value.Update();
            }
        }
        /// <summary>
        /// Returns the first registered panel that is a T, or null; if several match, the
        /// dictionary's iteration order decides which.
        /// </summary>
        protected T GetUIArea<T>() where T : class
        {
            foreach (var iterator in mUIDic)
            {
                if (iterator.Value is T)
                    return iterator.Value as T;
            }
            return null;
        }
    }
}
