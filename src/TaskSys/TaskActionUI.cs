/*
 * Drives the task-action panel, which has four parts: a progress button, a collect prompt, a
 * one-shot use-item button and a protection notice. Open reuses a live instance or loads the
 * prefab, and OnUIResLoaded caches every child reference the other methods read, so those methods
 * need the resources loaded first. ReadBar and CountDown both fill the shared on-button sprite,
 * and ReadBar also turns the effect node's parent to follow progress. The two effects arrive
 * through asynchronous load callbacks, so their fields can stay null and each use checks them
 * first.
 */
using UnityEngine;
using UniScene;

namespace TaskSys
{
    class TaskActionUI : UIScene
    {
        const float VFXRadius = 45f;

        GameObject mProtectionUI = null;//疲劳提示UI
        GameObject mCollectRT = null;// 收集图标
        UILabel mCollectLabel = null;//收集文字描述
        Transform mCollectItemNode = null;//图标挂载点
        UIEventListener mCollectBtn = null;//收集按钮

        VFXffect mReadbarVfx = null;
        VFXffect mCollectRTVfx = null;
        Transform mReadbarVfxNode = null;
        UISprite mProgressSpriteCD = null;
        UISprite mProgressSprite = null;
        UISprite mProgressSpriteOnBtn = null;
        UIEventListener mButton = null;
        UIProgressBar mReadBar = null;
        UILabel mReadBarLabel = null;
        GameObject mUseItemParent = null; 

        public static TaskActionUI Open()
        {
            // Reuses the instance the UI manager already tracks and only reactivates it, so a
            // hidden panel keeps its cached references and loaded effects.
            TaskActionUI mScene = Common.UIManager.Instance.FindUISceneByType<TaskActionUI>();
            if (null == mScene)
            {
                mScene = Common.UIManager.Instance.OpenScene<TaskActionUI>("UI/Panel/Task/TaskActionUI");
            }
            else
            {
                mScene.gameObject.SetActive(true);
            }
            return mScene;
        }

        public static void Close()
        {
            TaskActionUI mScene = Common.UIManager.Instance.FindUISceneByType<TaskActionUI>();
            if (null != mScene)
            {
                Common.UIManager.Instance.CloseScene(mScene);
            }
        }


        protected override void OnUIResLoaded()
        {
            // Every reference cached here is dereferenced later without a null check, apart from
            // the effect fields, so a prefab missing any of these paths fails at this point.
            mReadBar = rootTransform.FindChild("Anchor/Offset/ReadBar").GetComponent<UIProgressBar>();
            mReadBarLabel = rootTransform.FindChild("Anchor/Offset/Button/msg_Label").GetComponent<UILabel>();
            mUseItemParent = rootTransform.FindChild("Anchor/Offset/UseItem").gameObject;
            mButton = UIEventListener.Get(rootTransform.FindChild("Anchor/Offset/Button").gameObject);
            mProgressSprite = rootTransform.FindChild("Anchor/Offset/Button/Sprite").GetComponent<UISprite>();
            mProgressSpriteCD = rootTransform.FindChild("Anchor/Offset/Button/CountDown").GetComponent<UISprite>();
            mProgressSpriteOnBtn = GameUtil.GetComponent<UISprite>(rootTransform, "AnchorBT/CollectRT/process");
            mReadbarVfxNode = rootTransform.FindChild("Anchor/Offset/Button/Sprite/Node/VFX").transform;
            mCollectRT = rootTransform.FindChild("AnchorBT/CollectRT").gameObject;

            mCollectLabel = rootTransform.FindChild("AnchorBT/CollectRT/Label").GetComponent<UILabel>();
            mCollectItemNode = rootTransform.FindChild("AnchorBT/CollectRT/node");
            mCollectBtn = UIEventListener.Get(rootTransform.FindChild("AnchorBT/CollectRT/Button").gameObject);


            mProtectionUI = rootTransform.FindChild("AnchorBottom/ProtectionTaskUI").gameObject;

            mProtectionUI.transform.FindChild("Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.task_transform);

            // The callback may run after this method returns, so mReadbarVfx stays null until
            // then; the effect is parented under the rotating node, moved onto the UI layer and
            // started hidden.
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_61", false, (_vfx, arrObj) =>
                {
                    if (null == _vfx)
                        return;
                    mReadbarVfx = _vfx;
                    mReadbarVfx.transform.parent = mReadbarVfxNode.transform;
                    Common.UnityUtils.SetLayerRecursively(mReadbarVfx.transform, LayerUtils.UI, true);
                    mReadbarVfx.transform.localPosition = new Vector3(0, 0, 0);
                    mReadbarVfx.transform.localScale = new Vector3(70, 70, 70);
                    mReadbarVfx.gameObject.SetActive(false);
                }, mReadbarVfxNode.transform);

        }

        protected override void OnStart()
        {

        }

        protected override void OnPreDestroy()
        {
            // Effects are released through the same manager that loaded them.
            if (null != mReadbarVfx)
            {
                VFXManager.Instance.Unload(mReadbarVfx.transform);
            }
            if (null != mCollectRTVfx)
            {
                VFXManager.Instance.Unload(mCollectRTVfx.transform);
            }
        }

        public override void OnUpdate()
        {
            // Runs every frame and sets the collect effect's x scale to 44.3, which overrides the
            // 75 that CollectBtn assigns as soon as the next update runs.
            if (null != mCollectRTVfx)
            {
                mCollectRTVfx.transform.localScale = new Vector3(44.3f, 70, 70);
            }
        }
        
        public void Reset()
        {
            // Only hides the progress effect; fills, handlers and the collect prompt are left
            // unchanged.
            if (mReadbarVfx != null)
                mReadbarVfx.gameObject.SetActive(false);
        }

        #region 
        public void CollectBtn(bool value, int itemID, System.Action doSth)
        {
            // A false value returns without hiding anything; CloseReadbar is what hides the
            // prompt.
            if (!value) return;
            mCollectRT.gameObject.SetActive(value);
            GameUtil.GetComponent<UISprite>(mCollectRT, "process").fillAmount = 0f;

            // Removes only the first child of the icon node before SetItem adds the new icon, so
            // at most one earlier icon is cleared per call.
            if (mCollectItemNode.childCount > 0)
                GameObject.Destroy(mCollectItemNode.GetChild(0).gameObject);

            ItemSet.SetItem(mCollectItemNode.gameObject, itemID, 1, false, false);
            mCollectLabel.text = Database.Cfgitem.Get(itemID).desc;
            // Assigns onClick on the listener; the handler then replaces onClick with an empty delegate,
            // so each showing responds to one click only. A repeated call before a click replaces
            // the handler of the earlier call.
            mCollectBtn.onClick = (GameObject go) =>
            {
                EventSound.play((uint)EventSound.Type.UI_Close);
                if (null != doSth)
                {
                    doSth();
                }
                mCollectBtn.onClick = (GameObject obj) => { };
            };

            //播放VFX
            if (null == mCollectRTVfx)
            {
                // The callback checks mCollectRTVfx again because a second call made before the
                // first load finishes starts another load; whichever copy lands second is
                // unloaded, which leaves a single effect.
                VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_107", false, (_vfx, arrObj) =>
                {
                    if (null == _vfx)
                        return;
                    if (null != mCollectRTVfx)
                    {
                        VFXManager.Instance.Unload(_vfx.transform);
                        return;
                    }
                    mCollectRTVfx = _vfx;
                    mCollectRTVfx.transform.parent = mCollectRT.transform;
                    mCollectRTVfx.gameObject.SetActive(true);
                    Common.UnityUtils.SetLayerRecursively(mCollectRTVfx.transform, mCollectRT.layer, true);
                    mCollectRTVfx.Play();
                    mCollectRTVfx.transform.localPosition = new Vector3(0, -4.9f, 0);
                    mCollectRTVfx.transform.localScale = new Vector3(75, 70, 70);
                    // Sets the effect's render queue against the prompt's "back" sprite.
                    UIVFXRenderQueue.SetUIVFXRenderQueue(mCollectRTVfx, GameUtil.GetComponent<UISprite>(mCollectRT, "back"));
                }, mCollectRT.transform);
            }
            // Covers an effect that already exists from an earlier call: it is reparented, its
            // scale is reset and it plays again.
            if (null != mCollectRTVfx)
            {
                mCollectRTVfx.transform.parent = mCollectRT.transform;
                mCollectRTVfx.transform.localScale = new Vector3(75, 70, 70);
                mCollectRTVfx.gameObject.SetActive(true);
                mCollectRTVfx.Play();
            }
        }
        #endregion

        public void CountDown(float value)
        {
            // Clamping keeps fill amounts in 0..1; for example, 1.3 becomes 1.
            value = Mathf.Clamp(value, 0f, 1f);
            mProgressSpriteCD.fillAmount = value;
            mProgressSpriteOnBtn.fillAmount = value;
        }

        /// <summary>
        /// The name argument is not read; the label is set in InitClikBtn.
        /// </summary>
        public void ReadBar(float value, string name)
        {
            value = Mathf.Clamp(value, 0f, 1f);
            mProgressSprite.fillAmount = value;
            mProgressSpriteOnBtn.fillAmount = value;

            // Full progress gives 0 degrees; for example, 0.25 gives 360 - 90 = 270, so the node's
            // parent turns as progress grows.
            float eularZ = 360f - value * 360f;
            mReadbarVfxNode.parent.eulerAngles = new Vector3(0, 0, eularZ);

            if (null != mReadbarVfx)
            {
                mReadbarVfx.gameObject.SetActive(false);
            }

            // Clears the countdown ring so that only one of the two fills shows on the button.
            mProgressSpriteCD.fillAmount = 0f;
        }


        public void CloseReadbar()
        {
            // Before the resources load the cached fields are null, so this early return is what
            // lets callers use this method at any time.
            if (!this.hasLoaded)
            {
                return;
            }
            mCollectRT.gameObject.SetActive(false);
            mButton.gameObject.SetActive(false);
            if (null != mReadbarVfx)
            {
                mReadbarVfx.gameObject.SetActive(false);
            }
        }


        public void CreateUseItem(int id, System.Action action)
        {
            // Each call places a new item object under the shared parent; its click runs the
            // action once, destroys that object and hides the parent.
            GameObject go = ItemSet.SetItem(mUseItemParent, id, 1, false, false);
            UIEventListener mListener = UIEventListener.Get(go);
            mUseItemParent.SetActive(true);

            // Copies the action into its own local so the closure calls it, rather than the
            // captured parameter.
            System.Action listenerAction = action;
            mListener.onClick = (go1) =>
            {
                if (null != listenerAction)
                {
                    listenerAction();
                }

                GameObject.Destroy(go);
                mUseItemParent.SetActive(false);
            };
        }

        public void InitClikBtn(string name, System.Action action)
        {
            // Hides the button and replaces any earlier click handler; the caller has to activate
            // the button for it to be seen.
            mButton.gameObject.SetActive(false);
            mReadBarLabel.text = name;
            mButton.onClick = (go) =>
            {
                if (null != action)
                {
                    action();
                }
            };

            //形理条初始化
            mProgressSprite.fillAmount = 0f;
            mProgressSpriteOnBtn.fillAmount = 0f;
        }

        public void ClikBtn()
        {
            if (null != mButton && null != mButton.onClick)
            {
                // Passes null as the GameObject; the handler set in InitClikBtn ignores its
                // argument, so code can trigger the action as if the button were pressed.
                mButton.onClick.Invoke(null);
            }
        }

        public void OpenProtectionUI(bool isOpen)
        {
            mProtectionUI.gameObject.SetActive(isOpen);
        }
    }
}
