/*
 * Acts as the anchor object of one HUD. Its object is parented under the panel's immovable show
 * node, and it offers getters and setters for its world and local position and its name, plus a
 * re-layout call. Child units such as the title and buff counter call Composing on this root after
 * they change size or visibility.
 */
using UnityEngine;
using HUDSys.NGUIExtern;

namespace HUDSys
{
    class HUDUnitRoot : HUDUnit
    {
        HUDObjectScheme mObjectScheme;
        public HUDUnitRoot(HUDObjectScheme scheme, bool isStatic = true):base(eHUDUnit.RootUnit)
        {
            //HUD的根，绑定后面需要的组件
            if (this.mHUDUnitObj != null) 
            {
                // HUDPanel.Instance() opens or reactivates the panel, and the root object is
                // parented under its UINodeImmovableShow node.
                this.mHUDUnitObj.transform.SetParent(isStatic ? HUDPanel.Instance().UINodeImmovableShow : HUDPanel.Instance().UINodeImmovableShow);
                // The object scheme is stored only when a UI object was borrowed.
                this.mObjectScheme = scheme;
            }
        }
        /// <summary>
        /// 设置锚位置
        /// </summary>
        /// <param name="location"></param>
        public void SetLocation(Vector3 location)
        {
            if (this.mHUDUnitObj != null)
            {
                // SetLocation uses world space and SetLocalLocation uses space relative to the
                // show node; the getters below follow the same split.
                this.mHUDUnitObj.transform.position = location;
            }
        }
        public void SetLocalLocation(Vector3 location)
        {
            if (this.mHUDUnitObj != null)
            {
                this.mHUDUnitObj.transform.localPosition = location;
            }
        }
        /// <summary>
        /// 设置命名
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            if (this.mHUDUnitObj != null)
            {
                this.mHUDUnitObj.name = name;
            }
        }
        public Vector3 GetLocation()
        {
            if (this.mHUDUnitObj != null)
            {
                return this.mHUDUnitObj.transform.position;
            }
            // Returns Vector3.zero when no UI object was borrowed.
            return Vector3.zero;
        }
        public Vector3 GetLocalLocation()
        {
            if (this.mHUDUnitObj != null)
            {
                return this.mHUDUnitObj.transform.localPosition;
            }
            return Vector3.zero;
        }
        public Transform GetTransform()
        {
            // Unlike the other accessors, this one has no null check on the UI object.
            return mHUDUnitObj.transform;
        }

        public void Composing()
        {
            if (this.mHUDUnitObj != null)
            {
                // Relies on an NGUIComposing component already being on the root; AddChild and
                // AddChildren add one when they first attach children.
                this.mHUDUnitObj.GetComponent<NGUIComposing>().Composing();
            }
        }

        public bool IsHide()
        {
            // Uses activeSelf, so the result ignores whether a parent node is hidden.
            return !this.mHUDUnitObj.activeSelf;
        }
    }
}
