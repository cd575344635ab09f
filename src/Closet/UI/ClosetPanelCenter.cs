/*
 * Center area of the closet screen holding the 3D player model. The constructor builds the model
 * under the Player node, opens the closet camera, hooks dragging to rotate the model and
 * subscribes to fashion results. Release closes the camera and unsubscribes. When mSwitch is set,
 * ResetCore rebuilds the model after mValueTrigger fashion results have arrived.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Closet.UI
{
    class ClosetPanelCenter : ClosetUIBase
    {
        #region Filed

        PlayerSkinUI mPlayerSkinUI;//玩家对象
        Transform mPlayerOrigain;//玩家的原始坐标
        GameObject mPlayerDrag;//层级节点
        /// <summary>
        /// When true, incoming fashion results are counted in mResultValue until they reach
        /// mValueTrigger, and then the model is rebuilt.
        /// </summary>
        bool mSwitch = false;
        int mValueTrigger = 0;
        int mResultValue = 0;
        #endregion

        public ClosetPanelCenter(Transform node, Transform root)
            : base(node, root, eClosetUIType.CpCenter)
        {
            mPlayerOrigain = node.FindChild("Player");
            mPlayerDrag = node.FindChild("Drag").gameObject;
            //创建玩家
            CreatePlayer();
            //开启摄像机
            Common.UIManager.Instance.OpenCamera(Common.CameraType.CLOSET);
            UIEventListener.Get(mPlayerDrag.gameObject).onDrag = OnDrag_Role;
            mManager.FashionOperateResultEvent += new Closet.Model.FashionOperateResult(MManager_FashionOperateResultEvent);
        }
        protected override void Release()
        {
            if (Common.UIManager.Instance != null)
                Common.UIManager.Instance.CloseCamera(Common.CameraType.CLOSET);
            mManager.FashionOperateResultEvent -= new Closet.Model.FashionOperateResult(MManager_FashionOperateResultEvent);
        }
        #region Logic Rule
        //创建玩家对象
        private void CreatePlayer()
        {
            //首先保存之前的状态，只有下层操作成功才会吧初始状态吸收
            mManager.SaveStartState();
            //添加3D对象
            GameUtil.AddRole(ref mPlayerSkinUI, true);
            //设置相应的坐标和相关数据
            if (mPlayerSkinUI != null)
            {
                // Parents the model under the Player node with a 180 degree Y rotation.
                mPlayerSkinUI.SetModelParent(mPlayerOrigain.gameObject, null, new Vector3(0, 180, 0), 1);
                mPlayerSkinUI.canDrag = true;
                // A one-element array holding 0 is passed as the fashion list.
                int[] ids = new int[1];
                SetFashion(ids);
            }
        }

        public void ShowPlayer(bool show)
        {
            // Toggles both the Player node and the model's hideUIModel flag together.
            mPlayerOrigain.gameObject.SetActive(show);
            if (mPlayerSkinUI != null)
                mPlayerSkinUI.hideUIModel = !show;
        }

        /// <summary>
        /// Resets the Player node to a fixed local position, zero rotation and a scale of 100,
        /// reparents the model (last argument 5 here, 1 in CreatePlayer) and applies the ids as a
        /// list. mPlayerSkinUI must not be null.
        /// </summary>
        public void SetFashion(params int[] fashionId)
        {
            mPlayerOrigain.transform.localPosition = new Vector3(-150, -250, 0);
            mPlayerOrigain.transform.localEulerAngles = new Vector3(0, 0, 0);
            mPlayerOrigain.transform.localScale = new Vector3(100, 100, 100);
            mPlayerSkinUI.SetModelParent(mPlayerOrigain.gameObject, null, new Vector3(0, 180, 0), 5);
            mPlayerSkinUI.SetFashion(new List<int>(fashionId));
        }

        public void Reset()
        {
        }


        public override void Update()
        {
            base.Update();
        }
        #endregion

        #region Event
        /// <summary>
        /// 人物旋转
        /// </summary>
        public void OnDrag_Role(GameObject go, Vector2 m)
        {
            // A missing model, skin or body skips the rotation.
            if (mPlayerSkinUI == null)
                return;
            if (mPlayerSkinUI.skin == null)
                return;
            if (mPlayerSkinUI.skin.body == null)
                return;
            // Horizontal drag rotates the body's parent about Y; a drag of 10 to the right turns
            // it by -10 degrees.
            mPlayerSkinUI.skin.body.transform.parent.Rotate(0, -m.x, 0);
        }
        private void MManager_FashionOperateResultEvent(Network.Messages.GS2U_FashionResult msg)
        {
            // Ignored unless mSwitch is set; with mValueTrigger 2, the second result triggers
            // ResetCore.
            if (!mSwitch)
                return;
            mResultValue++;
            if (mResultValue < mValueTrigger)
                return;
            ResetCore();
        }
        /// <summary>
        /// Destroys and recreates the model, which saves the start state again through
        /// CreatePlayer, then clears both counters and mSwitch.
        /// </summary>
        private void ResetCore()
        {
            if (mPlayerSkinUI != null)
            {
                mPlayerSkinUI.Destroy();
                CreatePlayer();
            }
            mValueTrigger = 0;
            mResultValue = 0;
            mSwitch = false;
        }
        #endregion

    }
}
