/*
 * Shows either the 3D model or a lock overlay for the selected monster in the upper-left area of
 * the handbook. The constructor opens the handbook render camera, and Release closes it and
 * unloads the current model. RefrashInfo unloads the previous skin before creating a new one, so
 * only one model is held at a time, and the load callback places that model under the monster
 * anchor. SetMonster hides or shows the model by scaling the anchor, then re-applies its position
 * after two fixed-update steps.
 */
using System.Collections;
using UnityEngine;
using PelnoTra;
using UniScene;
using Common;

namespace MonsterHandbook.UI
{
    class MHBLeftUpward : MHBUIBase
    {

        private UniScene.EntitySkin mMonsterSkin;
        private GameObject mLock;
        private Transform mMonsterOrigin;
        public MHBLeftUpward(Transform node, Transform root)
            : base(node, root, eMHBUIType.LeftUpward)
        {
            mMonsterOrigin = node.FindChild("monster");
            mLock = node.FindChild("lock").gameObject;
            Common.UIManager.Instance.OpenCamera(Common.CameraType.MonsterHandbook);
        }

        protected override void Release()
        {
            Common.UIManager.Instance.CloseCamera(Common.CameraType.MonsterHandbook);
            EntitySkinManager.Instance.UnLoad(mMonsterSkin);
        }

        public void RefrashInfo(Database.Cfgmonster_file cfg)
        {
            if (mMonsterSkin != null)
            {
                EntitySkinManager.Instance.UnLoad(mMonsterSkin);
            }
            Network.Messages.MonsterBook mb = mManager.GetMonsterBook(cfg.monster_id);
            // The model anchor is shown only when a record exists and its m_isUnlock is set;
            // otherwise the lock overlay is shown with the monster's name.
            bool isUnLock = mb != null;
            bool isReallyUnLock = false;
            if (isUnLock)
            {
                isReallyUnLock = mb.m_isUnlock;
            }
            mLock.SetActive(!isReallyUnLock);
            mMonsterOrigin.gameObject.SetActive(isReallyUnLock);

            string name = Database.Cfgmonster.Get(cfg.monster_id).ShowName;

            GameUtil.GetComponent<UILabel>(mLock, "unlock/name").text = name;
            GameUtil.GetComponent<UILabel>(mRoot, "head/Label").text = name;

            mMonsterSkin = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(
                0,
                UniScene.LayerUtils.UIRole);

            // Runs once the skin has loaded: parents the root under the anchor and scales it
            // uniformly by size*100, so a size of 1.2 gives 120. It also applies a fixed yaw of
            // -150 degrees and a fixed offset.
            mMonsterSkin.SetChangeCallback(delegate(int type, object param)
                 {
                     mMonsterSkin.root.parent = mMonsterOrigin;
                     mMonsterSkin.root.localScale = UnityEngine.Vector3.one * cfg.size * 100;
                     mMonsterSkin.root.localRotation = UnityEngine.Quaternion.Euler(0, -150, 0);
                     mMonsterSkin.root.localPosition = new UnityEngine.Vector3(-85, -42, 0);
                     RoleLoader.SetNormalShader(mMonsterSkin.GetSkin(SkinComponentsType.Body));
                 });
            
            Database.Cfgmonster cfgMonster = Database.Cfgmonster.GetFromDict(cfg.monster_id);
            if (cfg != null && cfgMonster != null)
            {
                mMonsterSkin.SetSkinPath(SkinComponentsType.Body, cfgMonster.modelPath);
            }
            mMonsterSkin.CheckAnimation("idle", SkinComponentsType.Count);
        }
        public void SetMonster(bool isShow)
        {
            // Scaling the anchor to zero hides the model while its GameObject stays active.
            mMonsterOrigin.localScale = isShow ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;

            if (mMonsterSkin != null)
            {
                Common.Root.coro.StartCoroutine(SetMonsterPos());
            }
        }

        /// <summary>
        /// Waits two fixed-update steps before putting the model back at its fixed local offset.
        /// </summary>
        private IEnumerator SetMonsterPos()
        {
            yield return new UnityEngine.WaitForFixedUpdate();
            yield return new UnityEngine.WaitForFixedUpdate();
            mMonsterSkin.root.localPosition = new UnityEngine.Vector3(-85, -42, 0);
        }
    }
}
