/*
 * Drives the pet territory screen: it shows one card per territory held by MAndPManager, lets the
 * player page between cards with arrow buttons or page points, and shows a 3D model whose
 * animation and effect follow whether the current territory is exploited. Open checks a server
 * flag, stores the wanted index in the static currentIndex, and then either loads the scene (whose
 * OnUIResLoaded caches widgets and calls InitMain) or reactivates the open one. Server updates
 * come back through UpdateMain, UpdateOneTerritory, UpdatePetCount and UpdateEnergy. Exploited
 * territories whose refresh time has reached their end time are queued in the static resultList
 * and shown one at a time in a result panel, which a once-per-second CountDown confirms by itself
 * when its time runs out. The selection, edit, search and raid sub-panels are attached lazily to
 * their cached objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Database;
using Common;
using Locale;
using UICommon;
using Network.Messages;
using UniScene;
using Goods;

namespace MountAndPet
{
    public class PetTerritoryPanel : MaximizeBasePanel 
    {
        /// <summary>
        /// Loads a background texture asynchronously into bgTex. The local tPanel lets the callback
        /// test whether the panel still exists, since Unity's overloaded comparison treats a
        /// destroyed MonoBehaviour as null. If the panel is alive, the texture is kept in
        /// m_dynaUsedTextures. If it is gone, the texture is unloaded at once. The local is cleared
        /// after the first callback.
        /// </summary>
        private void InitBgPic(UITexture bgTex, string path) {
            var tPanel = this;
            TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject) {
                var tex = retObject as Texture2D;

                if (tPanel != null) {
                    if (bgTex != null && tex != null) {
                        bgTex.mainTexture = tex;
                    }

                    m_dynaUsedTextures.Add(tex);
                }
                else {
                    TextureLoader.UnloadTexture(ref tex);
                }
                tPanel = null;
            }, 0);
        }

        /// <summary>
        /// Returns null and shows a prompt when the server flag read here is false. Otherwise it
        /// returns the panel, which is either newly opened or the one already in the scene.
        /// </summary>
        public static PetTerritoryPanel Open(int OpenIndex=0)
        {
            bool up=Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673616);
            if(!up)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.personality_noPicFunc), null, null, 0, MsgPriority.Low, true, true);
                return null;
            }

            // This is set before the scene opens so that InitMain, which runs later from
            // OnUIResLoaded, shows this card first.
            currentIndex = OpenIndex;
            var panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>(true);

            if (panel == null)
            {
                panel = UIManager.Instance.OpenScene<PetTerritoryPanel>("UI/Panel/MountAndPet/PetTerritoryPanel");
            }
            else 
            {
                // A panel that is already open is only reactivated. It is not rebuilt, but the
                // card at the requested index is shown.
                panel.rootGameObject.SetActive(true);
                if (panel.currentTerritory != null)
                {
                    // Cards are hidden by scaling them to zero, not by deactivating them, so every
                    // card stays active and exactly one is at scale one.
                    panel.currentTerritory.localScale = Vector3.zero;
                }
                // Cards are named by their list index, so Find with currentIndex as text selects
                // the card for that index.
                panel.currentTerritory = panel.territoryPanel.Find(currentIndex.ToString());
                if (panel.currentTerritory != null)
                {
                    panel.currentTerritory.localScale = Vector3.one;
                }
                panel.UpdatePointSelectState();
            }

            return panel;
        }

        #region 私有成员

        /// <summary>
        /// Caches every widget and wires its click handler before InitMain runs, because InitMain
        /// and the methods it calls use these references.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();

            InitBgPic(rootTransform.Find("PanelOffset/PetTerritoryPanel/Anchor/Offset/searchPanel/searchingPanel/bg").GetComponent<UITexture>(), bgTexPath);
            
            yesCDStr = TextManager.GetText_S(TextDef.pet_territory_text_yescd);

            mgr = Singleton<MAndPManager>.Instance;
            mTran = rootTransform.Find("PanelOffset/PetTerritoryPanel");
            mainObj = mTran.Find("Anchor/Offset/main").gameObject;
            m_Model = mainObj.transform.FindChild("model");
            petCount = mTran.Find("Anchor/Offset/main/petCount/value").GetComponent<UILabel>();
            territoryPanel = mTran.Find("Anchor/Offset/main/territoryPanel");
            territoryTmp = mTran.Find("Anchor/Offset/main/territoryTmp").gameObject;
            InitBgPic(territoryTmp.transform.Find("bgTex").GetComponent<UITexture>(), bgTexPath);
            leftBtn = mTran.Find("Anchor/Offset/main/btns/leftBtn").gameObject;
            rightBtn = mTran.Find("Anchor/Offset/main/btns/rigthBtn").gameObject;
            UIEventListener.Get(leftBtn).onClick = ClickArrowBtn;
            UIEventListener.Get(rightBtn).onClick = ClickArrowBtn;
            // At first the left arrow is hidden. UpdatePointSelectState sets both arrows again for
            // the real currentIndex.
            leftBtn.SetActive(false);
            pointGrid = mTran.Find("Anchor/Offset/main/btns/pagePoint").GetComponent<UIGrid>();
            pointTmp = mTran.Find("Anchor/Offset/main/btns/pagePointTmp").gameObject;
            recordBtn = mTran.Find("Anchor/Offset/main/btns/recordBtn").gameObject;
            UIEventListener.Get(recordBtn).onClick = o =>
            {
                mgr.RequestQueryTerritoryHistoryRecord(false);
            };
            robBtn = mTran.Find("Anchor/Offset/main/btns/robBtn").gameObject;
            // The raid button and the energy counter appear only when the PetTerritoryRob menu is
            // active, and the vigor request below is sent only in that case.
            robBtn.SetActive(MainMenuPanel.IsMenuActive(TMenuType.PetTerritoryRob));
            UIEventListener.Get(robBtn).onClick = ClickRob;
            energy = mTran.Find("Anchor/Offset/main/energyCount/value").GetComponent<UILabel>();
            energy.transform.parent.gameObject.SetActive(MainMenuPanel.IsMenuActive(TMenuType.PetTerritoryRob));
            energyDesc = mTran.Find("Anchor/Offset/main/Desc").gameObject;
            UIEventListener.Get(energyDesc).onClick = ClickEnergyDesc;
            UIEventListener.Get(mTran.Find("Anchor/Offset/main/energyCount/bg").gameObject).onClick = ClickEnergy;
            energyDescTitle = energyDesc.transform.Find("Title").GetComponent<UILabel>();
            energyDescText = energyDesc.transform.Find("Text").GetComponent<UILabel>();
            energyDescTitle.text = TextManager.GetText_S(TextDef.pet_territory_title_movepower);
            energyDescText.text = TextManager.GetText_S(TextDef.pet_territory_text_movepower);
            itemTmp = mTran.Find("Anchor/Offset/main/itemTmp").gameObject;
            exploitSelect = mTran.Find("Anchor/Offset/exploitSelect").gameObject;
            editePet = mTran.Find("Anchor/Offset/editePet").gameObject;
            territorySearch = mTran.Find("Anchor/Offset/searchPanel").gameObject;
            robPanel = mTran.Find("Anchor/Offset/robPanel").gameObject;
            result = mTran.Find("Anchor/Offset/resultPanel").gameObject;
            resultDesc = mTran.Find("Anchor/Offset/resultPanel/desc").GetComponent<UILabel>();
            resultBtnLabel = mTran.Find("Anchor/Offset/resultPanel/btn/desc").GetComponent<UILabel>();
            resultBtn = mTran.Find("Anchor/Offset/resultPanel/btn").gameObject;
            resultGrid = mTran.Find("Anchor/Offset/resultPanel/grid").GetComponent<UIGrid>();
            resultItem = mTran.Find("Anchor/Offset/resultPanel/itemTmp").gameObject;
            UIEventListener.Get(resultBtn).onClick = ClickResultBtn;

            // CountDown ticks every second for the whole life of the panel. It does nothing while
            // resultCount is 0 and the result panel is hidden. The IsInvoking guard keeps
            // OpenResultPanel from starting a second repeat.
            if (!IsInvoking("CountDown"))
            {
                InvokeRepeating("CountDown", 0.0f, 1.0f);
            }

            if (MainMenuPanel.IsMenuActive(TMenuType.PetTerritoryRob))
            {
                mgr.RequestTerritoryVigor();
            }

            InitMain();
        }

        /// <summary>
        /// Builds one card under territoryPanel and one page point under pointGrid for each entry
        /// of mgr.territoryDataList, in list order. Both get the name "i", which ClickPoint parses
        /// and Find relies on. While building, it also gathers the finished exploits into
        /// resultList.
        /// </summary>
        void InitMain()
        {
            UpdatePetCount();
            Transform t = null;
            Transform p = null;
            resultList.Clear();
            for (int i = 0; i < mgr.territoryDataList.Count; i++)
            {
                // An entry counts as finished when it is exploited and its m_timeFresh has reached
                // or passed m_timeEnd. Such entries are queued for the result panel.
                if (mgr.territoryDataList[i].isExploit && mgr.territoryDataList[i].info.m_timeFresh >= mgr.territoryDataList[i].info.m_timeEnd)
                {
                    resultList.Add(mgr.territoryDataList[i]);
                }
                t = NGUITools.AddChild(territoryPanel.gameObject, territoryTmp).transform;
                t.gameObject.SetActive(true);
                // Every card starts hidden. Only the one at currentIndex is shown and remembered
                // in currentTerritory.
                t.localScale = Vector3.zero;
                if (i == currentIndex)
                {
                    t.localScale = Vector3.one;
                    currentTerritory = t;
                }
                UICustomDataHolder.Get(t.gameObject).data = mgr.territoryDataList[i];
                var des=Singleton<TextManager>.Instance.GetText(TextDef.orphans_strings_16);
                t.Find("txt").GetComponent<UILabel>().text = des + mgr.territoryDataList[i].info.m_territoryID;
                PetTerritory pTerr = UnityUtils.RequireComponent<PetTerritory>(t.gameObject);
                pTerr.ItemTmp = itemTmp;
                pTerr.TerritoryData = mgr.territoryDataList[i];

                p = NGUITools.AddChild(pointGrid.gameObject, pointTmp).transform;
                p.gameObject.SetActive(true);
                // Here the first point is enlarged. UpdatePointSelectState then moves the 1.5x
                // scale to the point at currentIndex.
                p.localScale = new Vector3(1,1,1) * (i==0?1.5f:1);
                UIEventListener.Get(p.gameObject).onClick=ClickPoint;

                t.name = p.name = i.ToString();
            }
           
            InitModel();
            UpdatePointChangeState();
            UpdatePointSelectState();
            if (resultList != null && resultList.Count > 0)
            {
                OpenResultPanel();
            }
        }

        /// <summary>
        /// Refreshes the cards that already exist rather than rebuilding them, and queues the
        /// finished exploits again. A card is found by m_territoryID - 1, so the territory with ID
        /// 3 updates the card named "2". This holds only if each card named i holds the territory
        /// with ID i + 1.
        /// </summary>
        public void UpdateMain()
        {
            UpdatePetCount();
            Transform t = null;
            resultList.Clear();
            for (int i = 0; i < mgr.territoryDataList.Count; i++)
            {
                if (mgr.territoryDataList[i].isExploit && mgr.territoryDataList[i].info.m_timeFresh >= mgr.territoryDataList[i].info.m_timeEnd)
                {
                    resultList.Add(mgr.territoryDataList[i]);
                }
                t = territoryPanel.Find((mgr.territoryDataList[i].info.m_territoryID-1).ToString());
                if (t != null)
                {
                    PetTerritory pTerr = t.GetComponent<PetTerritory>();
                    if (pTerr)
                    {
                        pTerr.UpdateTerritory(mgr.territoryDataList[i]);
                    }
                }
            }

            if (resultList != null && resultList.Count > 0)
            {
                OpenResultPanel();
            }
            updateModel();
        }

        //单独响应服务器的更新消息
        public void UpdateOneTerritory(TerritoryInfo msg)
        {
            if (null == msg)
            {
                return;
            }
            UpdatePetCount();
            var t = territoryPanel.Find((msg.m_territoryID - 1).ToString());
            UpdatePointChangeState();
            if (null == t)
            {
                return;
            }

            PetTerritory pTerr = t.GetComponent<PetTerritory>();
            if (null == pTerr)
            {
                return;
            }
            var data = new PetTerritoryData();
            data.isExploit = true;
            data.info = msg;
            pTerr.UpdateTerritory(data);
            updateModel();
        }

        /// <summary>
        /// Shows pets that are not assigned to a territory against all pets. A pet counts as at
        /// home when its m_territoryID is 0. For example, 5 pets with 2 of them assigned show
        /// "3/5". A null list shows "0/0".
        /// </summary>
        public void UpdatePetCount()
        {
            if (null == mgr.petTerritoryList)
            {
                petCount.text = 0 + "/" + 0;
                return;
            }
            int stayhome = mgr.petTerritoryList.Count;
            for (int i = 0; i < mgr.petTerritoryList.Count; i++)
            {
                if (mgr.petTerritoryList[i].m_territoryID != 0)
                {
                    stayhome -= 1;
                }
            }
            
            petCount.text = stayhome + "/" + mgr.petTerritoryList.Count;
        }

        /// <summary>
        /// The energy background opens the description box, and clicking the box closes it again.
        /// </summary>
        void ClickEnergy(GameObject go)
        {
            energyDesc.SetActive(true);
        }

        void ClickEnergyDesc(GameObject go)
        {
            energyDesc.SetActive(false);
        }

        //切换信物
        void ClickArrowBtn(GameObject obj)
        {
            if (currentTerritory != null)
            {
                currentTerritory.localScale = Vector3.zero;
            }
            if (obj == leftBtn)
            {
                currentIndex--;
            }
            else
            {
                currentIndex++;
            }
            leftBtn.SetActive(currentIndex!=0);
            rightBtn.SetActive(currentIndex != territoryPanel.childCount-1);

            currentTerritory = territoryPanel.Find(currentIndex.ToString());
            if (currentTerritory != null)
            {
                currentTerritory.localScale = Vector3.one;
            }
            //坐标点切换
            UpdatePointSelectState();
            
        }
        void ClickPoint(GameObject obj)
        {
            // The point's name is its list index as set in InitMain. Clicking the point that is
            // already current does nothing.
            int index = int.Parse(obj.name);
            if (index== currentIndex)
            {
                return;
            }
            if (currentTerritory != null)
            {
                currentTerritory.localScale = Vector3.zero;
            }

            currentIndex = index;
            leftBtn.SetActive(currentIndex != 0);
            rightBtn.SetActive(currentIndex != territoryPanel.childCount - 1);

            currentTerritory = territoryPanel.Find(currentIndex.ToString());
            if (currentTerritory != null)
            {
                currentTerritory.localScale = Vector3.one;
            }
            //坐标点切换
            UpdatePointSelectState();
        }
        /// <summary>
        /// Enlarges the point for currentIndex by 1.5x and resets the other points to 1x. It sets
        /// the arrows for the first and last index and then refreshes the model for the newly
        /// current territory.
        /// </summary>
        void UpdatePointSelectState()
        {
            for (int i = 0; i < pointGrid.transform.childCount;i++ )
            {
                pointGrid.transform.GetChild(i).localScale = new Vector3(1, 1, 1) * (i == currentIndex ? 1.5f : 1);
            }
            leftBtn.SetActive(currentIndex != 0);
            rightBtn.SetActive(currentIndex != territoryPanel.childCount - 1);
            updateModel();
        }

        /// <summary>
        /// Points and data entries are matched by child index. This assumes that pointGrid has no
        /// more children than territoryDataList has entries, in the same order.
        /// </summary>
        void UpdatePointChangeState()
        {
            for (int i = 0; i < pointGrid.transform.childCount; i++)
            {
                UISprite sprite = pointGrid.transform.GetChild(i).GetComponent<UISprite>();
                var change = Singleton<MAndPManager>.Instance.territoryDataList[i].isExploit;
                if (sprite)
                {
                    sprite.spriteName = change ? m_isExploitTure : m_isExploitFalse;
                }
            }

        }

        /// <summary>
        /// Reads the exploit state of the territory at currentIndex. It plays the looping "idle"
        /// animation with the fifth argument at 1.0 when exploited and 0.0 otherwise, and shows the
        /// effect only when exploited. The null checks on vfx cover the time before the
        /// asynchronous effect load finishes.
        /// </summary>
        public void updateModel()
        {
            bool isEx = Singleton<MAndPManager>.Instance.territoryDataList[currentIndex].isExploit;
            if (isEx == true)
            {
                m_SkinUi.Play("idle", WrapMode.Loop, true, 0.2f, 1.0f, 0.0f);
                if (vfx != null)
                {
                    vfx.gameObject.SetActive(true);
                }
            }
            else 
            {
                m_SkinUi.Play("idle", WrapMode.Loop, true, 0.2f, 0.0f, 0.0f);
                if (vfx != null)
                {
                    vfx.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Replaces any earlier skin with a new one and opens the UI model camera, which
        /// OnPreDestroy closes. The skin's root is placed under m_Model, which is scaled by
        /// m_ModelScale (20) with zero rotation. The effect is then requested asynchronously.
        /// </summary>
        void InitModel()
        {
            if (null != m_SkinUi)
            {
                EntitySkinManager.Instance.UnLoad(m_SkinUi);
                m_SkinUi = null;
            }
            m_SkinUi = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(0, LayerUtils.UIRole, false);
            UIManager.Instance.OpenCamera(CameraType.UIModel_Role_Camera);
            this.m_SkinUi.SetSkinPath(SkinComponentsType.Body, m_modelPath);
            if (null != this.m_SkinUi && null != this.m_SkinUi.root)
            {
                this.m_Model.localScale = m_ModelScale * Vector3.one;
                this.m_Model.localRotation = Quaternion.Euler(0, 0, 0);
                this.m_SkinUi.root.parent = this.m_Model;
                this.m_SkinUi.root.Reset();
                
                VFXManager instance = VFXManager.Instance;
                string path = "VFX/ui/vfx_25_91";
                bool cached = false;
                System.Action<VFXffect,object[]> action = delegate(VFXffect _vfx,object[] arrObj)
                {
                    if (null == _vfx)
                    {
                        return;
                    }

                    // If the panel closed while the effect was loading, the loaded effect is
                    // unloaded, not attached.
                    if (hasClosed)
                    {
                        VFXManager.Instance.Unload(_vfx);
                        return;
                    }
                    // A newer load replaces the earlier effect, so only one effect stays attached
                    // to the model.
                    if (null != vfx)
                    {
                        VFXManager.Instance.Unload(vfx);
                    }
                    vfx = _vfx;
                    vfx.transform.parent = m_Model;
                    vfx.transform.SetLayerRecursively(LayerUtils.UIRole, true);
					vfx.transform.localPosition = new Vector3(0f, 3.5f, 0f);
					vfx.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                };
                instance.LoadVFX<VFXffect>(path, cached, action, new object[] { m_Model });
            }
            updateModel();
        }


        /// <summary>
        /// Attaches SelectPetTerritoryPanel to exploitSelect on first use and reuses it later,
        /// passing the model object and the territory ID to be exploited.
        /// </summary>
        public void OpenSelectPanel(uint expoitTerritoryID)
        {
            if (selectPetTerritoryPanel == null)
            {
                selectPetTerritoryPanel = exploitSelect.RequireComponent<SelectPetTerritoryPanel>();
            }
            selectPetTerritoryPanel.OpenSelectPanel(m_Model.gameObject, expoitTerritoryID);

        }

        public GameObject MainObj { get { return mainObj; } }
        public GameObject GetItemTmp { get { return itemTmp; } }
        public SelectPetTerritoryPanel _selectPetTerritoryPanel { get { return selectPetTerritoryPanel; } }
        public GameObject EditePet { get { return editePet; } }
        public EditPetPanel EditPetPanel
        {
            get
            {
                return editPetPanel;
            }
            set { editPetPanel = value; }
        }

        public GameObject TerritotySearch { get { return territorySearch; } }
        public PetTerritorySearchPanel TerritorySearchPanel
        {
            get { return territorySearchPanel; }
            set { territorySearchPanel = value; }
        }

        public GameObject RobPanel { get { return robPanel; } }
        public PetTerritoryRobPanel TerritoryRobPanel
        {
            get
            {
                return territoryRobPanel;
            }
            set { territoryRobPanel = value; }
        }

        //查询
        void ClickRob(GameObject obj)
        {
            int searchCount = Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.PetTerritoryRobCount);
            Cfgpet_territory_search searchCfg = null;
            bool costIsEnough = PetTerritorySearchPanel.CostIsEnough((uint)searchCount,ref searchCfg);
            if (searchCfg != null)
            {
                int coinType = searchCfg.coinUseType;
                int coinCount = searchCfg.coinUseCount;
                if (coinCount == 0)
                {
                    RequestSearch();
                    return;
                }
                string coinName = "";
                if (coinType == 100)
                {
                    coinName = TextManager.GetText_S(TextDef.role_gold);
                }
                else if (coinType == 103 || coinType == 105)
                {
                    coinName = TextManager.GetText_S(TextDef.role_diamond);
                }

                var btnSure = new ButtonInformation();
                var btnCancle = new ButtonInformation();
                btnSure.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
                btnSure.buttonFunc = delegate()
                {
                    // costIsEnough was computed when the raid button was clicked, not when the
                    // confirm button is pressed.
                    if (!costIsEnough)
                    {
                        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.notEnough), coinName), null, null, 0, MsgPriority.Low, true, true);
                    }
                    else
                    {
                        RequestSearch();
                    }
                };

                btnCancle.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_territory_text_search), coinCount + coinName), btnSure, btnCancle, 0, MsgPriority.Low, true, true);
            }
        }

        /// <summary>
        /// Attaches PetTerritorySearchPanel to territorySearch on first use and opens it over
        /// mainObj.
        /// </summary>
        void RequestSearch()
        {
            if (territorySearchPanel == null)
            {
                territorySearchPanel = territorySearch.RequireComponent<PetTerritorySearchPanel>();
            }
            territorySearchPanel.Open(mainObj);
        }

        /// <summary>
        /// Shows only the first queued result. The countdown restarts from the first value of the
        /// "petTerritory_timeSettle" config array each time it is called, including when
        /// ClickResultBtn moves on to the next result.
        /// </summary>
        public void OpenResultPanel()
        {
            if (null == resultList)
            {
                return;
            }
            if (resultList.Count <= 0)
            {
                return;
            }
            result.SetActive(true);
            //倒计时
            resultCount = Cfgglobalsetup.GetIntArray("petTerritory_timeSettle")[0];
            if (!IsInvoking("CountDown"))
            {
                InvokeRepeating("CountDown", 0.0f, 1.0f);
            }

            PetTerritoryData data = resultList[0];
            resultDesc.text = string.Format(TextManager.GetText_S(TextDef.pet_manor_end),data.info.m_territoryID);

            Cfgpet_territory_reward rewardItem = Cfgpet_territory_reward.Get(data.info.m_cfgReward);
            // Two reward slots: slot i pairs the item ID in rewardItem.reward[i][0] with the count
            // m_rewardCount1 or m_rewardCount2.
            int[] rewardArray = { (int)data.info.m_rewardCount1, (int)data.info.m_rewardCount2 };
            //奖励生成
            Transform t = null;
            Cfgitem item = null;
            ItemInfo itemInfo = null;
            for (int i = 0; i < rewardArray.Length; ++i)
            {
                item = Cfgitem.Get(rewardItem.reward[i][0]);
                // Grid children are named "0" and "1" and are reused across calls, so repeated
                // results do not pile up entries.
                t = resultGrid.transform.Find(i.ToString());
                if (t == null)
                {
                    t = NGUITools.AddChild(resultGrid.gameObject, resultItem).transform;
                    t.name = i.ToString();
                }
                t.gameObject.SetActive(true);
                
                if (item != null)
                {
                    itemInfo = new ItemInfo();
                    itemInfo.m_id = (uint)item.id;
                    UIResourPath.SetAllIcon(ResourceType.Item, t.Find("Icon").GetComponent<UISprite>(), item.iconPath.ToString());
                    UIResourPath.SetQualityBgGrid(t.Find("QualityBg").GetComponent<UISprite>(), item.quality);	
                    t.Find("Num").GetComponent<UILabel>().text = "x" + rewardArray[i].ToString();
                    // The ItemInfo is stored on the entry so that ClickItem can read its ID for a
                    // tooltip.
                    UICustomDataHolder.Get(t.gameObject).data = itemInfo;
                }
            }
            resultGrid.repositionNow = true;

        }

        //确定按钮
        void ClickResultBtn(GameObject obj)
        {
            if (null != resultList && resultList.Count > 0)
            {
                PetTerritoryData data = resultList[0];
                uint territoryID = data.info.m_territoryID;
                Transform t = territoryPanel.Find((territoryID - 1).ToString());
                //领地重置
                if (t)
                {
                    PetTerritory pTerr = t.GetComponent<PetTerritory>();
                    PetTerritoryData dataReset = new PetTerritoryData();
                    dataReset.isExploit = false;
                    dataReset.info = new TerritoryInfo();
                    dataReset.info.m_territoryID = territoryID;
                    //背景数据更新
                    mgr.UpdateTerritoryDataList(dataReset);
                    pTerr.UpdateTerritory(dataReset);
                }

                resultList.RemoveAt(0);
            }

            if (resultList != null && resultList.Count > 0)
            {
                OpenResultPanel();
            }
            else
            {
                mgr.petTerritoryComplete = false;
                result.SetActive(false);

                // 处理红点
                Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Daily);
            }

            // These two steps run on every call, even when the queue was already empty.
            Singleton<MAndPManager>.Instance.ExploitPetlandId = 0;
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.PetLand);
        }

        //物品tips
        void ClickItem(GameObject obj)
        {
            var itemInfo = UICustomDataHolder.Get(obj).data as GoodsInfoBase;
            if (itemInfo != null)
            {
                Singleton<BaseTips>.Instance.TipsPanelShow((int)itemInfo.m_id, obj);
            }
        }

        //倒计时

        void CountDown()
        {
            if (resultCount>0)
            {
                resultBtnLabel.text = string.Format(yesCDStr,resultCount);
                resultCount--;
                return;
            }
            else if (result.activeSelf)
            {
                ClickResultBtn(null);
            }
        }

        //体力更新
        public void UpdateEnergy(uint energyCount)
        {
            energy.text = energyCount + "/" + Cfgglobalsetup.GetIntArray("petTerritory_vigorMax")[0];
        }
        #region 静态工具

        /// <summary>
        /// Pads each hour, minute and second value from TransSecondsToTime to at least two digits.
        /// For example, hour 1, minute 2, second 5 gives "01:02:05". Values of 100 or more keep all
        /// their digits.
        /// </summary>
        public static string TransTimeFormat(uint time)
        {
            int hour = 0;
            int minute = 0;
            int second = 0;
            GameTime.TransSecondsToTime((int)time, out hour, out minute, out second);

            string tstr = "";

            tstr = tstr + (hour >= 10 ? hour + ":" : "0" + hour + ":");
            tstr = tstr + (minute >= 10 ? minute + ":" : "0" + minute + ":");
            tstr = tstr + (second >= 10 ? "" + second : "0" + second);

            return tstr;
        }

        /// <summary>
        /// Maps a cost type to an icon sprite name: 100 to "Gold", 103 to "Diamond_lock", 105 to
        /// "Diamond". Any other type gives an empty name.
        /// </summary>
        public static string GetCoinIcon(int costType)
        {
            string iconName = ""; 
            if (costType == 100)
            {
                iconName = "Gold";
            }
            else if (costType == 103)
            {
                iconName = "Diamond_lock";
            }
            else if (costType == 105)
            {
                iconName = "Diamond";
            }
            return iconName;
        }
        #endregion
        #endregion
        /// <summary>
        /// Resets the static index so a later Open without an index starts at the first card. It
        /// also stops the countdown, closes the camera opened by InitModel and releases the effect.
        /// </summary>
        protected override void OnPreDestroy()
        {
            currentIndex = 0;
            CancelInvoke("CountDown");
            UIManager.Instance.CloseCamera(CameraType.UIModel_Role_Camera);
            if (null != vfx)
            {
                VFXManager.Instance.Unload(vfx);
            }
            vfx = null;
        }

        /// <summary>
        /// Hides or restores the skin's transform when the panel enters or leaves the list, then
        /// restores its root through DelaySetEntitySkinPos.
        /// </summary>
        public override void OnInsertToList()
        {
            base.OnInsertToList();
            if (this.m_SkinUi != null)
            {
                this.m_SkinUi.hideTransform = true;
                base.StartCoroutine(DelaySetEntitySkinPos());
            }
        }

        public override void OnRemoveFormList()
        {
            base.OnRemoveFormList();
            if (this.m_SkinUi != null)
            {
                this.m_SkinUi.hideTransform = false;
                base.StartCoroutine(DelaySetEntitySkinPos());
            }
        }

        /// <summary>
        /// Waits two fixed-update steps before resetting the skin root's local position, rotation
        /// and scale.
        /// </summary>
        System.Collections.IEnumerator DelaySetEntitySkinPos()
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            //re-init the local position, rotation, scale
            this.m_SkinUi.root.Reset();
        }

        #region private value
        Transform mTran;
        MAndPManager mgr;
        /// <summary>
        /// The card now shown at scale one, or null when no child matches currentIndex.
        /// </summary>
        Transform currentTerritory;

        GameObject mainObj;
        UILabel petCount;
        Transform territoryPanel;
        GameObject territoryTmp;
        GameObject leftBtn;
        GameObject rightBtn;

        UIGrid pointGrid;
        GameObject pointTmp;
        GameObject recordBtn;
        GameObject robBtn;
        UILabel energy;
        GameObject energyDesc;
        UILabel energyDescTitle;
        UILabel energyDescText;
        GameObject itemTmp;

        /// <summary>
        /// Uniform scale applied to m_Model in InitModel before the skin is attached.
        /// </summary>
        float m_ModelScale = 20f;

        EntitySkin m_SkinUi;
        Transform m_Model;
        string m_modelPath = "Prefab/role/monster/m_2001";

        VFXBase vfx;

        string yesCDStr = "";

        private string bgTexPath = "Textures/UI/PetSign_Bg";
        /// <summary>
        /// Sprite names for page points of exploited and unexploited territories, chosen in
        /// UpdatePointChangeState.
        /// </summary>
        private string m_isExploitTure = "PetSign_crystal_1";
        private string m_isExploitFalse = "PetSign_crystal_2";

        //选择宠物界面
        GameObject exploitSelect;
        SelectPetTerritoryPanel selectPetTerritoryPanel;
        //修改宠物界面
        GameObject editePet;
        EditPetPanel editPetPanel;
        //查找界面
        GameObject territorySearch;
        PetTerritorySearchPanel territorySearchPanel;
        //突袭界面
        GameObject robPanel;
        PetTerritoryRobPanel territoryRobPanel;
        //多层领地结果界面
        GameObject result;
        UILabel resultDesc;
        UILabel resultBtnLabel;
        GameObject resultBtn;
        UIGrid resultGrid;
        GameObject resultItem;
        /// <summary>
        /// Seconds left before the shown result is confirmed automatically. It is set by
        /// OpenResultPanel and counted down by CountDown.
        /// </summary>
        int resultCount=0;
        /// <summary>
        /// Static, so the queue outlives a single panel instance. InitMain and UpdateMain clear it
        /// before filling it again, and ClickResultBtn removes the head entry.
        /// </summary>
        static List<PetTerritoryData> resultList = new List<PetTerritoryData>();

        #endregion
        //信物索引
        static int currentIndex = 0;
    }
}
