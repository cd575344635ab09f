/*
 * Shows a task notice for tasks whose star value reaches the TASK_NOTICE_LEVEL threshold. Open
 * stores the star count, content and name in statics and plays a sound. After load the panel hides
 * its text, resets every star sprite and runs a coroutine chain that lights one star at a time.
 * ShowOver reveals the text and enables closing only after the last star's animation ends.
 * OnPreDestroy puts the statics back to their defaults.
 */
using Database;
using System.Collections;
using System.Collections.Generic;

using System;
using UnityEngine;
using UniScene;
using Locale;
using UICommon;
using Common;
using DataCenter;

namespace TaskSys
{
    public class TaskNoticePanel : UIScene
    {
        /// <summary>
        /// Filled from the star sprites under mStarRoot in Init; PlayAnimatin indexes it by star
        /// position.
        /// </summary>
        List<UISprite> mStarHeap = new List<UISprite>();
        uint mCurrentStar = 0;

        #region GUI
        Transform mStarRoot;
        GameObject mTextBack;
        UILabel mTaskContent;
        UILabel mTaskName;
        Transform mVfxRoot;
        VFXffect mVfx;
        GameObject mTips;
        #endregion

        #region socket
        static uint mStar = 1;
        static string mContent = "";
        static string mName = "";
        #endregion

        public static TaskNoticePanel Open(uint star, string content, string name)
        {
            // A star value below the notice level returns null without opening the panel, so
            // callers get null for low-rarity tasks.
            if (star < (uint)task_taskrarity.TASK_NOTICE_LEVEL)
                return null;
            mStar = star;
            mContent = content;
            mName = name;
            EventSound.play((uint)EventSound.Type.Task_Award);
            TaskNoticePanel mScene = Common.UIManager.Instance.FindUISceneByType<TaskNoticePanel>();
            if (null == mScene)
            {
                mScene = Common.UIManager.Instance.OpenScene<TaskNoticePanel>("UI/Panel/Task/TaskNoticePanel");
            }
            return mScene;
        }

        public static void Close()
        {
            TaskNoticePanel mScene = Common.UIManager.Instance.FindUISceneByType<TaskNoticePanel>();
            if (null != mScene)
            {
                Common.UIManager.Instance.CloseScene(mScene);
            }
        }

        public override UISceneType sceneType
        {
            get
            {
                return UISceneType.TOP;
            }
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            mStarRoot = _rootTransform.FindChild("Anchor/Top/star");
            mVfxRoot = _rootTransform.FindChild("Anchor/Top/vfx");
            mTextBack = _rootTransform.FindChild("Anchor/Top/textBack").gameObject;
            mTaskName = GameUtil.GetComponent<UILabel>(_rootGameObject, "Anchor/Top/name");
            mTaskContent = GameUtil.GetComponent<UILabel>(_rootGameObject, "Anchor/Top/content");
            mTips = _rootTransform.FindChild("Anchor/Top/tips").gameObject;

            mTaskName.gameObject.SetActive(false);
            mTaskContent.gameObject.SetActive(false);
            mTips.SetActive(false);
            mTextBack.SetActive(false);
            Init();
        }

        protected override void OnPreDestroy()
        {
            // Restores the defaults so the next Open starts from a known star count and empty
            // text.
            mStar = 1;
            mContent = "";
            mName = "";
            base.OnPreDestroy();
        }

        void Init()
        {
            mCurrentStar = 0;
            mTaskContent.text = mContent;
            mTaskName.text = mName;
            UISprite[] arrStars = mStarRoot.GetComponentsInChildren<UISprite>();
            mStarHeap = new List<UISprite>(arrStars);
            // Every star starts as the unlit sprite before the animation lights the first mStar of
            // them.
            mStarHeap.ForEach(item => { item.spriteName = "BG_Star_0"; });
            this.StartCoroutine(PlayAnimatin(0));
        }

        void ShowOver()
        {
            // The close handler is attached only here, so clicking close does nothing until the
            // star animation has finished.
            UIEventListener.Get(_rootTransform.FindChild("Anchor/Top/close").gameObject).onClick = (go) =>
            {
                Close();
            };
            mTaskName.gameObject.SetActive(true);
            mTaskContent.gameObject.SetActive(true);
            mTips.SetActive(true);
            mTextBack.SetActive(true);

        }

        IEnumerator PlayAnimatin(int index)
        {
            // mStar must not exceed the number of star sprites, or mStarHeap[index] throws. For
            // example, with mStar = 3, indices 0 to 2 are lit and index 3 calls ShowOver.
            if (index < mStar)
            {
                // Every lit star uses the sprite for the total count; with mStar = 3 each one
                // becomes "Star_2".
                mStarHeap[index].spriteName = "Star_" + (mStar - 1);//调用客户端静态图片
                Animation animationCom = mStarHeap[index].GetComponent<Animation>();
                animationCom["vfx_25_51"].speed = 6f;
                animationCom.Play();
                EventSound.play((uint)EventSound.Type.Task_Star);

                // Yields one frame at a time until this star's animation stops, so the stars play
                // one after another.
                while (animationCom.isPlaying)
                {
                    yield return false;
                }

                // Starts a new coroutine for the next index instead of looping, so each star runs
                // in its own coroutine.
                this.StartCoroutine(PlayAnimatin(index + 1));
            }
            else
            {
                ShowOver();
            }
            yield return true;
        }

    }
}
