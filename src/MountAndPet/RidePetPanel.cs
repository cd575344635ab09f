/*
 * Builds and drives a pet panel with three tabbed pages: a grid of the player's pets with a 3D
 * preview and action buttons, an equip page and an assist page. OnUIResLoaded looks up the
 * widgets, wires click handlers and subscribes to the MountAndPet change signals. OnStart then
 * shows the current battle pet, or the first sorted pet, before laying out the grid. Selection
 * flows from OnSelected into UpdataUI, which stores the shown pet in m_data, rebuilds the preview
 * skin and picks which buttons are visible; m_data is the state that the list, the buttons and the
 * signal handlers all read. Pet updates arrive through the signals and go back through the same
 * layout and display path, and OnPreDestroy undoes the subscriptions, camera and skin set up at
 * load.
 */
namespace MountAndPet
{
    using Common;
    using Common.CommonHelper;
    using Database;
    using Game;
    using Goods;
    using PelnoTra;
    using Locale;
    using Network;
    using Network.Messages;
    using Res;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniScene;
    using UnityEngine;
    using UniScene.VFX;

    public class RidePetPanel : MaximizeBasePanel
    {
        private Transform m_model;
        private UIArrayTexture m_battleValue;
        private UILabel m_level;
        private UILabel m_name;
        private UILabel m_reborn;
        private UILabel m_restrictTime;
        private string m_restrictTimeStr = string.Empty;
        private UILabel m_convertDes;
        private UILabel m_convertDes_1;
        /// <summary>
        /// The pet currently shown in the info area. UpdataUI skips a call whose argument is this
        /// same object, so callers that need a forced redraw set it to null first.
        /// </summary>
        private MAPNode m_data;
        /// <summary>
        /// Preview skin for the selected pet. It is replaced on every UpdataUI and unloaded in
        /// OnPreDestroy.
        /// </summary>
        private EntitySkin m_petSkinUi;
        private GameObject goBtnFight;
        private GameObject goBtnRest;
        private GameObject goBtnGet;
        private GameObject goBtnBuy;
        private Transform buyvfxtrans;
        private GameObject goBattleValue;
        private GameObject goLevel;
        private GameObject goButtonName1;
        private Transform m_list;
        private Transform m_node;
        private Transform m_back;
        private Transform m_VFXTrans;
        private Transform transSelectItemBg;
        private Transform transPageEquipRoot;
        private RidePetEquipPanel ridePetEquipPanel;
        private GameObject infoObj;
        private string m_vfxStr;
        /// <summary>
        /// Format for the synthesis effect path. OnClickBuy fills the placeholder with the pet
        /// quality plus 108, so quality 3 gives "VFX/ui/vfx_25_111".
        /// </summary>
        private string m_vfxname = "VFX/ui/vfx_25_{0}";
        public MAndPAssistPetPanel ridePetAssistPanel;
        private Transform transPageAssistRoot;
        private GameObject btnState;
        private Transform petPageBtnRedPoint;
        private UniScene.VFX.BindVFXContainer m_vfxCont = new UniScene.VFX.BindVFXContainer();

        public RidePetEquipPanel m_RidePetEquipPanel
        {
            get
            {
              return ridePetEquipPanel;
            }
        }

        /// <summary>
        /// Returns null without opening anything while the active scene's map is an arena.
        /// Otherwise an existing instance found by type is reactivated and reused, so the prefab is
        /// loaded only when none is found.
        /// </summary>
        public static RidePetPanel Open()
        {
            if (Database.MapUtil.MapIsArena(WorldState.activeScene.mapId))
            {
                return null;
            }
            else
            {
                RidePetPanel find = UIManager.Instance.FindUISceneByType<RidePetPanel>(true);
                if (null == find)
                {
                    find = UIManager.Instance.OpenScene<RidePetPanel>("UI/Panel/MountAndPet/RidePetPanel", true, false);
                }
                else
                {
                    find.gameObject.SetActive(true);
                }

                return find;
            }
        }

        /// <summary>
        /// Runs once the prefab is loaded. It caches widgets, hooks handlers, subscribes to the pet
        /// signals and opens the world UI camera, all of which OnPreDestroy reverses.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIManager.Instance.OpenCamera(Common.CameraType.UICamera_World);
            Sig.MountAndPet.slot_ChangePet += this.OnChangePet;
            Sig.MountAndPet.slot_OnUpdateOne += this.NoticeUpdateOne;

            //equipPet
            transPageEquipRoot = rootTransform.Find("PanelOffset/RidePetPanel/Pages/Equip");
            // The equip page stays in the hierarchy but is shrunk to zero scale when the PetEquip
            // menu is not active, which hides it without deactivating it.
            transPageEquipRoot.localScale = MainMenuPanel.IsMenuActive(TMenuType.PetEquip) ? Vector3.one : Vector3.zero;

            //ridePet
            Transform tmpPage = rootTransform.Find("PanelOffset/RidePetPanel/Pages/RidePet/InfoPanel");
            infoObj = tmpPage.Find("Info").gameObject;
            goBattleValue = tmpPage.Find("Info/BattleValue").gameObject;
            goLevel = tmpPage.Find("Info/Level").gameObject;
            goButtonName1 = tmpPage.Find("Info/ButtonName1").gameObject;


            m_battleValue = goBattleValue.GetComponent<UIArrayTexture>();
            m_name = tmpPage.Find("Info/PetName").GetComponent<UILabel>();
            m_reborn = tmpPage.Find("Info/born").GetComponent<UILabel>();
            m_restrictTime = tmpPage.Find("Info/TimeRestrict").GetComponent<UILabel>();
            // Keeps the label's original prefab text as a prefix. UpdataUI prepends it to the
            // remaining time on each refresh, so the prefix does not pile up.
            m_restrictTimeStr = m_restrictTime.text;
            m_convertDes = tmpPage.Find("Info/ConvertDes").GetComponent<UILabel>();
            m_convertDes_1 = tmpPage.Find("Info/ConvertDes_1").GetComponent<UILabel>();
            m_level = tmpPage.Find("Info/Level/Value").GetComponent<UILabel>();
            m_list = tmpPage.Find("List");
            // The first grid cell in the prefab. OnUpdateListAll uses it directly for item 0 and
            // clones it for every further item.
            m_node = tmpPage.Find("List/0");

            // Highlight frame that is moved onto the selected cell's local position.
            transSelectItemBg = tmpPage.Find("List/SpSelect");
            m_back = m_list.Find("back");

            goBtnFight = tmpPage.Find("Info/BtnFight").gameObject;
            goBtnRest = tmpPage.Find("Info/BtnRest").gameObject;
            goBtnGet = tmpPage.Find("Info/BtnGet").gameObject;
            goBtnBuy = tmpPage.Find("Info/BtnBuy").gameObject;
            buyvfxtrans = tmpPage.Find("Info/BtnBuy/VFX");

            m_model = tmpPage.Find("Preview/Role");
            m_VFXTrans = tmpPage.FindChild("Preview/VFX");
            btnState = tmpPage.Find("Info/BtnState").gameObject;


            UIEventListener.Get(rootTransform.Find("PanelOffset/RidePetPanel/ButtonClose").gameObject).onClick += this.OnClose;

            rootTransform.Find("PublicUI/TogglesOffset/Toggles/RidePet").GetComponent<UIToggle>().onChange.Add(new EventDelegate(this.OnMainTabChange));
            petPageBtnRedPoint = rootTransform.Find("PublicUI/TogglesOffset/Toggles/RidePet/Prompt");
            rootTransform.Find("PublicUI/TogglesOffset/Toggles/Assist").GetComponent<UIToggle>().onChange.Add(new EventDelegate(this.OnMainTabChange));

            // The equip page component is attached and initialised here, so the lazy creation
            // branch in OnMainTabChange runs only if this reference is null.
            ridePetEquipPanel = UnityUtils.RequireComponent<RidePetEquipPanel>(rootTransform.Find("PanelOffset/RidePetPanel/Pages/Equip/RidePetEquipPanel").gameObject);
            ridePetEquipPanel.OnUIResLoaded();

            UIEventListener.Get(goButtonName1).onClick += this.OnButtonRename;
            UIEventListener.Get(tmpPage.Find("Preview/Drag").gameObject).onDrag = this.OnDragWhirl;
            UIEventListener.Get(tmpPage.Find("Info/BtnInfo").gameObject).onClick = this.OnClickInfo;
            UIEventListener.Get(goBtnFight).onClick = this.OnClickFight;
            UIEventListener.Get(goBtnRest).onClick = this.OnClickRest;
            UIEventListener.Get(goBtnGet).onClick = this.OnClickGet;
            UIEventListener.Get(goBtnBuy).onClick = this.OnClickBuy;

            // Registers for both red point types, but only PetRebron changes anything in
            // UpdateRedPoint. The direct call afterwards sets the tab prompt from the current
            // state right away.
            Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(this.UpdateRedPoint, RedPointType.PetWeaponUp, RedPointType.PetRebron);
            UpdateRedPoint(RedPointType.PetRebron);

            //assistPet
            transPageAssistRoot = rootTransform.Find("PanelOffset/RidePetPanel/Pages/Assist");


            // UpdataUI sets this listener's parameter to the shown pet's status. A click opens the
            // attribute panel.
            UIEventListener.Get(btnState).onClick = delegate (GameObject go)
            {
                UIEventListener listener = go.GetComponent<UIEventListener>();
                ushort state = (ushort) listener.parameter;
                RidePetAttributePanel.Open();
            };

            // The effect loads asynchronously. If the panel has been closed or the anchor is gone
            // when it arrives, it is unloaded instead of parented. Otherwise it moves to the UITop
            // layer under the buy button and plays.
            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_122", false, delegate (VFXffect _vfx, object[] arrObj)
            {
                if (null == _vfx) return;
                if (this.hasClosed || null == this.buyvfxtrans)
                {
                    Singleton<VFXManager>.Instance.Unload(_vfx);
                    return;
                }
                _vfx.transform.SetLayerRecursively(LayerUtils.UITop, true);
                _vfx.transform.parent = this.buyvfxtrans;
                _vfx.transform.Reset();
                _vfx.Play(true, true, true);
                _vfx.ResetScale();
            });
        }

        /// <summary>
        /// Any pet change re-lays the grid and reselects the shown pet.
        /// </summary>
        private void OnChangePet(MAPNode pet)
        {
            this.OnUpdateListAll(true);
        }

        /// <summary>
        /// Reacts only to the local player's pet of type PetType_Atomic. Clearing m_data makes
        /// UpdataUI redraw the same pet instead of returning early.
        /// </summary>
        private void OnPetDormancy(PelnoTra.Pet pet)
        {
            if (pet != null && pet.IsLocal() && pet.petType == PelnoTra.PetType.PetType_Atomic)
            {
                MAPNode node = this.m_data;
                m_data = null;
                this.UpdataUI(node);
            }
        }

        /// <summary>
        /// UIToggle onChange fires when a toggle turns off as well as on, so only the toggle that
        /// became active is handled.
        /// </summary>
        private void OnMainTabChange()
        {
            if (UIToggle.current.value)
            {
                switch (UIToggle.current.name)
                {
                    case "Equip":
                        // Equip and Assist pages are created on first use. The prefab is loaded
                        // synchronously, instantiated under the page root with zero position and
                        // unit scale, then initialised.
                        if (ridePetEquipPanel == null)
                        {
                            GameObject equipObj = ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/MountAndPet/RidePetEquipPanel", null);
                            equipObj = UnityEngine.Object.Instantiate(equipObj) as GameObject;
                            equipObj.transform.parent = transPageEquipRoot;
                            equipObj.transform.localPosition = Vector3.zero;
                            equipObj.transform.localScale = Vector3.one;
                            ridePetEquipPanel = equipObj.RequireComponent<RidePetEquipPanel>();
                            ridePetEquipPanel.OnUIResLoaded();
                        }
                        break;
                    case "RidePet":
                        // Returning to the pet page restarts the idle loop on the preview and
                        // rebuilds the grid with reselection.
                        if (m_petSkinUi != null)
                            m_petSkinUi.Play("idle", WrapMode.Loop, true, 0.2f);
                        OnUpdateListAll(true);
                        break;
                    case "Assist":
                        if (ridePetAssistPanel == null)
                        {
                            GameObject equipObj = ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/MountAndPet/RidePetAssistPanel", null);
                            equipObj = UnityEngine.Object.Instantiate(equipObj) as GameObject;
                            equipObj.transform.parent = transPageAssistRoot;
                            equipObj.transform.localPosition = Vector3.zero;
                            equipObj.transform.localScale = Vector3.one;
                            ridePetAssistPanel = equipObj.RequireComponent<MAndPAssistPetPanel>();
                            ridePetAssistPanel.InitComponent();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the pet tab prompt from the PetRebron state. The other registered types leave the
        /// UI unchanged.
        /// </summary>
        private void UpdateRedPoint(RedPointType type)
        {
            switch (type)
            {
                case RedPointType.PetRebron:
                    petPageBtnRedPoint.localScale = Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.PetRebron) ?
                        Vector3.one : Vector3.zero;
                    break;
                case RedPointType.PetLand:
                case RedPointType.PetWeaponUp:
                    break;
                default:
                    break;
            }
        }

        private void OnButtonRename(GameObject go)
        {
            if (this.m_data != null)
            {
                MAndPReNamePanel.Open(this.m_data);
            }
        }

        /// <summary>
        /// A horizontal drag spins the preview around its vertical axis; dragging right by 10 units
        /// rotates it by -10 degrees.
        /// </summary>
        private void OnDragWhirl(GameObject go, Vector2 m)
        {
            if (this.m_petSkinUi != null && this.m_petSkinUi.root != null)
            {
                this.m_petSkinUi.root.transform.Rotate(0f, -m.x, 0f);
            }
        }

        /// <summary>
        /// Hides the preview and info area before opening the detail panel. ShowModel(true) will
        /// not show them again while that panel exists.
        /// </summary>
        private void OnClickInfo(GameObject go)
        {
            this.ShowModel(false);
            RidePetInfoPanel.Open(this.m_data);
        }

        /// <summary>
        /// Outside the home scene and out of combat, this either switches the battle pet or summons
        /// one. A pet other than the current battle pet goes through SwitchPet. When no battle pet
        /// is set, or the shown pet already is it, the state toggle is set to Passive and a show
        /// request is sent.
        /// </summary>
        private void OnClickFight(GameObject go)
        {
            if (Singleton<HomeManager>.Instance.IsInHome)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.home_nopet), null, null, 0, MsgPriority.Low, true, true);
            }
            else
            {

                 PelnoTra.LocalPlayer localPlayer = GameUtil.GetLocalPlayer();
                if (localPlayer != null)
                {
                    Pet SystemPet = localPlayer.FindSystemPet();
                    // The request is refused with a prompt while the local system pet is in
                    // combat.
                    if ((SystemPet != null) && (SystemPet.props != null) && SystemPet.props.IsInCombatState())
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.pet_warning_2), null, null, 0, MsgPriority.Low, true, true);
                        return;
                    }
                }

                MAPNode curBattleInfo = Singleton<MAndPManager>.Instance.CurBattleInfo;
                if ((curBattleInfo != null) && (((this.m_data != null) && (curBattleInfo.ID != this.m_data.ID))))
                {
                    Singleton<MAndPManager>.Instance.SwitchPet(this.m_data.ID);
                }
                else
                {
                    RolePetHead.SetPetStateBtnToggle(PetState.Passive);

                    U2GS_ShowMountPet msg = new U2GS_ShowMountPet();
                    Networker.Instance.SendMessage(msg);
                }
            }
        }

        /// <summary>
        /// Sets the state toggle to NONE and sends the hide request to the server.
        /// </summary>
        private void OnClickRest(GameObject go)
        {
            RolePetHead.SetPetStateBtnToggle(PetState.NONE);

            U2GS_HideMountPet msg = new U2GS_HideMountPet();
            Networker.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Looks up the material for the pet's current reborn level from its avatar config. It then
        /// opens the item jump panel with the count written into stuffNum, returning to this panel.
        /// If the config or avatar is missing, stuffNum stays 0.
        /// </summary>
        private void OnClickGet(GameObject go)
        {
            int stuffNum = 0;
            int jumpID = 0;
            Cfgpet load = Cfgpet.Get(this.m_data.ID);
            if (load != null && null != load.avatar)
            {
                MAndPAttributePanel.GetStuffIDAndNumber(0, load.avatar, this.m_data.reBorn, ref jumpID, ref stuffNum, 1);
            }
            ItemJumpPanel.ItemJump(stuffNum, new Common.UIPanelName[] { Common.UIPanelName.RidePetPanel });
        }

        /// <summary>
        /// Seconds left before the buy button works again. OnClickBuy sets it to 3 and OnUpdate
        /// counts it down each frame, so it may end slightly below zero.
        /// </summary>
        private float clickBuyBtnCD;

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (clickBuyBtnCD > 0f)
                clickBuyBtnCD -= Time.deltaTime;
        }

        /// <summary>
        /// Rejects clicks within 3 seconds of the last accepted one with a cooldown prompt. An
        /// accepted click plays a quality-based effect in the preview and sends the synthesis
        /// request with the shown pet's ID.
        /// </summary>
        private void OnClickBuy(GameObject go)
        {
            if (clickBuyBtnCD > 0f)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.trade_opCD), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            else
                clickBuyBtnCD = 3f;

            m_vfxStr = string.Format(m_vfxname, (m_data.Quality + 108).ToString());
            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(m_vfxStr, false, delegate (VFXffect _vfx, object[] arrObj)
            {
                if (null == _vfx) return;
                if (this.hasClosed || null == this.m_VFXTrans)
                {
                    Singleton<VFXManager>.Instance.Unload(_vfx);
                    return;
                }
                // Uses the UIRole layer, as the preview skin does, and sits under the preview VFX
                // anchor.
                _vfx.transform.SetLayerRecursively(LayerUtils.UIRole, true);
                _vfx.transform.parent = this.m_VFXTrans;
                _vfx.transform.localPosition = Vector3.zero;
                _vfx.transform.localScale = Vector3.one;
                _vfx.Play(true, true, true);
                _vfx.ResetScale();
            });

            U2GS_RawPet msg = new U2GS_RawPet();
            msg.m_petID = m_data.ID;

            Network.Networker.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Lays out every sorted pet in a three-column grid, refreshing each cell through
        /// DisplayOne, and finds the cell of m_data, which must be set before this runs. With
        /// isNeedSelectGo the cell is reselected through OnSelected so the info area redraws;
        /// otherwise only the highlight frame moves.
        /// </summary>
        public void OnUpdateListAll(bool isNeedSelectGo = true)
        {
            // This is the top row's y, and each new row sits 229 lower. Columns sit at x = 173 *
            // (column - 1), which is -173, 0 and 173. Example: the fourth pet (i = 3) wraps to
            // column 0 at y = 136 - 229 = -93, x = -173.
            float _height = 136;
            int placedCount = 0;
            int column = 0;
            List<MAPNode> list = Singleton<MAndPManager>.Instance.GetSortPet();
            GameObject selectedNode = null;
            for (int i = 0; i < list.Count; i++)
            {
                MAPNode cfgPetInfo = list[i];
                // Limited-time pets are lit only until their expiry time, judged against server
                // time.
                if (cfgPetInfo.IsSpecial)
                {
                    cfgPetInfo.IsLight = (GameTime.GetCurServeTime <= cfgPetInfo.Time);
                }
                // Item 0 uses the template cell itself. Item i reuses listTransNode[i - 1], the
                // clone made earlier for that index. When no clone exists yet, one is
                // instantiated, named after the index and appended, so the list index stays one
                // behind the item index.
                Transform tran = this.m_node;
                if (placedCount != 0)
                {
                    if ((listTransNode.Count >= i))
                    {
                        tran = listTransNode[i - 1];
                    }
                    else
                    {
                        GameObject go = UnityEngine.Object.Instantiate(m_node.gameObject) as GameObject;
                        tran = go.transform;
                        tran.name = i.ToString();
                        cfgPetInfo.Index = i;
                        tran.parent = this.m_list;
                        tran.localScale = Vector3.one;
                        listTransNode.Add(tran);
                        Common.UICustomDataHolder.Get(tran.gameObject).data = cfgPetInfo;
                    }
                }
                if (column > 2)
                {
                    column = 0;
                    _height -= 229;
                }
                tran.localPosition = new Vector3((float)(173 * (column - 1)), _height, 0f);
                placedCount++;
                column++;
                this.DisplayOne(cfgPetInfo, tran);
                if (this.m_data.ID == cfgPetInfo.ID)
                {
                    selectedNode = tran.gameObject;
                }
            }
            // The template cell is hidden when no pet was placed.
            m_node.gameObject.SetActive(placedCount > 0);
            UIScrollView scrollView = m_list.GetComponent<UIScrollView>();
            // Resets the scroll view so the rebuilt grid starts from its initial scroll position.
            scrollView.ResetPosition();
            if (selectedNode != null)
            {
                if (isNeedSelectGo)
                {
                    // Clearing m_data stops OnSelected from treating this as a repeat click on the
                    // shown pet, which would open the info panel. It also stops UpdataUI from
                    // returning early.
                    m_data = null;//强制update
                    OnSelected(selectedNode);
                }
                else
                {
                    transSelectItemBg.localPosition = selectedNode.transform.localPosition;
                }
            }
        }

        /// <summary>
        /// Handles a click on a grid cell, or the reselection from OnUpdateListAll. A click on the
        /// pet already shown opens the info panel instead of redrawing. Sounds play only when the
        /// object carries UIButtonDefine.
        /// </summary>
        private void OnSelected(GameObject go)
        {
            if (go == null) return;
            bool isListItemSelect = go.GetComponent<UIButtonDefine>() != null;
            MAPNode node = Common.UICustomDataHolder.Get(go).data as MAPNode;
            if (this.m_data != null && node.ID == this.m_data.ID)
            {
                OnClickInfo(null);
                if (isListItemSelect)
                    EventSound.play(5);//0合成，返回按钮 返回5
                return;
            }
            if (isListItemSelect)
                EventSound.play(13);

            UpdataUI(node);
            transSelectItemBg.localPosition = go.transform.localPosition;
            // A newly obtained pet loses its new flag both here and on the manager's copy. Its
            // cell red point is recomputed, and PetRebron is marked changed so other listeners
            // refresh.
            if (node.isNewGetPet)
            {
                MAPNode info = Singleton<MAndPManager>.Instance.GetInfoByID(node.ID);
                if (info != null)
                {
                    info.isNewGetPet = false;
                    this.UpdateRebornRedPoint(info, go.transform);
                }
                Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.PetRebron });
            }
            node.isNewGetPet = false;
        }

        /// <summary>
        /// Fills one grid cell from a pet: quality frames, icon, battle and assist badges, and then
        /// either level, reborn text and stars for a lit pet or a fragment progress bar for an
        /// unlit one. The same cells go through it on every layout and update.
        /// </summary>
        private void DisplayOne(MAPNode info, Transform node)
        {
            UISprite itemSp = node.Find("Item/Icon").GetComponent<UISprite>();
            UISprite qualitySp = node.Find("Item/Quality").GetComponent<UISprite>();
            qualitySp.spriteName = "BaseQuality_" + info.Quality.ToString();
            UISprite bg = node.Find("Item/bg").GetComponent<UISprite>();
            bg.spriteName = "PetFrame" + info.Quality;
            UISprite bg_right = node.Find("Item/BG_right").GetComponent<UISprite>();
            bg_right.spriteName = "PetFrame" + info.Quality + "_1";
            Database.Cfgpet load = Database.Cfgpet.Get(info.ID);
            if (load != null)
            {
                // The icon is set only when the pet has a config entry.
                UIResourPath.SetAllIcon(ResourceType.Item, itemSp, info.Icon.ToString());
            }

            // Unlit pets show a gray icon.
            itemSp.color = info.IsLight ? Color.white : Color.gray;
            node.Find("Battle").gameObject.SetActive(info.Status == TState.BattleIn);

            UICustomDataHolder.Get(node.gameObject).data = info;
            UIEventListener listener = UIEventListener.Get(node.gameObject);
            // Cells are refreshed repeatedly, so OnSelected is added only when no delegate with
            // that method name is attached yet. Without the check, each refresh would add another
            // handler and one click would select several times.
            if (listener.onClick != null)
            {
                bool _contain = false;
                foreach (System.Delegate d in listener.onClick.GetInvocationList())
                {
                    if (d.Method.Name == "OnSelected")
                        _contain = true;
                }
                if (!_contain)
                    listener.onClick += OnSelected;
            }
            else
                listener.onClick = OnSelected;

            Transform progress = node.Find("progress");
            Transform point = progress.Find("Call");
            UILabel progressLabel = node.Find("progress/text").GetComponent<UILabel>();
            UISprite progressbar = progress.Find("progressbar").GetComponent<UISprite>();
            Transform goStar = node.transform.Find("Star");
            UILabel level = node.Find("lv").GetComponent<UILabel>();
            node.Find("Assist").gameObject.SetActive(info.Status == TState.Assist);
            if (info.IsLight)
            {
                level.gameObject.SetActive(true);
                level.text = info.level.ToString();
                node.Find("born").GetComponent<UILabel>().text = "(" + MAndPInfoPanel.GetRebornDes(info.reBorn) + ")";
                progress.gameObject.SetActive(false);
                goStar.gameObject.SetActive(true);
                MAndPInfoPanel.SetStartUpInfo(info == null ? 0 : info.Star, goStar);
            }
            else
            {
                level.gameObject.SetActive(false);
                node.Find("born").GetComponent<UILabel>().text = "";

                int[] frag = load.need_fragment;
                int id = 0;
                int needCount = 0;
                // need_fragment holds the fragment id, then the required count. A positive id is
                // an item counted in the backpack. A negative id is a wealth type whose amount is
                // read, after which the id is converted to that wealth's item id.
                if ((frag != null) && (frag.Length >= 2))
                {
                    id = frag[0];
                    needCount = frag[1];
                    long data = 0L;
                    if (id > 0)
                    {
                        data = (uint)BackpackInfoManager.GetItemNum(0, id, false);
                    }
                    else if (id < 0)
                    {
                        data = (uint)BackpackInfoManager.GetItemNum(1, -id);
                        id = ItemSet.GetWealthyItemId((WealthType)(-id));
                    }

                    if (progressLabel != null)
                    {
                        // The owned count is green when it meets the requirement and red
                        // otherwise; for example, 30 of 50 shows a red 30 over 50.
                        progressLabel.text = $"[{(data >= needCount ? "00ff00" : "ff0000")}]{UIData.GetStrNum((ulong)data)}[-]/{UIData.GetStrNum((ulong)needCount)}";
                        if (data >= needCount)
                        {
                            point.gameObject.SetActive(true);//背包中碎片数据大于合成碎片
                        }
                        else
                        {
                            point.gameObject.SetActive(false);//背包中碎片数据小于合成碎片
                        }
                    }
                    // The bar uses the same count as the label above.
                    uint current = (uint)data;
                    // With 30 of 50 the bar fills to 0.6. Any count at or above the requirement
                    // fills it fully, which keeps the ratio at most 1.
                    progressbar.fillAmount = current >= needCount ? 1 : (float)current / needCount;
                }
                goStar.gameObject.SetActive(false);
                progress.gameObject.SetActive(true);
            }
            UpdateRebornRedPoint(info, node);
        }

        /// <summary>
        /// Decides the red point on a cell. A lit pet needs its level to reach limit_reborn for the
        /// next reborn level, enough of the reborn material, both counts nonzero and a reborn level
        /// below the manager's maximum. An unlit pet needs enough fragments to synthesize, again
        /// with both counts nonzero. The point also shows while the pet is flagged as newly
        /// obtained.
        /// </summary>
        public void UpdateRebornRedPoint(MAPNode info, Transform node)
        {
            //新出生状态，判断是否降生红点
            Database.Cfgpet cfgInfo = Database.Cfgpet.Get(info.ID);
            Database.Cfgpetreborn cfgPetRebornNeed = null;
            if (cfgInfo == null) return;
            // Looks up the requirement for reBorn + 1. With no such entry, isEnough is false and a
            // lit pet's point then depends only on the new flag.
            cfgPetRebornNeed = Singleton<MAndPManager>.Instance.GetCfgPetReborn(cfgInfo.EnhCost, info.reBorn + 1);
            bool isEnough = cfgPetRebornNeed != null ? info.level >= cfgPetRebornNeed.limit_reborn : false;//检测等级是否满足降生
            int rebornCountNeed = 0;
            int backpackCount = 0;
            Transform redpoint = node.Find("point");
            bool redpointActive = false;
            if (info.IsLight)
            {
                int rebornItemId = 0;
                MAndPAttributePanel.GetStuffIDAndNumber(0, cfgInfo.avatar, info.reBorn, ref rebornCountNeed, ref rebornItemId, 1);
                backpackCount = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(rebornItemId);
                redpointActive = isEnough && backpackCount >= rebornCountNeed && backpackCount != 0 && rebornCountNeed != 0 && info.reBorn < Singleton<MAndPManager>.Instance.MaxRebornLevel;
            }
            else
            {
                int[] needFrag = cfgInfo.need_fragment;
                if (needFrag != null && needFrag.Length >= 2)
                {
                    // Negative ids are wealth types read through GetItemNum; positive ids are
                    // counted in the bag.
                    long fragCount = needFrag[0] < 0 ? (long)(uint)BackpackInfoManager.GetItemNum(1, -needFrag[0]) : Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(needFrag[0]);
                    rebornCountNeed = needFrag[1];
                    redpointActive = fragCount >= rebornCountNeed && fragCount != 0 && rebornCountNeed != 0;
                }
            }
            // Unity's bool conversion is false for a missing or destroyed child, so cells without
            // a point child are skipped.
            if ((bool)(redpoint))
                redpoint.localScale = redpointActive || info.isNewGetPet ? Vector3.one : Vector3.zero;
        }

        /// <summary>
        /// Signal handler for a single pet's update. The info area is redrawn if that pet is shown.
        /// Every grid cell's stars and red point are refreshed, the matching cell is redrawn with
        /// the new data, and then the grid is re-laid out without reselecting.
        /// </summary>
        private void NoticeUpdateOne(MAPNode info)
        {
            if (this.m_data.ID == info.ID)
            {
                m_data = null;
                this.UpdataUI(info);
            }
            for (int j = 0; j < m_list.childCount; j++)
            {
                MAPNode data = Common.UICustomDataHolder.Get(m_list.GetChild(j).gameObject).data as MAPNode;
                if (data != null)
                {
                    MAndPInfoPanel.SetStartUpInfo(data == null ? 0 : data.Star, m_list.GetChild(j).Find("Star"));
                    this.UpdateRebornRedPoint(data, m_list.GetChild(j));
                    if (data.ID == info.ID)
                    {
                        Common.UICustomDataHolder.Get(m_list.GetChild(j).gameObject).data = info;
                        data = info;
                        this.DisplayOne(info, m_list.GetChild(j));
                    }
                }
            }
            this.OnUpdateListAll(false);
        }

        /// <summary>
        /// m_data must be set before OnUpdateListAll, which reads its ID to find the selected cell.
        /// The current battle pet is preferred, else the first sorted pet.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (Singleton<MAndPManager>.Instance.CurBattleInfo == null)
                UpdataUI(Singleton<MAndPManager>.Instance.GetSortPet()[0]);
            else
                UpdataUI(Singleton<MAndPManager>.Instance.CurBattleInfo);
            OnUpdateListAll();
        }

        /// <summary>
        /// Places the preview root at the world position that matches the model anchor, adjusted by
        /// the pet's body height, or by 9 when there is no body.
        /// </summary>
        void SetPetPos()
        {
            float height = 9.0f;
            if (m_petSkinUi.body != null)
            {
                height = m_petSkinUi.body.height;
            }
            m_petSkinUi.root.position = UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_model.position, height);
        }

        /// <summary>
        /// Skin change callback. It parents the loaded skin under the model anchor at unit scale
        /// with a fixed -140 degree yaw, positions it and starts idle. When the changed part is the
        /// reborn hit effect and the type is not 4, the manager scales that effect for the shown
        /// pet's reborn level.
        /// </summary>
        void OnSkinChange(int type, object param)
        {
            if (m_petSkinUi != null && m_petSkinUi.root != null)
            {
                m_petSkinUi.root.parent = m_model;
                m_petSkinUi.root.localScale = Vector3.one;
                //如果直接加载，需要设置角度
                m_petSkinUi.root.localRotation = Quaternion.Euler(0, -140, 0);
                SetPetPos();
                m_petSkinUi.Play("idle", WrapMode.Loop, true, 0.2f);
                //重生的影响
                if (type != 4 && (SkinComponentsType)param == SkinComponentsType.VFXPetRebornHit)
                    Singleton<MAndPManager>.Instance.SetPetRebornEffectScale(m_data.ID, m_data.reBorn, m_petSkinUi);
            }
        }

        /// <summary>
        /// Redraws the info area and preview for a pet and makes it m_data. Returns at once for
        /// null or for the object already shown.
        /// </summary>
        private void UpdataUI(MAPNode info)
        {
            if (info == null || info == this.m_data) return;

            m_data = info;

            // The level label shows the player's base level, read from persistent props.
            int playerNowLevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            m_level.text = playerNowLevel.ToString();

            m_name.text = info.Name;

            m_reborn.text = "(" + MAndPInfoPanel.GetRebornDes(info.reBorn) + ")";

            m_convertDes.text = UIData.GetAttributrInfo(2, Database.Cfgglobalsetup.GetFloat("petleader_for_lord"), false);

            Database.Cfgpet cfgPet = Database.Cfgpet.Get(info.ID);
            if (cfgPet != null)
            {
                m_convertDes_1.text = UIData.GetAttributrInfo(2, cfgPet.MasterAdd, false);
            }
            Transform starTran = rootTransform.Find("PanelOffset/RidePetPanel/Pages/RidePet/InfoPanel/Info/Star");
            MAndPInfoPanel.SetStartUpInfo(info == null ? 0 : info.Star, starTran);

            m_restrictTime.gameObject.SetActive(info.IsSpecial);
            if (info.IsSpecial)
            {
                // The remaining time clamps at 0 once the pet has expired, so the label never
                // shows a negative span.
                long time = (long)(info.Time - GameTime.GetCurServeTime);
                if (time < 0)
                {
                    time = 0;
                }
                m_restrictTime.text = string.Format("{0}{1}", m_restrictTimeStr, GameTime.GetTimeDescrip((ulong)time));
            }

            // The previous preview skin is unloaded before a new one is created, so only one
            // preview exists.
            if (m_petSkinUi != null)
            {
                EntitySkinManager.Instance.UnLoad(m_petSkinUi);
                m_petSkinUi = null;
            }
            // Example: a UIModelScale of 0.5 scales the anchor to 135.
            float scale = 270.0f * info.UIModelScale;
            m_model.localScale = Vector3.one * scale;
            m_petSkinUi = EntitySkinManager.Instance.NewEntitySkin<UniScene.EntitySkin>(0, LayerUtils.UIRole);
            m_petSkinUi.SetChangeCallback(OnSkinChange);
            Database.Cfgpet pet = Database.Cfgpet.Get(info.ID);
            if (pet != null)
            {
                m_petSkinUi.SetSkinPath(SkinComponentsType.Body, pet.modelPath);
                // The reborn effect is attached to the bone slot from config, and its path ends in
                // the reborn level; for example, level 2 ends in _2.
                m_petSkinUi.SetSkinPath(m_petSkinUi.GetSkinComponentsTypeBySlot((SlotTool.Slot)pet.reborn_effect_bone), "VFX/" + pet.reborn_effect + "_" + info.reBorn);
            }
            m_battleValue.SetStrContent(UIResourPath.GetNumberStr((ulong)info.BattleValue), Color.white, '1');
            UIEventListener.Get(btnState).parameter = (ushort)info.Status;
            btnState.GetComponent<UISprite>().spriteName = Singleton<MAndPManager>.Instance.GetBtnStateIconByStatus(info.Status);

           
            int needFragmentID = 0;//消耗顽石类型
            int needFragmentNum = 0;//消耗顽石数量
            // Same fragment rule as in DisplayOne: a positive id counts backpack items, and a
            // negative id reads a wealth amount.
            needFragmentID = pet.need_fragment[0];
            needFragmentNum = pet.need_fragment[1];
            long data = 0L;
            if (needFragmentID > 0)
            {
                data = (uint)BackpackInfoManager.GetItemNum(0, needFragmentID, false);
            }
            else if (needFragmentID < 0)
            {
                data = (uint)BackpackInfoManager.GetItemNum(1, -needFragmentID);
                needFragmentID = ItemSet.GetWealthyItemId((WealthType)(-needFragmentID));
            }

            if (info.IsLight)//合成
            {                              
                MAPNode _curBattleInfo = Singleton<MAndPManager>.Instance.CurBattleInfo;
                // Fight shows unless this pet is the current battle pet and not BattleOut. Rest
                // shows only when it is the current battle pet and BattleIn. The state button
                // hides for BattleOut.
                goBtnFight.SetActive((_curBattleInfo == null || _curBattleInfo.ID != info.ID) || (_curBattleInfo.ID == info.ID && info.Status == TState.BattleOut));
                goBtnRest.SetActive(_curBattleInfo != null && _curBattleInfo.ID == info.ID && info.Status == TState.BattleIn);
                goBtnGet.SetActive(false);
                goBtnBuy.SetActive(false);
                goBattleValue.SetActive(true);
                goLevel.SetActive(true);
                goButtonName1.SetActive(true);
                btnState.SetActive(info.Status != TState.BattleOut);
                UpdateBattleState(info);
            }
            else//碎片
            {
                goBtnFight.SetActive(false);
                goBtnRest.SetActive(false);
                // An unlit pet offers Get while fragments fall short, and Buy, which sends the
                // synthesis request, once they suffice.
                goBtnGet.SetActive(data < needFragmentNum);
                goBtnBuy.SetActive(data >= needFragmentNum);
                goBattleValue.SetActive(false);
                goLevel.SetActive(false);
                goButtonName1.SetActive(false);
                btnState.SetActive(false);
            }

            RidePetInfoPanel infoPanel = UIManager.Instance.FindUISceneByType<RidePetInfoPanel>(false);
            MAndPUpStarPanel upStarPanel = UIManager.Instance.FindUISceneByType<MAndPUpStarPanel>(false);
            MAndPRebornPanel rebornPanel = UIManager.Instance.FindUISceneByType<MAndPRebornPanel>(false);
            // If a detail, star-up or reborn panel is open over this one, the new preview and info
            // area are hidden again.
            if (infoPanel || upStarPanel || rebornPanel)
            {
                ShowModel(false);
            }
        }

        /// <summary>
        /// Redraws only the grid cell in listTransNode whose stored pet has the same ID, stopping
        /// at the first match.
        /// </summary>
        private void UpdateBattleState(MAPNode info)
        {
            MAPNode node = null;
            for (int i = 0; i < listTransNode.Count; i++)
            {
                node = Common.UICustomDataHolder.Get(listTransNode[i].gameObject).data as MAPNode;
                if (node != null && node.ID == info.ID)
                {
                    this.DisplayOne(info, listTransNode[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Reverses OnUIResLoaded: it unsubscribes both signals, closes the world UI camera, marks
        /// both red point types changed, unregisters the callback, unloads the preview skin and
        /// stops bound effects. UIManager and RedPointManager are used only when their instances
        /// are non-null.
        /// </summary>
        protected override void OnPreDestroy()
        {
            Sig.MountAndPet.slot_ChangePet -= this.OnChangePet;
            if (UIManager.Instance != null)
            {
                UIManager.Instance.CloseCamera(Common.CameraType.UICamera_World);
            }
            Sig.MountAndPet.slot_OnUpdateOne -= this.NoticeUpdateOne;
            if (Singleton<RedPointManager>.Instance != null)
            {
                Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.PetWeaponUp, RedPointType.PetRebron });
                Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(this.UpdateRedPoint, RedPointType.PetWeaponUp, RedPointType.PetRebron);
            }

            if (m_petSkinUi != null)
            {
                EntitySkinManager.Instance.UnLoad(m_petSkinUi);
                m_petSkinUi = null;
            }
            if (m_vfxCont != null)
                m_vfxCont.StopAll();
        }

        private void OnClose(GameObject go)
        {
            UIManager.Instance.CloseScene(this);
        }

        /// <summary>
        /// Showing is skipped while the info panel is open. The model anchor is toggled only when a
        /// skin exists, but the info area always follows isShow.
        /// </summary>
        public void ShowModel(bool isShow)
        {
            if (isShow && UIManager.Instance.FindUISceneByType<RidePetInfoPanel>(false) != null)
                return;

            if (m_petSkinUi != null)
            {
                m_model.gameObject.SetActive(isShow);
                if (isShow) {
                    m_petSkinUi.Play("idle", WrapMode.Loop, true, 0.2f);
                }
            }
            infoObj.SetActive(isShow);
        }

        /// <summary>
        /// When the panel is inserted into the UI manager's list, the skin's hideTransform is set
        /// and the preview is repositioned after two fixed updates. Removal clears the flag and
        /// repositions the same way.
        /// </summary>
        public override void OnInsertToList()
        {
            base.OnInsertToList();
            if (m_petSkinUi != null)
            {
                m_petSkinUi.hideTransform = true;
                StartCoroutine(DelaySetEntitySkinPos());
            }
        }

        public override void OnRemoveFormList()
        {
            base.OnRemoveFormList();
            if (m_petSkinUi != null)
            {
                m_petSkinUi.hideTransform = false;
                StartCoroutine(DelaySetEntitySkinPos());
            }
        }

        /// <summary>
        /// Places the preview after two fixed updates, so SetPetPos reads the anchor position as it
        /// stands after those steps.
        /// </summary>
        IEnumerator DelaySetEntitySkinPos()
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            SetPetPos();
        }

        /// <summary>
        /// Clones of the template cell, where entry i-1 belongs to grid item i. The cells are kept
        /// and reused across layouts.
        /// </summary>
        private List<Transform> listTransNode = new List<Transform>();
    }
}
