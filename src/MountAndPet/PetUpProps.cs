/*
 * Shows a pet's upgradeable attributes as slider rows, spends a configured material to raise them
 * through server requests, and animates the results. Open stores the pet data in a static field
 * before the scene loads, so OnUIResLoaded can build the panel from it. Reflush and Init both run
 * the same three refresh steps (rows, material, buttons); only Init draws the sliders straight to
 * their values. A non-init refresh queues changed rows in petUpPropsInfos, and three chained
 * coroutines then animate them over about 1.5 seconds. Signal handlers are added on load and
 * enable, and removed on disable and destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Config;
using Database;
using GF.ClientNetwork;
using Goods;
using Network;
using Network.Messages;
using PlayerStore;
using UICommon;
using UnityEngine;
using UniScene;
using SERVER_ACK_CODE = Network.Messages.SERVER_ACK_CODE;

namespace MountAndPet
{
    public class PetUpProps : UIScene
    {
        #region 面板基础内容


        /// <summary>
        /// Cached from the list on first use; disabled while the change animation plays.
        /// </summary>
        UIScrollView sv = null;

     
		UnityEngine.Transform m_list;
		UnityEngine.Transform m_node;

        float m_firstNodeY = 0f;

        UILabel m_stuffValue;
        UISprite m_stuffIcon;

		/// <summary>
		/// Count of the material item in bag 0, compared against the per-use cost before sending an
		/// upgrade.
		/// </summary>
		ulong m_stuffNumberAll;
		/// <summary>
		/// Material cost of one upgrade, read from the first row of the "pet_stronger" setting; 0
		/// when that row is missing or malformed.
		/// </summary>
		int m_stuffNumber;
		int m_stuffID;

		UnityEngine.Transform m_buttonSave;
        UnityEngine.Transform m_buttonUpOne;
        UnityEngine.Transform m_buttonUpTen;
        UnityEngine.Transform m_NoticeLab;
        /// <summary>
        /// Static, so the data given to Open survives until the scene finishes loading and
        /// OnUIResLoaded reads it; cleared in OnPreDestroy.
        /// </summary>
        private static MAPNode m_data;

        /// <summary>
        /// Reuses an existing panel by activating its root instead of loading the prefab again, and
        /// returns the instance in both cases.
        /// </summary>
        public static PetUpProps Open(MAPNode info)
        {
            m_data = info;
            PetUpProps tips = UIManager.Instance.FindUISceneByType<PetUpProps>();
            if (tips == null)
            {
                tips = UIManager.Instance.OpenScene<PetUpProps>("UI/Panel/MountAndPet/RidePetUpPanel", true);		
            }
            else
            {
                tips.rootGameObject.SetActive(true);
            }
            return tips;
        }


        /// <summary>
        /// Uses the non-init refresh path, so attributes with a pending change get the delayed
        /// slider and label animation.
        /// </summary>
        public void OnUpdatePet(MAPNode info)
        {
            m_data = info;
            Reflush(m_data);
        }

        //初始化
		override protected void OnUIResLoaded()
		{
            // Turned off while the panel is loaded and turned back on in OnPreDestroy.
            UIManager.Instance.ActiveCamera(Common.CameraType.CT_CAMERA_EFFECT, false);
			var trans = rootTransform.Find("Anchor/Offset/Up");
			m_list = trans.Find("List");
            m_node = trans.Find("List/0");
			m_firstNodeY = m_node.localPosition.y;
			m_stuffValue = trans.Find("Stuff/Value").GetComponent<UILabel>();
			m_stuffIcon = trans.Find("Stuff/Icon").GetComponent<UISprite>();

			m_buttonSave = trans.Find("ButtonSave");
			m_buttonUpOne = trans.Find("ButtonUpOne");
			m_buttonUpTen = trans.Find("ButtonUpTen");
			m_NoticeLab = trans.Find("Notice");

			UIEventListener.Get(m_buttonUpOne.gameObject).onClick += OnButtonUpOne;
			UIEventListener.Get(m_buttonUpTen.gameObject).onClick += OnButtonUpTen;
			UIEventListener.Get(m_buttonSave.gameObject).onClick += OnButtonSave;
			UIEventListener.Get(trans.Find("Stuff").gameObject).onClick += OnButtonStuff;
            UIEventListener.Get(trans.Find("ButtonClose").gameObject).onClick += btnClose;
            UIEventListener.Get(trans.Find("Mask").gameObject).onClick += btnClose;
            arrow = trans.Find("arrow").gameObject;

            // When the scene loads before any data is set, the rows stay empty until Init or
            // OnUpdatePet supplies it.
            if (m_data != null)
                Init(m_data);

            Game.Sig.goods.slot_GoodsUpdateOne += UpdateItem;
            Game.Sig.MountAndPet.slot_NoticeUpProps += Reflush;
            Game.Sig.MountAndPet.slot_NoticeSaveUpProps += Reflush;
            Singleton<VFXManager>.Instance.PreloadPrefab("ui/vfx_25_47");
        }

        /// <summary>
        /// Signal handler whose bag and slot arguments are ignored; any goods change re-reads the
        /// material count so the upgrade checks use the current amount.
        /// </summary>
        void UpdateItem(byte bagType = 0, byte sortId = 0)
        {
            if (m_data != null)
            {
                UpdateStuffUI(m_data);
            }
        }
        //销毁
		override protected void  OnPreDestroy()
		{

            // Destroys every list child above index 0, keeping the template row that m_node points
            // to.
            m_data = null;
            UIManager.Instance.ActiveCamera(Common.CameraType.CT_CAMERA_EFFECT, true);
            for (int i = m_list.childCount - 1; i > 0; --i)
            {
                GameObject.Destroy(m_list.GetChild(i).gameObject);
            }

            OnDisable();

		}

        /// <summary>
        /// Returns before setup has loaded, because the transforms used by Init are assigned only
        /// in OnUIResLoaded.
        /// </summary>
        void OnEnable()
        {
            if (!hasLoaded)
            {
                return;
            }


            // Removing each handler before adding it keeps a single registration, since
            // OnUIResLoaded has already added the same handlers and removing an absent handler
            // does nothing.
            Game.Sig.goods.slot_GoodsUpdateOne -= UpdateItem;
            Game.Sig.MountAndPet.slot_NoticeUpProps -= Reflush;
            Game.Sig.MountAndPet.slot_NoticeSaveUpProps -= Reflush;
            Game.Sig.goods.slot_GoodsUpdateOne += UpdateItem;
            Game.Sig.MountAndPet.slot_NoticeUpProps += Reflush;
            Game.Sig.MountAndPet.slot_NoticeSaveUpProps += Reflush;

            if (m_data != null)
            {
                Init(m_data);
            }
        }

        void OnDisable()
        {
            Game.Sig.goods.slot_GoodsUpdateOne -= UpdateItem;
            Game.Sig.MountAndPet.slot_NoticeUpProps -= Reflush;
            Game.Sig.MountAndPet.slot_NoticeSaveUpProps -= Reflush;
        }

        void Reflush(MAPNode data )
        {
            UpdateList(data);
            UpdateStuffUI(data);
            UpdateButton(data);
        }

        //显示或隐藏
		public void Init(MAPNode data)
		{
			// Passes isInit so sliders and labels are set directly without queuing the change
			// animation.
			m_data = data;
			UpdateList(data, true);
			UpdateStuffUI(data);
			UpdateButton(data);
		}

		private void OnButtonStuff(GameObject go)
		{
			Singleton<BaseTips>.Instance.TipsPanelShow(m_stuffID, go, true, null, null, null, true);
		}

		/// <summary>
		/// Sends a single-upgrade request when the material covers one use; otherwise it opens the
		/// item source panel for the material.
		/// </summary>
		private void OnButtonUpOne(GameObject go)
        {
		    if (m_stuffNumberAll >= (ulong)m_stuffNumber)
		    {
		        // OpCdHandle returns false while the shared operation cooldown (slot 0, 1.5
		        // seconds) is active, and a click in that window only plays the error sound.
		        bool onCooldown = !OperateCD.OpCdHandle(0, true, 1.5f);
		        if (onCooldown)
		        {
		            EventSound.play(EventSound.eSound.messagebox_button);
		            return;
		        }

		        var send = new U2GS_PetAddAtta();
		        send.m_petID = m_data.ID;
				send.m_num = 1;
		        Networker.Instance.SendMessage(send);
		        EventSound.play(EventSound.eSound.Normal_UI_Button);
		        return;
		    }
		    EventSound.play(EventSound.eSound.messagebox_button);
		    ItemJumpPanel.ItemJump(m_stuffID, UIPanelName.RidePetPanel, UIPanelName.RidePetInfoPanel);
		}

		private void OnButtonUpTen(GameObject go)
		{
		    // The cost is widened to long before multiplying so ten uses cannot overflow int; for
		    // example, a cost of 5 requires at least 50 items.
		    if (m_stuffNumberAll >= (ulong)(10L * m_stuffNumber))
		    {
		        bool onCooldown = !OperateCD.OpCdHandle(0, true, 1.5f);
		        if (onCooldown)
		        {
		            EventSound.play(EventSound.eSound.messagebox_button);
		            return;
		        }
               

		        var send = new U2GS_PetAddAtta();
		        send.m_petID = m_data.ID;
		        send.m_num = 10;
		        Networker.Instance.SendMessage(send);
		        EventSound.play(EventSound.eSound.Normal_UI_Button);
		        return;
		    }
		    EventSound.play(EventSound.eSound.messagebox_button);
		    ItemJumpPanel.ItemJump(m_stuffID, UIPanelName.RidePetPanel, UIPanelName.RidePetInfoPanel, UIPanelName.PetUpProps);
		}


		/// <summary>
		/// Asks the server to keep the pending attribute changes for this pet; UpdateButton also
		/// calls it with a null GameObject.
		/// </summary>
		private void OnButtonSave(GameObject go)
		{
			var send = new U2GS_PetAttaSave();
			send.m_petID = m_data.ID;
			Networker.Instance.SendMessage(send);
		}

        /// <summary>
        /// Builds one row per attribute that has a config entry and reuses children named by row
        /// index before cloning the template. It also fills petUpPropsInfos for the animation that
        /// starts at the end.
        /// </summary>
        void UpdateList(MAPNode data, bool isInit = false)
        {
            // Cleared first, so only rows changed by this refresh are animated.
            petUpPropsInfos.Clear();

            int index = 0;
            // The template background's height is the row spacing, and row n is placed at y = -h *
            // n.
            int h = m_node.Find("bg").GetComponent<UISprite>().height;

            for (int j = 0; j < data.UpPropsList.Count; ++j)
            {
                UpPropsNode mIpn = data.UpPropsList[j];
                AddProp mAp = null;
                // A linear search pairs the attribute with its pending change by key, and the
                // first match wins.
                for (int k = 0; data.UpTempList != null && k < data.UpTempList.Count; ++k)
                {
                    if (data.UpTempList[k].m_prop == mIpn.Key)
                    {
                        mAp = data.UpTempList[k];
                        break;
                    }
                }

				CfgbattlePropInfo bpi = Database.CfgbattlePropInfo.Get(mIpn.Key);
				// Skipped attributes don't advance index, so the rows stay contiguous with no
				// gaps.
				if (bpi == null) continue;

				var node = m_list.Find(index.ToString());
				if (node == null)
				{
					GameObject go = Instantiate(m_node.gameObject);
					node = go.transform;
					node.name = index.ToString();
					node.parent = m_list;
					node.localScale = Vector3.one;
				}

                node.transform.localPosition = new Vector3(m_node.localPosition.x, -h * index, 0f);
				node.gameObject.SetActive(true);

				UILabel mPropNameLabel = node.Find("Label").GetComponent<UILabel>();
				mPropNameLabel.text = bpi.desc;//"攻击";

				UILabel mNumberLabel = node.Find("Value").GetComponent<UILabel>();

				UISprite mUPSpr = node.Find("Up").GetComponent<UISprite>();
				UISprite mDOWNSpr = node.Find("Down").GetComponent<UISprite>();

                // A matching entry whose value is zero counts as no change.
                bool isChange = mAp != null && mAp.m_value != 0;
                
                UISlider mSliderUp = node.Find("Slider2").GetComponent<UISlider>();//静态按钮
                UISlider mSlider = node.Find("Slider").GetComponent<UISlider>();//动态按钮
                UILabel mNumberLabel2 = node.Find("Slider/Value").GetComponent<UILabel>();

                //各属性，进度条在没有洗练值的时候，按 属性数值/属性配置上限 来处理,如果有洗练值，按 属性数值+洗练数值/属性配置上限
                float realMaxValue = (float)(mIpn.MaxValue * data.StrongRate);

                if (realMaxValue != 0)
                {
                    // The cap is MaxValue times StrongRate; for example, MaxValue 100 at rate 1.5
                    // gives a cap of 150, and a Value of 90 with a pending +15 gives 105 / 150 =
                    // 0.7.
                    float percent = mAp != null ? ((float)(mIpn.Value + mAp.m_value) / realMaxValue) : ((float)(mIpn.Value) / realMaxValue);
                    // On init the dynamic slider jumps straight to the target, the static slider
                    // starts empty and the label shows Value/cap.
                    if (isInit)
                    {
                        mSliderUp.value = 0f;

                        mSlider.value = percent;

                        mNumberLabel2.text = string.Format("{0}/{1}", UIData.GetAttributrInfo(bpi.display, mIpn.Value, false), UIData.GetAttributrInfo(bpi.display, realMaxValue, false));
                    }
                    else
                    {
                        // On refresh the static slider shows the new level at once, while the
                        // dynamic slider and the labels are updated later by Delay.
                        if (isChange)
                        {
                            mSliderUp.value = percent;

                            petUpPropsInfos.Add(new PetUpPropsInfo(mSlider, percent, isChange, mNumberLabel, mAp, bpi, mNumberLabel2, realMaxValue, mIpn));
                        }
                    }
                }

				UISprite mIconSpr = node.Find("icon").GetComponent<UISprite>();
				mIconSpr.spriteName = "Attribute_" + bpi.propertyId;//"Attribute_0";
				mIconSpr.MakePixelPerfect();

				// Shows the background only on odd rows, which produces alternating stripes.
				node.Find("bg").gameObject.SetActive((index % 2 != 0) ? (true) : (false));

				index++;
			}

			// Removes leftover rows beyond the ones filled this time, but never goes below index
			// 1, so the template survives even when no row was built.
			for (int i = m_list.childCount - 1, iMin = Math.Max(index, 1); i >= iMin; --i)
			{
				GameObject.Destroy(m_list.GetChild(i).gameObject);
			}

			if (sv == null)
				sv = m_list.GetComponent<UIScrollView>();
			sv.ResetPosition();

            // A new chain starts on every refresh, so overlapping refreshes run overlapping
            // animations.
            StartCoroutine(Delay());
        }

        /// <summary>
        /// After 0.5 s, it locks scrolling, moves each queued dynamic slider to its target and
        /// fades in the row's delta text.
        /// </summary>
        IEnumerator Delay()
        {
            yield return new WaitForSeconds(0.5f);

            if (sv != null)
                sv.enabled = false;

            PetUpPropsInfo info = null;
            for (int i = 0; i < petUpPropsInfos.Count; ++i)
            {
                info = petUpPropsInfos[i];
                info.mSlider.value = info.mValue;

                string strInfo = UIData.GetAttributrInfo(info.mBpi.display, System.Math.Abs(info.mUpInfo.m_value), false);
                // A positive change is prefixed with "+", and in every case the text shows the
                // absolute value.
                info.mChangeValue.text = info.mUpInfo.m_value > 0 ? "+" + strInfo : strInfo;
                info.mChangeValue.transform.localScale = Vector3.one;

                TweenAlpha tween1 = info.mChangeValue.GetComponent<TweenAlpha>();
                tween1.enabled = true;
                tween1.PlayForward();

                TweenPosition tween2 = info.mChangeValue.GetComponent<TweenPosition>();
                tween2.enabled = true;
                tween2.PlayForward();
            }

            StartCoroutine(Delay2());
        }

        /// <summary>
        /// After another 0.5 s, it hides the delta text, writes the base Value/cap text under the
        /// slider and reverses the tweens.
        /// </summary>
        IEnumerator Delay2()
        {
            yield return new WaitForSeconds(0.5f);

            PetUpPropsInfo info = null;
            for (int i = 0; i < petUpPropsInfos.Count; ++i)
            {
                info = petUpPropsInfos[i];
                // Scaling to zero hides the delta label at once, while the reversed tweens reset
                // it for the next time it is shown.
                info.mChangeValue.transform.localScale = Vector3.zero;

                info.mValueLabel.text = string.Format("{0}/{1}", UIData.GetAttributrInfo(info.mBpi.display, info.mInfo.Value, false), UIData.GetAttributrInfo(info.mBpi.display, info.mRealMaxValue, false));

                TweenAlpha tween1 = info.mChangeValue.GetComponent<TweenAlpha>();
                tween1.PlayReverse();

                TweenPosition tween2 = info.mChangeValue.GetComponent<TweenPosition>();
                tween2.PlayReverse();
            }

            StartCoroutine(Delay3());
        }

        /// <summary>
        /// Unlocks scrolling once the earlier 0.5 s steps have finished.
        /// </summary>
        IEnumerator Delay3()
        {
            yield return new WaitForSeconds(0.5f);

            if (sv != null)
                sv.enabled = true;
        }

        /// <summary>
        /// Holds the widgets and values Delay and Delay2 need for one changed row: mChangeValue is
        /// the row's Value label, used for the delta, and mValueLabel is the label under the
        /// dynamic slider.
        /// </summary>
        public class PetUpPropsInfo
        {
            public PetUpPropsInfo(UISlider slider, float value, bool isChange, UILabel changeValue, AddProp upInfo, CfgbattlePropInfo bpi, UILabel valueLabel, float realMaxValue, UpPropsNode info)
            {
                mSlider = slider;
                mValue = value;
                mIsChange = isChange;
                mChangeValue = changeValue;
                mUpInfo = upInfo;
                mBpi = bpi;
                mValueLabel = valueLabel;
                mRealMaxValue = realMaxValue;
                mInfo = info;
            }

            public UISlider mSlider;
            public float mValue;
            public bool mIsChange;
            public UILabel mChangeValue;
            public AddProp mUpInfo;
            public CfgbattlePropInfo mBpi;
            public UILabel mValueLabel;
            public float mRealMaxValue;
            public UpPropsNode mInfo;
        }

        List<PetUpPropsInfo> petUpPropsInfos = new List<PetUpPropsInfo>();

        /// <summary>
        /// Reads the material item and per-use cost from global setup, then counts that item in bag
        /// 0 and shows its icon and requirement.
        /// </summary>
        void UpdateStuffUI(MAPNode info)
        {
            //初始化铭刻材料，数量
            m_stuffID = 0;
            m_stuffNumber = 0;

            // The first row is expected to be [item id, count per upgrade].
            int[][] equipImproveExpend = Cfgglobalsetup.GetIntArray_2d("pet_stronger");
            if (equipImproveExpend != null)
            {
                int[] arr = equipImproveExpend[0];
                if (arr != null && arr.Length == 2)
                {
                    m_stuffID = arr[0];
                    m_stuffNumber = arr[1];
                }
            }

            // Counts are taken fresh here, so the upgrade button checks use this value until the
            // next refresh.
            m_stuffNumberAll = (ulong)BackpackInfoManager.GetItemNum(0, m_stuffID);

            Cfgitem petStuffInfo = Cfgitem.Get(m_stuffID);
            UIResourPath.SetAllIcon(ResourceType.Item, m_stuffIcon, petStuffInfo == null ? "" : petStuffInfo.iconPath.ToString());
            UILabelTool.SetMaterial(m_stuffValue, m_stuffID, m_stuffNumber);

            // For a pet that isn't lit, the material text is replaced with placeholder dashes.
            if (!info.IsLight)
            {
                m_stuffValue.text = "-/-";
            }
        }
        /// <summary>
        /// Hides the upgrade buttons when every capped attribute has reached its limit, and grays
        /// them out for pets that can't be upgraded.
        /// </summary>
        void UpdateButton(MAPNode info)
        {
            //判断是否所有的属性值均已达上限
            bool hasSaved = info.UpTempList != null && info.UpTempList.Count > 0;
            // Stays true unless some attribute with a nonzero cap is still below it; with an empty
            // attribute list it stays true.
            bool isUp = true;

            for (int i = 0; i < info.UpPropsList.Count; ++i)
            {
                UpPropsNode mIpn = info.UpPropsList[i];
                AddProp mAp = null;
                for (int j = 0; info.UpTempList != null && j < info.UpTempList.Count; ++j)
                {
                    if (info.UpTempList[j].m_prop == mIpn.Key)
                    {
                        mAp = info.UpTempList[j];
                        break;
                    }
                }

                // Truncated to int here, unlike UpdateList; for example, MaxValue 33 at rate 1.5
                // gives a cap of 49 here but 49.5 for the slider.
                int realMaxValue = (int)(mIpn.MaxValue * info.StrongRate);
                if (realMaxValue != 0)
                {
                    if (mAp != null)
                    {
                        if (mIpn.Value + mAp.m_value < realMaxValue)
                            isUp = false;
                    }
                    else
                    {
                        if (mIpn.Value < realMaxValue)
                            isUp = false;
                    }
                }
            }

            // Once every attribute is full, the notice label replaces both upgrade buttons.
            m_buttonUpOne.gameObject.SetActive(!isUp);
            m_buttonUpTen.gameObject.SetActive(!isUp);
            m_NoticeLab.gameObject.SetActive(isUp);

            // Any pending changes trigger a save request each time this runs.
            if (hasSaved)
            {
                OnButtonSave(null);
            }

            // Only a lit pet that isn't special can be upgraded; otherwise the buttons are tinted
            // gray and their colliders disabled so clicks don't register.
            bool CanUp = info.IsLight && !info.IsSpecial;
            m_buttonUpOne.GetComponent<UISprite>().color = CanUp ? (Color.white) : (Color.gray);
            m_buttonUpOne.GetComponent<BoxCollider>().enabled = CanUp;
            m_buttonUpTen.GetComponent<UISprite>().color = CanUp ? (Color.white) : (Color.gray);
            m_buttonUpTen.GetComponent<BoxCollider>().enabled = CanUp;
        }

        /// <summary>
        /// Assigns the loaded texture and records it in m_dynaUsedTextures when both the texture
        /// and the target exist; otherwise the loaded texture is unloaded again.
        /// </summary>
        void _LoadTexture(UITexture bgTexture, string path)
        {
            TextureLoader.AsyncLoadTexture(path, (retObject) =>
            {
                Texture2D tex = retObject as Texture2D;
                if (bgTexture != null && tex != null)
                {
                    bgTexture.mainTexture = tex;
                    m_dynaUsedTextures.Add(tex);
                }
                else
                    TextureLoader.UnloadTexture(ref tex);
            });
        }
        private GameObject arrow = null;
        /// <summary>
        /// Shared by the close button and the background mask.
        /// </summary>
        void btnClose(GameObject go)
        {
            UIManager.Instance.CloseScene(this);
        }
        #endregion
    }
}
