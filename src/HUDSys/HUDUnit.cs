/*
 * Provides the base HUD element. It borrows a pooled UI object from HUDWarehouse by unit type and
 * returns that object in Release. It also holds a flat list of child units, which it parents, lays
 * out through NGUIComposing and refreshes or releases recursively. All value setters return false
 * here, and subclasses override only the ones their UI supports. HideSpecial and ShowSpecial form
 * a pair: the first records the object's active state before hiding it, and the second restores
 * that state.
 */
using System.Collections.Generic;
using UnityEngine;
using HUDSys.NGUIExtern;

namespace HUDSys
{
    class HUDUnit
    {
        protected HUDUnitScheme mScheme;
        protected GameObject mHUDUnitObj;  //HUD单元关联UNITY UI物体
        /// <summary>
        /// Children are released and refreshed in list order by Release and Refrash.
        /// </summary>
        protected List<HUDUnit> mChildrenUnits = new List<HUDUnit>();  //HUD单元的子物体们
        HUDTemplate hudTemplate;
        /// <summary>
        /// Starts as true, so calling ShowSpecial without an earlier HideSpecial activates the
        /// object.
        /// </summary>
        bool mHideSpecialMark = true; //为了屏蔽划过hud时候的一次镜像渲染

        /// <summary>
        /// HUD基础构造，，默认组件为空
        /// </summary>
        /// <param name="scheme">可以传空</param>
        public HUDUnit(eHUDUnit unitType, HUDUnitScheme scheme = null)
        {
            // The object comes from the warehouse pool and must be handed back through Release.
            mHUDUnitObj = HUDWarehouse.Instance.BorrowHUDUnit(unitType);
            mScheme = scheme;
            if (mScheme != null)
            {
                // The scheme can later swap in a replacement scheme through this callback, so
                // mScheme always points at the latest one.
                mScheme.SetUnitSchemeAction = (unitScheme) => {
                    mScheme = unitScheme;
                };
            }
        }
        /// <summary>
        /// 单元释放,继承重写，记得调父类
        /// </summary>
        public virtual void Release()
        {
            // Children are released first, and then this unit's own object is repaid to the pool.
            if (mChildrenUnits.Count > 0)
            {
                for (int i = 0; i < mChildrenUnits.Count; i++)
			    {
			        mChildrenUnits[i].Release();
			    }
            }
            mChildrenUnits.Clear();
            HUDWarehouse.Instance.RepayHUDUnit(mHUDUnitObj);        
        }
        /// <summary>
        /// 设置数字
        /// </summary>
        /// <returns></returns>
        public virtual bool SetInt(int var)
        {
            // The setters in this class return false, which tells callers this unit type does not
            // accept that kind of value.
            return false;
        }
        /// <summary>
        /// 设置小数
        /// </summary>
        /// <returns></returns>
        public virtual bool SetFloat(float var)
        {
            return false;
        }
        /// <summary>
        /// 设置字符串
        /// </summary>
        /// <returns></returns>
        public virtual bool SetString(string var)
        {
            return false;
        }
        /// <summary>
        /// 设置字符串带颜色
        /// </summary>
        /// <returns></returns>
        public virtual bool SetString(string var, Color color)
        {
            return false;
        }
        /// <summary>
        /// 设置字符串带颜色
        /// </summary>
        /// <returns></returns>
        public virtual bool SetString(string var, Color color, eHUDCombatMsgType combatMsgType)
        {
            return false;
        }
        /// <summary>
        /// 设置1张图片
        /// </summary>
        /// <returns></returns>
        public virtual bool SetSprite(string spriteName) 
        {
            return false;
        }
        /// <summary>
        /// 设置多张图片
        /// </summary>
        /// <returns></returns>
        public virtual bool SetSprites(List<string> spritesName)
        {
            return false;
        }
        /// <summary>
        /// 设置贴图
        /// </summary>
        /// <returns></returns>
        public virtual bool SetTexture(Texture texture) 
        {
            return false;
        }
        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <returns></returns>
        public virtual bool SetColor(eHUDUnitColor color)
        {
            return false;
        }
        /// <summary>
        /// 添加hud子物体，此排列是一层级排列
        /// </summary>
        /// <param name="hudUnits"></param>
        public void AddChildren(List<HUDUnit> hudUnits)
        {
            // A null or empty list returns before the layout is recomposed.
            if (hudUnits == null)
            {
                return;
            }
            if (hudUnits.Count == 0)
            {
                return;
            }
            //做绑定
            for (int i = 0; i < hudUnits.Count; i++)
            {
                if (hudUnits[i] != null && hudUnits[i].mHUDUnitObj != null)
                {
                    // Units that have a null UI object are not parented, but they are still added
                    // to mChildrenUnits below.
                    hudUnits[i].mHUDUnitObj.transform.SetParent(this.mHUDUnitObj.transform);
                }
            }
            //更新视图
            NGUIComposing nguiRelation = mHUDUnitObj.GetComponent<NGUIComposing>();
            if (nguiRelation == null)
            {
                nguiRelation = mHUDUnitObj.AddComponent<NGUIComposing>();
            }
            nguiRelation.Composing();
            mChildrenUnits.AddRange(hudUnits.FindAll(unit => unit != null));
        }
        public void AddChild(HUDUnit hudUnit, HUDObjectScheme scheme)
        {
            if (hudUnit == null)
            {
                return;
            }
            //做绑定
            if (hudUnit.mHUDUnitObj != null)
            {
                hudUnit.mHUDUnitObj.transform.SetParent(this.mHUDUnitObj.transform);
            }
            mChildrenUnits.Add(hudUnit);
            //排序
            int mNum = 0;
            HUDUnit matched;
            // Sibling indices follow the order of the object scheme's unit list. For example, if
            // the scheme lists Name then HPNormal and the children are [HP, Name], Name gets index
            // 0 and HP gets index 1. Scheme entries with no matching child are skipped and do not
            // consume an index.
            foreach (var i in scheme.UnitScheme)
            {
                // Find returns only the first child with a matching UnityType, so a second child
                // of the same type keeps its current sibling position.
                matched = mChildrenUnits.Find(unit=>unit.mScheme.UnityType == i.UnityType);
                if (matched != null)
                {
                    matched.mHUDUnitObj.transform.SetSiblingIndex(mNum);
                    mNum++;
                }
            }
            //重绘
            NGUIComposing nguiRelation = mHUDUnitObj.GetComponent<NGUIComposing>();
            if (nguiRelation == null)
            {
                nguiRelation = mHUDUnitObj.AddComponent<NGUIComposing>();
            }
            nguiRelation.Composing();
        }
        /// <summary>
        /// 查看是否包含传入元素
        /// </summary>
        /// <returns></returns>
        public virtual bool ContainElement(eHUDElement element)
        {
            if (mHUDUnitObj == null)
            {
                return false;
            }
            // The HUDTemplate component is looked up once and cached for later calls.
            if (hudTemplate == null)
            {
                hudTemplate = mHUDUnitObj.GetComponent<HUDTemplate>();
            }
            return hudTemplate.HaveElement(element);
        }
        public virtual void Refrash()
        {
            if (mChildrenUnits.Count > 0)
            {
                for (int i = 0; i < mChildrenUnits.Count; i++)
                {
                    // Refresh recurses through the whole child tree.
                    mChildrenUnits[i].Refrash();
                }
            }
        }
        /// <summary>
        /// 隐藏hud
        /// </summary>
        /// <param name="isHide"></param>
        public virtual void Hide(bool isHide)
        {
            if (mHUDUnitObj != null)
            {
                mHUDUnitObj.SetActive(!isHide);
            }
        }
        /// <summary>
        /// 为了屏蔽一次自动拷贝镜像渲染
        /// </summary>
        /// <param name="isHide"></param>
        public virtual void HideSpecial(bool isHide)
        {
            if (mHUDUnitObj == null)
            {
                return;
            }
            // Saves the state from before hiding so ShowSpecial can restore it. If HideSpecial is
            // called twice in a row, the second call saves the already hidden state.
            mHideSpecialMark = mHUDUnitObj.activeSelf;
            mHUDUnitObj.SetActive(!isHide);
        }
        public virtual void ShowSpecial()
        {
            if (mHUDUnitObj == null)
            {
                return;
            }
            // Restores the saved state: an object that was inactive before HideSpecial stays
            // inactive.
            mHUDUnitObj.SetActive(mHideSpecialMark);
        }
    }
}
