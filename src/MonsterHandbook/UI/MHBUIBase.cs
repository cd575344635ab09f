/*
 * Base class for the handbook's UI areas. Each area built with a type other than None is stored in
 * a static table by type, and a newer one replaces an older one. This lets areas find each other
 * through GetUIArea and lets CloseAllUIArea dispose them all at once. Areas can run named
 * coroutines through AsynCoroutine; Dispose stops them, drops the area from the table and calls
 * Release for subclass cleanup.
 */
using Common;
using UnityEngine;
using System.Collections;
using MonsterHandbook.Model;
using System.Collections.Generic;
using System;
using Database;

namespace MonsterHandbook.UI
{
    /// <summary>
    /// 图鉴UI模块的UI基类
    /// </summary>
    class MHBUIBase : System.IDisposable
    {
        protected GameObject mRoot;

        protected IMonsterHandbookMgr mManager;

        /// <summary>
        /// Running coroutines by name; each name maps to at most one coroutine.
        /// </summary>
        protected Dictionary<string, Coroutine> mAsynDic = new Dictionary<string, Coroutine>();

        protected eMHBUIType mUIType;

        protected static Dictionary<eMHBUIType, MHBUIBase> mUIDic = new Dictionary<eMHBUIType, MHBUIBase>();

        public MHBUIBase(Transform node, Transform closetRoot, eMHBUIType uiType = eMHBUIType.None)
        {
            if (uiType != eMHBUIType.None)
            {
                mUIType = uiType;
                if (mUIDic.ContainsKey(uiType))
                {
                    mUIDic[uiType] = this;
                }
                else
                {
                    mUIDic.Add(uiType, this);
                }
            }
            mManager = MonsterHandbookMgr.Instance; ;
            mRoot = node.gameObject;
        }

        public static void CloseAllUIArea()
        {
            if (mUIDic == null)
                return;
            
            if (mUIDic.Count == 0)
                return;
            // Dispose removes each area from mUIDic, so the values are copied first; changing a
            // dictionary while enumerating it throws.
            List<MHBUIBase> list = new List<MHBUIBase>(mUIDic.Values);
            foreach (var item in list)
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }
            mUIDic.Clear();
        }

        protected T GetUIArea<T>() where T : MHBUIBase
        {
            // Returns the first area in enumeration order that is a T or derives from it, or null
            // if there is none.
            foreach (var item in mUIDic)
            {
                if (item.Value is T)
                {
                    return item.Value as T;
                }
            }
            return null;
        }

        protected void AsynCoroutine(string name,IEnumerator coro)
        {
            if (mAsynDic.ContainsKey(name))
            {
                // Starting a coroutine under a name already in use stops the earlier one first.
                Root.coro.StopCoroutine(mAsynDic[name]);
                mAsynDic[name] = Root.coro.StartCoroutine(coro);
            }
            else
            {
                mAsynDic.Add(name, Root.coro.StartCoroutine(coro));
            }            
        }

        protected void SetBackMask(UIWidget widget)
        {
            if (widget == null) return;
            widget.transform.position = Vector3.zero;
            widget.width = GameUtil.GetUIScreenWidth();
            widget.height = GameUtil.GetUIScreenHeight();
            widget.autoResizeBoxCollider = true;
        }

        protected string GetUnlockRewardStr(Cfgmonster_file cfg)
        {
            string str = "";
            // unlock_reward {1, n} gives "Exp n"; for example, {1, 500} gives "Exp 500". {2, item,
            // count} gives the item's name and the count, and any other kind, or a missing item
            // config, gives an empty string.
            if (cfg.unlock_reward[0] == 1)
            {
                str = string.Format("Exp {0}", cfg.unlock_reward[1]);
            }
            if (cfg.unlock_reward[0] == 2)
            {
                var itemCfg = Database.Cfgitem.Get(cfg.unlock_reward[1]);
                if (itemCfg != null)
                {
                    str = string.Format("{0} {1}", itemCfg.name, cfg.unlock_reward[2]);
                }
            }
            return str;
        }

        protected int GetItemID(int id)
        {
            // Maps 1 to 4, 3 to 2, 6 to 3, and any other id to 1.
            switch (id)
            {
                case 1: return 4;
                case 3: return 2;
                case 6: return 3;
                default: return 1;
            }
        }
        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    //释放计时器
                    foreach (var item in mAsynDic)
                    {
                        Root.coro.StopCoroutine(item.Value);
                    }
                    //释放字典
                    mAsynDic.Clear();

                    //列表中移出对象
                    if (mUIDic.ContainsKey(mUIType))
                    {
                        // Removal is by type only, so if a newer area of the same type has
                        // replaced this one in the table, the newer entry is the one removed.
                        mUIDic.Remove(mUIType);
                    }
                }
                //释放资源
                Release();
                // Release runs whether or not disposing is true, before the object is marked as
                // disposed.
                disposedValue = true;
            }
        }

        protected virtual void Release()
        {
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 不要更改此代码。请将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
