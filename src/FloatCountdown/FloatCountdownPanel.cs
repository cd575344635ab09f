/*
 * A UI scene with a top label, a bottom label and a sprite for a start countdown animation. Its
 * static helpers open and close it, reusing the instance that UIManager finds. Child widgets are
 * looked up once the UI resource loads. OnUpdate feeds frame time into a Clocks object that each
 * text setter re-arms, and that object's second callback hides and empties the top label. The
 * start sprite hides itself when its scale tween finishes.
 */
using UnityEngine;

namespace FloatCountdown
{   
    class FloatCountdownPanel : UIScene
	{
        private TweenScale mSpriteScale;
        private UISprite mStartCD;

        private UILabel mLabel;
        private UILabel mBottomLabel;
        private Common.CommonHelper.Clocks mClocks;

		public static FloatCountdownPanel Open()
		{
            // Returns the instance already found instead of opening another copy.
            FloatCountdownPanel mInfo = Common.UIManager.Instance.FindUISceneByType<FloatCountdownPanel>(false);
			if(mInfo != null)
			{
				return mInfo;
			}

            mInfo = Common.UIManager.Instance.OpenScene<FloatCountdownPanel>("UI/Panel/Countdown/FloatCountdown", false,true);
            mInfo.gameObject.SetActive(true);
		
			return mInfo;
		}

		public static void Close()
		{
            FloatCountdownPanel mInfo = Common.UIManager.Instance.FindUISceneByType<FloatCountdownPanel>(false);
			if(mInfo != null)
			{
                Common.UIManager.Instance.CloseScene(mInfo);
			}
		}

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            mLabel = rootTransform.FindChild("AnchorTop/countdownLabel").GetComponent<UILabel>();
            mBottomLabel = rootTransform.FindChild("AnchorBottom/countdownLabel").GetComponent<UILabel>();

            mStartCD = rootTransform.FindChild("startcountdown").GetComponent<UISprite>();

            mSpriteScale = mStartCD.GetComponent<TweenScale>();
            if (mSpriteScale != null)
            {
                // The sprite is hidden when the scale tween finishes, so each start number
                // disappears after its animation.
                mSpriteScale.SetOnFinished(() => {
                    mStartCD.gameObject.SetActive(false);
                });
            }

            mClocks = new Common.CommonHelper.Clocks(2f,false, () =>
            {

            }
            , () =>
            {
                // Only the top label is cleared here; nothing in this callback touches the bottom
                // label set by SetCountdownStrBottom.
                if (mLabel != null)
                {
                    mLabel.gameObject.SetActive(false);
                    mLabel.text = "";
                }
            }
            );

        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (mClocks != null)
			{
                mClocks.TimesUp(Time.deltaTime);
			}
        }

        public void SetCountdownStr(string value)
        {
            if (mLabel != null)
            {
                mLabel.gameObject.SetActive(true);
                mLabel.text = value;
				// Each new text re-arms the shared clock whose callback hides the top label.
				mClocks.SetAlarm();
            }
        }

        public void SetCountdownStrBottom(string value)
        {
            if (mBottomLabel != null)
            {
                mBottomLabel.gameObject.SetActive(true);
                mBottomLabel.text = value;
                mClocks.SetAlarm();
            }
        }

        private string mSpriteName = "";
        public void StartCountdown(string name)
        {
            // Repeating the current sprite name returns early, so the tween restarts only when the
            // number changes.
            if (mSpriteName == name)
            {
                return;
            }
            mSpriteName = name;
            mStartCD.gameObject.SetActive(true);
            // The scale is reset and the tween rewound before playing, so every number starts its
            // animation from the beginning.
            mStartCD.transform.localScale = Vector3.one;
            mStartCD.spriteName = name;
            mStartCD.MakePixelPerfect();
            mSpriteScale.enabled = true;
            mSpriteScale.ResetToBeginning();
            mSpriteScale.PlayForward();
        }
	}
}
