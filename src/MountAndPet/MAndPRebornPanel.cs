/*
 * Two pop-up panels for a mount/pet entry. MAndPRebornPanel shows the result of a reborn step: it
 * compares stats at reborn level reBorn-1 with level reBorn, shows the material for the next step,
 * and on click sends U2GS_RawPet after level, material and confirmation checks. Its pet data sits
 * in the static m_data. Open sets m_data before the scene loads, so OnUIResLoaded can build the
 * view from it. ContinuReborn swaps in new data, hides the four sections and replays their
 * staggered reveal. MAndPReNamePanel checks a typed name and sends U2GS_PetReName, showing the
 * item cost read from the "pet_name" global setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using UI;
using UniScene;
using Network;
using Database;
using Locale;
using Goods;
using Network.Messages;



namespace MountAndPet
{
    // “再造龙骑”界面
    public class MAndPRebornPanel : UIScene
    {
        #region UI资源访问变量
        /// <summary>
        /// Attribute rows from the previous reborn level that passed the filter in
        /// DisplayAttribute, in key order. UpdateNext walks this list to rewrite the same rows.
        /// </summary>
        private List<PropsDefine> mCurAry;

        private UILabel m_stuffValue;
        private UISprite m_stuffIcon;
        private Transform m_model;
        /// <summary>
        /// Static so that Open can set it before the instance exists. OnPreDestroy resets it to
        /// null.
        /// </summary>
        public static MAPNode m_data;
        /// <summary>
        /// Skill id that DisplaySkill searches for in m_data.SkillList. If no entry matches, the
        /// skill block is hidden.
        /// </summary>
        private int m_unlockSkill;
        private EntitySkin m_roleSkinUi;
        private Transform m_list;
        private Transform m_node;
        /// <summary>
        /// Y position of the template row. Row j is placed at this value minus j times the row
        /// collider height.
        /// </summary>
        private float m_firstNodeY;
        /// <summary>
        /// Sprite whose size sets the bounds used by OnScreenClose to tell an outside tap from an
        /// inside one.
        /// </summary>
        private UISprite m_back;
        //! 按钮升级需要用到的图片
        private UILabel m_buttonUpdateLabel;
        private UILabel rebornCount;
        /// <summary>
        /// Map from int to sprite, never filled or read by the code here.
        /// </summary>
        private Dictionary<int, UISprite> m_petOrgin = new Dictionary<int, UISprite>();
        private Dictionary<int, UISprite> m_petOptimed = new Dictionary<int, UISprite>();
        private string m_updateStr = String.Empty;

        //! 材料需要信息
        private int m_stuffNumber;
        //! 拥有的材料总个数
        private int m_stuffNumberAll;
        /// <summary>
        /// Item id of the next reborn's material. A value of 0 means no material was found, which
        /// hides the upgrade button and the material display.
        /// </summary>
        private int m_stuffID;

        //! 控件
        private GameObject okBtn;
        //! 物品区域
        private GameObject propsObj;
        //! 按钮区域
        private GameObject buttonsObj;
        //! 属性标题
        private GameObject tittleObj;
        //! 灵兽化界面提示
        private GameObject tipsObj;
        private UILabel tips1;
        private UILabel tips2;
        private GameObject buttonUp;
        private GameObject stuff;
        /// <summary>
        /// /小标题背景
        /// </summary>
        private UITexture[] tittleBg = new UITexture[2];
        /// <summary>
        /// /属性背景亮度
        /// </summary>
        private UITexture[] lightBg = new UITexture[1];
        /// <summary>
        /// /属性背景
        /// </summary>
        private UITexture[] bg = new UITexture[4];
        /// <summary>
        /// /标题背景 转生
        /// </summary>
        private UITexture[] labelBg = new UITexture[1];
        /// <summary>
        /// Resource paths held as fields. Only PetSign_ZhuanSheng, loaded inline, and BG_Pet in
        /// InitBgPic are used by the code here.
        /// </summary>
        private string tittleBgPath = "Textures/UI/BaseFrame_TittleBg_1";
        private string lightBgPath = "Textures/UI/BaseFrame_BgLight_1";
        private string bgPath = "Textures/UI/BaseFrame_getItemBg";
        #endregion

        #region 公共方法
        // 打开界面
        public static MAndPRebornPanel Open(MAPNode info)
        {
            // Set before the scene is found or opened, because OnUIResLoaded on a fresh scene
            // reads m_data at once.
            m_data = info;

            // When an instance already exists, it is only reactivated. Its labels are not rebuilt
            // here; ContinuReborn is the path that refreshes a live panel.
            MAndPRebornPanel ui = UIManager.Instance.FindUISceneByType<MAndPRebornPanel>(false);
            if (null == ui)
            {
                ui = UIManager.Instance.OpenScene<MAndPRebornPanel>("UI/Panel/MountAndPet/RidePetRebornPanel", true, true);
            }
            else
            {
                ui.gameObject.SetActive(true);
            }
            return ui;
        }

        /// <summary>
        /// Refresh order: rewrite labels and rows from the new data, hide the four sections, then
        /// start the delayed reveal again. This way the new result animates in like the first one.
        /// </summary>
        public void ContinuReborn(MAPNode info)
        {
            m_data = info;
            DisplayAttribute();
            HideTips();
            ShowPanel();
        }

        // UI加载完成接口
        override protected void OnUIResLoaded()
        {
            // Hides the model of the RidePetPanel behind this one, if that panel is open.
            RidePetPanel rpp = UIManager.Instance.FindUISceneByType<RidePetPanel>(false);
            if(rpp)
            {
                rpp.ShowModel(false);
            }
            //UI相关控件访问
            labelBg[0] = rootTransform.Find("Anchor/Offset/tittle/label").GetComponent<UITexture>();
            tittleBg[0] = rootTransform.Find("Anchor/Offset/tittle/tittleBgLeft").GetComponent<UITexture>();
            tittleBg[1] = rootTransform.Find("Anchor/Offset/tittle/tittleBgRight").GetComponent<UITexture>();
            lightBg[0] = rootTransform.Find("Anchor/Offset/tittle/lightBg").GetComponent<UITexture>();
            bg[0] = rootTransform.Find("Anchor/Offset/bg/upBgLeft").GetComponent<UITexture>();
            bg[1] = rootTransform.Find("Anchor/Offset/bg/upBgRight").GetComponent<UITexture>();
            bg[2] = rootTransform.Find("Anchor/Offset/bg/downBgLeft").GetComponent<UITexture>();
            bg[3] = rootTransform.Find("Anchor/Offset/bg/downBgRight").GetComponent<UITexture>();
            // One texture is loaded asynchronously into labelBg. tittleBg, lightBg and bg are only
            // looked up here and get no texture in this code.
            InitTexture(@"Textures/UI/PetSign_ZhuanSheng", labelBg);

            stuff = rootTransform.Find("Anchor/Offset/buttons/Stuff").gameObject;
            buttonUp = rootTransform.Find("Anchor/Offset/buttons/ButtonUp").gameObject;
            UIEventListener.Get(buttonUp).onClick = OnUp;
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/ButtonClose").gameObject).onClick = OnClose;

            //拖动
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/Preview/Drag").gameObject).onDrag = new UIEventListener.VectorDelegate(OnDragWhirl);
            // Parent transform for the 3D pet model. DisplayMode scales and rotates it, and
            // OnDragWhirl rotates the model's root under it.
            m_model = rootTransform.Find("Anchor/Offset/Preview/Role");

            m_list = rootTransform.Find("Anchor/Offset/List");
            m_node = rootTransform.Find("Anchor/Offset/List/0");
            // Read once, before any rows are moved, so every later row position counts from the
            // template's original Y.
            m_firstNodeY = m_node.localPosition.y;
            m_back = rootTransform.Find("Anchor/Offset/Static/BackGround").GetComponent<UISprite>();
            rootTransform.Find("Anchor/Offset/Skill/NoSkillTip").gameObject.SetActive(false);
            // A click anywhere on the panel root goes to OnScreenClose. That handler closes the
            // panel only if the tap is outside m_back.
            UIEventListener.Get(rootGameObject).onClick = OnScreenClose;
            
            //! 界面上所有相关按钮控件
            m_buttonUpdateLabel = rootTransform.Find("Anchor/Offset/buttons/ButtonUp/Name").GetComponent<UILabel>();
            rebornCount = rootTransform.Find("Anchor/Offset/rebornCount").GetComponent<UILabel>();
            
            //! 按钮上的文本获取
            m_stuffValue = rootTransform.Find("Anchor/Offset/buttons/Stuff/Value").GetComponent<UILabel>();
            m_stuffIcon = rootTransform.Find("Anchor/Offset/buttons/Stuff/Icon").GetComponent<UISprite>();
            // Caches the button caption as it comes from the prefab. The code here never writes it
            // back.
            m_updateStr = m_buttonUpdateLabel.text;

            //转生按钮
            okBtn = rootTransform.Find("Anchor/Offset/buttons/ok").gameObject;
            // The OK button just closes the panel. Unlike OnClose, it does not reopen
            // RidePetInfoPanel.
            UIEventListener.Get(okBtn).onClick = (o) =>
                {
                    UIManager.Instance.CloseScene(this, true);
                };
            //属性部分
            propsObj = rootTransform.Find("Anchor/Offset/List").gameObject;
            //按钮部分
            buttonsObj = rootTransform.Find("Anchor/Offset/buttons").gameObject;
            //属性提示部分
            tittleObj = rootTransform.Find("Anchor/Offset/tittle").gameObject;
            //灵兽化界面提示
            tipsObj = rootTransform.Find("Anchor/Offset/tips").gameObject;
            tips1 = rootTransform.Find("Anchor/Offset/tips/label").GetComponent<UILabel>();
            tips2 = rootTransform.Find("Anchor/Offset/tips/label2").GetComponent<UILabel>();

            // InitBgPic must run after the lookups above. Its callback uses rootTransform and
            // m_dynaUsedTextures.
            InitBgPic();

            // ShowPanel starts the reveal coroutine before DisplayAttribute fills the labels. The
            // first section only appears after 0.1 seconds, so the labels are set by then.
            ShowPanel();
            DisplayAttribute();
        }
        /// <summary>
        /// Plays a UI effect at the drag area's world position on the top UI layer.
        /// </summary>
        public void PlayRawPetVfx()
        {
            Transform pos = rootTransform.Find("Anchor/Offset/Preview/Drag");
            Singleton<VFXManager>.Instance.PlayAt("ui/vfx_25_65", pos.position, LayerUtils.UITop, null, 1f, 0.5f, false, true);
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// Loads the panel background asynchronously. The callback checks `this != null` (Unity's
        /// destroyed-object test) so that a texture arriving after the panel is gone is unloaded,
        /// not used.
        /// </summary>
        void InitBgPic()
        {
            TextureLoader.AsyncLoadTexture("Textures/UI/BG_Pet", delegate(UnityEngine.Object retObject)
            {
                Texture2D tex = retObject as Texture2D;
                if (this != null)
                {
                    UITexture bgPic = rootTransform.FindChild("Anchor/Offset/Static/Texture").GetComponent<UITexture>();
                    if (bgPic != null && tex != null)
                    {
                        bgPic.mainTexture = tex;
                    }
                    // Kept in the scene's dynamic texture list, which holds textures this panel
                    // loaded.
                    m_dynaUsedTextures.Add(tex);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            });
        }

        /// <summary>
        /// Turns the model about Y by the negative horizontal drag delta. For example, a 12-pixel
        /// drag to the right turns it -12 degrees. It does nothing until DisplayMode has created a
        /// skin with a root.
        /// </summary>
        void OnDragWhirl(GameObject go, Vector2 m)
        {
            if (m_roleSkinUi != null && m_roleSkinUi.root != null)
            {
                m_roleSkinUi.root.transform.Rotate(0, -m.x, 0);
            }
        }

        override protected void OnPreDestroy()
        {
            // Clears the static data so a later Open starts fresh.
            m_data = null;

            // Runs from the last child down and stops before index 0. That removes the row copies
            // made by DisplayAttribute and keeps the first child.
            for (int i = m_list.childCount - 1; i > 0; --i)
            {
                Destroy(m_list.GetChild(i).gameObject);
            }

            // Releases the model skin through the skin manager and drops the reference.
            if (m_roleSkinUi != null)
            {
                EntitySkinManager.Instance.UnLoad(m_roleSkinUi);
                m_roleSkinUi = null;
            }
        }

        // 关闭界面
        void OnClose(GameObject go)
        {
            // Closes this panel and then opens the pet info panel with m_data.
            UIManager.Instance.CloseScene(this,true);
            RidePetInfoPanel.Open(m_data);
        }

        private void OnScreenClose(GameObject go)
        {
            // Converts the tap to an offset from m_back's screen-space centre, scaled to UI
            // pixels. A tap is outside if an offset is more than half the size. For example, with
            // width 600, |x| of 301 closes the panel and 300 does not.
            Vector3 mPos = (Vector3)UICamera.currentTouch.pos;
            mPos -= UICamera.currentTouch.pressedCam.WorldToScreenPoint(m_back.transform.position);
            mPos *= UIRoot.GetPixelSizeAdjustment(rootGameObject);
            if (Math.Abs(mPos.x) * 2 > m_back.width || Math.Abs(mPos.y) * 2 > m_back.height)
            {
                UIManager.Instance.CloseScene(this, true);
            }
        }

        // 资质突破点击
        void OnUp(GameObject go)
        {
            // Shared operation cooldown of 1.5 seconds. A second click inside that window does
            // nothing.
            if (!OperateCD.OpCdHandle((int)OperateCD.CmdType.MAndP_Op, true, 1.5f))
            {
                return;
            }

            // Sounds play only when the clicked object has a UIButtonDefine component. OnUp is
            // also given null from nowhere here, but go is dereferenced at this point, so a
            // non-null sender is needed.
            bool soundFlag = go.GetComponent<UIButtonDefine>() != null ? true : false;

            //转不了谢了。
            if (m_data.reBorn >= Singleton<MAndPManager>.Instance.MaxRebornLevel)
            {
                // At or above the manager's maximum reborn level, clicking just closes back to the
                // info panel.
                OnClose(null);
                return;
            }
            Cfgpet tDBData = Cfgpet.Get(m_data.ID);
            Cfgpetreborn tCond = null;
            if (tDBData != null)
            {
                // Reads the reborn condition row for the next level (reBorn + 1), keyed by the
                // pet's EnhCost. If the pet config is missing, tCond stays null and the level
                // check below is skipped.
                tCond = Singleton<MAndPManager>.Instance.GetCfgPetReborn(tDBData.EnhCost, m_data.reBorn + 1);
            }
            // Blocks the request while the pet's level is below the row's limit_reborn. For
            // example, with limit_reborn 60 and level 55, the prompt shows 60 and nothing is sent.
            if (tCond != null && tCond.limit_reborn > m_data.level)
            {
                if (soundFlag)
                {
                    EventSound.play(MusicId.SYS_ERROR);
                }
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.pet_level_limit1), tCond.limit_reborn), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            // 检查背包
            if (m_stuffNumberAll >= m_stuffNumber)
            {
                // 材料足够
                // 检查是否替换材料
                if (Singleton<MAndPManager>.Instance.IsReplaceItem(m_data, m_stuffID))
                {
                    ButtonInformation buttonInfo1 = new ButtonInformation();
                    buttonInfo1.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
                    EventDelegate.Callback callback = null;
                    {
                        callback = () =>
                        {
                            U2GS_RawPet request = new U2GS_RawPet();
                            request.m_petID = m_data.ID;
                            Networker.Instance.SendMessage(request);
                            if (soundFlag)
                            {
                                EventSound.play(MusicId.SYS_CONFIRM);
                            }
                        };
                    }
                    {
                        buttonInfo1.buttonFunc = callback;
                    }
                    ButtonInformation buttonInfo2 = new ButtonInformation();
                    buttonInfo2.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                    buttonInfo2.buttonFunc = null;
                    Database.Cfgitem item = Database.Cfgitem.Get(m_stuffID);
                    // Falls back to an empty item name when the material has no item config row.
                    string itemName = "";
                    if (item != null) itemName = item.name;
                    string desc = string.Format(TextManager.GetText_S(TextDef.pet_reborntext), itemName);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, desc, buttonInfo1, buttonInfo2, 0, MsgPriority.Low, true, true);
                    return;
                }
                // Direct path: enough material and no replacement, so the reborn request goes out
                // with only the pet id.
                U2GS_RawPet req = new U2GS_RawPet();
                req.m_petID = m_data.ID;
                Networker.Instance.SendMessage(req);
                if (soundFlag)
                {
                    EventSound.play(MusicId.SYS_CONFIRM);
                }
            }
            else
            {
                if (soundFlag)
                {
                    EventSound.play(MusicId.SYS_ERROR);
                }
                // Too little material opens the item source jump panel. The panel list passed in
                // names this panel chain so it can be returned to.
                ItemJumpPanel.ItemJump(m_stuffID, new UIPanelName[] { UIPanelName.RidePetPanel, UIPanelName.RidePetInfoPanel, UIPanelName.MAndPRebornPanel });
            }
        }

        /// <summary>
        /// Rebuilds the 3D preview. The old skin is unloaded first, so only one model is ever
        /// attached under m_model.
        /// </summary>
        public void DisplayMode()
        {
            if (m_data != null)
            {
                if (m_roleSkinUi != null)
                {
                    EntitySkinManager.Instance.UnLoad(m_roleSkinUi);
                    m_roleSkinUi = null;
                }
                m_roleSkinUi = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(m_data.ID, LayerUtils.UIRole, false);
                Cfgpet pet = Cfgpet.Get(m_data.ID);
                // pet is dereferenced here, so this needs a Cfgpet row for m_data.ID.
                m_roleSkinUi.SetSkinPath(SkinComponentsType.Body, pet.modelPath);
                if (m_roleSkinUi != null && m_roleSkinUi.root != null)
                {
                    // Scale is 60 times the pet's UI model scale. For example, UIModelScale 0.5
                    // gives 30 on each axis. The parent is also turned -140 degrees about Y before
                    // the model is attached and reset under it.
                    float scale = 60f * m_data.UIModelScale;
                    m_model.localScale = scale * Vector3.one;
                    m_model.localRotation = Quaternion.Euler(0, -140, 0);
                    m_roleSkinUi.root.parent = m_model;
                    UnityUtils.Reset(m_roleSkinUi.root);
                    m_roleSkinUi.Play("idle", WrapMode.Loop, true, 0.2f, 1f, 0f);
                }
            }
        }
        /// <summary>
        /// Fills one item slot's quality frame and icon. The icon comes from info.Icon, but is set
        /// only when the pet has a config row.
        /// </summary>
        void DisplayPet(MAPNode info, Transform node, Dictionary<int, UISprite> pics)
        {
            UISprite quality = node.Find("Item/Quality").GetComponent<UISprite>();
            UIResourPath.SetQualityBgGrid(quality, info.Quality);
            
            Cfgpet pp = Cfgpet.Get(info.ID);
            if (null != pp)
            {
                UISprite icon = node.Find("Item/Icon").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Item, icon, info.Icon.ToString());
            }
        }
        /// <summary>
        /// Shows the skill whose id equals m_unlockSkill. The loop also runs when SkillList is
        /// null, leaving skill null.
        /// </summary>
        public void DisplaySkill()
        {
            Transform find = rootTransform.Find("Anchor/Offset/Skill");
            PetSkillBaseInfo skill = null;
            for (int i = 0; null != m_data.SkillList && i < m_data.SkillList.Count; ++i)
            {
                if (m_data.SkillList[i].m_petSkillId == m_unlockSkill)
                {
                    skill = m_data.SkillList[i];
                    break;
                }
            }
            find.Find("Go").gameObject.SetActive(null != skill);
            // The "no skill" hint shows only when no skill matched and the pet's Star is below 10.
            find.Find("NoSkillTip").gameObject.SetActive(null == skill && m_data != null && m_data.Star < 10);
            if (skill == null)
                return;
            // The frame sprite name is looked up in the manager's QualityName array, indexed by
            // m_data.Quality.
            find.Find("Go/IconBack").GetComponent<UISprite>().spriteName = Singleton<MAndPManager>.Instance.QualityName[(int)m_data.Quality];
            Cfgskill sk = Cfgskill.Get(skill.m_petSkillId);
            if (null != sk)
            {
                UIResourPath.SetAllIcon(ResourceType.Skill, find.Find("Go/Icon").GetComponent<UISprite>(), sk.SkillIcon.ToString());
                find.Find("Go/Name").GetComponent<UILabel>().text = sk.SkillName;
                // A SkillInfo of "0" is treated as an empty template before the skill level and
                // data are substituted in.
                find.Find("Go/Des").GetComponent<UILabel>().text = SkillPanelLogic.NewReplaceString((sk.SkillInfo == "0" ? "" : sk.SkillInfo), sk.SkillData, skill.m_petSkillLv, 0, false);
            }
        }
        /// <summary>
        /// Rebuilds all text for the current data. The stat rows compare base props at reborn level
        /// reBorn-1 (From) with reBorn (To), with the difference shown as Add.
        /// </summary>
        public void DisplayAttribute()
        {
            // The same reborn description goes into the count label and the second tip line. The
            // pet name is wrapped in NGUI's "[rrggbb]...[-]" colour tags for its quality.
            rebornCount.text = "(" + MAndPInfoPanel.GetRebornDes(m_data.reBorn) + ")";
            string detial = "[" + Goods.GoodsValue.GetRGBColor(m_data.Quality) + "]" + m_data.Name + "[-]";
            tips1.text = string.Format(TextManager.GetText_S(TextDef.pet_reborn_success), detial);
            tips2.text = MAndPInfoPanel.GetRebornDes(m_data.reBorn) + "." + detial;

            // A new list on each call, so UpdateNext only sees rows from the latest refresh.
            mCurAry = new List<PropsDefine>();
            List<PropsDefine> prev = new List<PropsDefine>();
            List<PropsDefine> next = new List<PropsDefine>();
            Singleton<MAndPManager>.Instance.CalcBaseProps(prev, m_data.ID, m_data.Quality, m_data.Star, (byte)(m_data.reBorn - 1));
            Singleton<MAndPManager>.Instance.CalcBaseProps(next, m_data.ID, m_data.Quality, m_data.Star, m_data.reBorn);
            // Both lists are sorted by key so that index i in prev and next refers to the same
            // attribute. The loop below pairs them by index.
            prev.Sort(SortPros);
            next.Sort(SortPros);
            // 转生物品
            m_stuffID = 0;
            m_stuffNumber = 0;
            m_stuffNumberAll = 0;
            Cfgpet pp = Cfgpet.Get(m_data.ID);
            if (pp != null && pp.avatar != null)
            {
                // Fills m_stuffNumber and m_stuffID through ref parameters, for the current reborn
                // level.
                MAndPAttributePanel.GetStuffIDAndNumber(0, pp.avatar, m_data.reBorn, ref m_stuffNumber, ref m_stuffID, 1);
            }
            Cfgitem item = Cfgitem.GetFromDict(m_stuffID);

            // Shows an empty icon when the material id has no item config row.
            UIResourPath.SetAllIcon(ResourceType.Item, m_stuffIcon, (item != null ? item.iconPath.ToString() : string.Empty));

            m_stuffNumberAll = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(m_stuffID);
            //设置工具材料显示
            UILabelTool.SetMaterial(m_stuffValue, m_stuffID, m_stuffNumber, 0);

            // 显示按钮
            buttonUp.SetActive(!(m_stuffID == 0));
            stuff.SetActive(!(m_stuffID == 0));

            int j = 1;
            // Hides the template before layout. CreatGrowTran then finds the row named "0" (the
            // template itself, under m_list) and shows it again as the growth row.
            m_node.gameObject.SetActive(false);
            BoxCollider bc = m_node.GetComponent<BoxCollider>();
            // 成长资质
            CreatGrowTran(bc);
            // 属性
            for (int i = 0; i < prev.Count; i++)
            {
                PropsDefine ppi = prev[i];
                CfgbattlePropInfo pi = CfgbattlePropInfo.Get(ppi.key);
                // Skips attributes with no config or with value of 0 or below. j only moves on for
                // rows that are shown, so the visible rows stay next to each other.
                if (pi == null || ppi.value <= 0) continue;
                
                mCurAry.Add(ppi);

                Transform find = m_list.Find(j.ToString());
                // Rows are made the first time they are needed by cloning the template, named by
                // index. Later refreshes reuse them by name.
                if (find == null)
                {
                    GameObject go = Instantiate(m_node.gameObject);
                    find = go.transform;
                    find.name = j.ToString();
                    find.parent = m_list;
                    find.localScale = Vector3.one;
                }
                // Stacks rows downward by the collider height. For example, with first Y 100 and
                // height 40, row 2 sits at 20.
                find.localPosition = new Vector3(m_node.localPosition.x, m_firstNodeY - bc.size.y * j, 0);
                find.gameObject.SetActive(true);

                // Uses the same index i in next, which relies on both sorted lists holding the
                // same keys in the same order.
                int v = (int)next[i].value;
                //! 根据属性占位修改属性显示
                find.Find("Label").GetComponent<UILabel>().text = ppi.key == (int)EA.Life ? TextManager.GetText_S(TextDef.attribute_life_show) : pi.desc;
                find.Find("From").GetComponent<UILabel>().text = UIData.GetAttributrInfo(1, (int)ppi.value, false);
                find.Find("To").GetComponent<UILabel>().text = UIData.GetAttributrInfo(1, v, false);
                find.Find("Add").GetComponent<UILabel>().text = "+" + UIData.GetAttributrInfo(1, v - (int)ppi.value, false);
                ++j;
            }
        }
        /// <summary>
        /// Lays out row 0 with the growth aptitude, computed for reborn-1 (From) and reborn (To).
        /// Its Add label is not written here.
        /// </summary>
        void CreatGrowTran(BoxCollider bc)
        {
            Transform find = m_list.Find("0");
            if (find == null)
            {
                GameObject go = Instantiate(m_node.gameObject);
                find = go.transform;
                find.name = "0";
                find.parent = m_list;
                find.localScale = Vector3.one;
            }
            // Row 0 sits at the first node's Y, since the offset term is bc.size.y times 0.
            find.localPosition = new Vector3(m_node.localPosition.x, m_firstNodeY - bc.size.y * 0, 0);
            find.gameObject.SetActive(true);

            find.Find("Label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.pet_czzz);
            find.Find("From").GetComponent<UILabel>().text = CaculateGrowValue(m_data.reBorn - 1, m_data.Quality, m_data.ID);
            find.Find("To").GetComponent<UILabel>().text = CaculateGrowValue(m_data.reBorn, m_data.Quality, m_data.ID);
        }
        /// <summary>
        /// Returns GrowLevel × quality_Multi × (1 + growRate) as text with one decimal. For
        /// example, GrowLevel 10, multiplier 1.5 and rate 0.2 give "18.0". A missing pet config
        /// gives a multiplier of 0 and so "0.0".
        /// </summary>
        string CaculateGrowValue(int rebirth, int quality, int petID)
        {
            string strGrow = "";
            float growRate = 0.0f;
            float quality_Multi = 0.0f;
            // At reborn level 0 or below the growth bonus is 0. Any higher level needs a config
            // row, and that row is used without a null check.
            if (rebirth > 0)
            {
                Cfgpet_rebirth reBirthInfo = Cfgpet_rebirth.GetRebirthByRebirthAndQuality(rebirth, quality);
                growRate = reBirthInfo.RebirthGrow;
            }
            Cfgpet pp = Cfgpet.Get(petID);
            if( pp != null){
                quality_Multi = pp.quality_Multi;
            }
            // GrowLevel comes from the level-property row with id 2. That row must exist, since it
            // is read without a check.
            int GrowLevel = CfgpetLevelProperty.Get(2).GrowLevel;
            strGrow = ((float)(GrowLevel * quality_Multi * (1 + growRate))).ToString("0.0"); 
            return strGrow;
        }

        /// <summary>
        /// Rewrites the To and Add columns of the existing attribute rows with the given pet's
        /// AttributeList. From is rewritten from mCurAry. It never creates rows.
        /// </summary>
        public void UpdateNext(MAPNode battlePet)
        {
            List<PropsDefine> itemAry = battlePet.AttributeList;
            // Sorted in place by key, the same order as mCurAry, so index i can be used in both.
            itemAry.Sort(SortPros);
            // This starts at row 1, after the growth row at 0, just as DisplayAttribute starts the
            // attribute rows at 1.
            int j = 1;
            for (int i = 0; i < mCurAry.Count; ++i)
            {
                PropsDefine ip1 = mCurAry[i];
                CfgbattlePropInfo pi = CfgbattlePropInfo.Get(ip1.key);
                if (pi == null || ip1.value <= 0) continue;

                Transform find = m_list.Find(j.ToString());
                // A row missing by name is skipped without advancing j.
                if (find == null) continue;
                
                int v = (int)itemAry[i].value;
                //! 根据属性占位修改属性显示
                find.Find("Label").GetComponent<UILabel>().text = ip1.key == (int)EA.Life ? TextManager.GetText_S(TextDef.attribute_life_show) : pi.desc;
                find.Find("From").GetComponent<UILabel>().text = UIData.GetAttributrInfo(1, (int)ip1.value, false);
                find.Find("To").GetComponent<UILabel>().text = UIData.GetAttributrInfo(1, v, false);
                find.Find("Add").GetComponent<UILabel>().text = "+" + UIData.GetAttributrInfo(1, v - (int)ip1.value, false);

                ++j;
            }
        }
        /// <summary>
        /// Orders props by ascending attribute key. It is used for every list that is paired by
        /// index.
        /// </summary>
        int SortPros(PropsDefine p1, PropsDefine p2)
        {
            return p1.key.CompareTo(p2.key);
        }
        //分步骤延时显示提示
        private void ShowPanel()
        {
            StartCoroutine(DelayShow());
        }
        /// <summary>
        /// Reveals sections one after another: title at 0.1 s, tips at 0.3 s, props at 0.6 s,
        /// buttons at 1.0 s after the start.
        /// </summary>
        IEnumerator DelayShow()
        {
            yield return new WaitForSeconds(0.1f);
            tittleObj.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            tipsObj.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            propsObj.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            buttonsObj.SetActive(true);
        }

        /// <summary>
        /// Hides the same four sections DelayShow reveals, so a repeated ShowPanel plays from a
        /// blank state.
        /// </summary>
        private void HideTips()
        {
            tittleObj.SetActive(false);
            tipsObj.SetActive(false);
            propsObj.SetActive(false);
            buttonsObj.SetActive(false);
        }
        /// <summary>
        /// Loads one texture asynchronously and puts it on every entry of texs. If the panel is
        /// gone or loading failed, the texture is unloaded instead.
        /// </summary>
        private void InitTexture(string path, UITexture[] texs)
        {
            TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
            {
                Texture2D tex = retObject as Texture2D;
                if (this != null && tex != null)
                {
                    for (int i = 0; i < texs.Length; i++)
                        texs[i].mainTexture = tex;
                    m_dynaUsedTextures.Add(tex);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            });
        }
        #endregion
    }
    /// <summary>
    /// Rename dialog. Validates the typed name against the current name, a length range and a
    /// sensitive-word check, then sends U2GS_PetReName and closes without waiting for a reply.
    /// </summary>
    public class MAndPReNamePanel : UIScene
    {
        /// <summary>
        /// Item id and count read from the "pet_name" global setup array (index 0 and 1). Both stay
        /// 0 when the setting is missing.
        /// </summary>
        private int m_costItemID;
        private int m_costItemNum;
        private UISprite m_costIcon;
        private UILabel m_costNum;
        private UILabel m_inputName;
        public MAPNode m_data;
        private UISprite m_back;
        /// <summary>
        /// Unlike the reborn panel, the data is set on the instance after opening, then copied into
        /// the input label. SetDefaultName needs m_inputName, which OnUIResLoaded assigns.
        /// </summary>
        public static MAndPReNamePanel Open(MAPNode info)
        {
            MAndPReNamePanel ui = UIManager.Instance.FindUISceneByType<MAndPReNamePanel>(false);
            if (null == ui)
            {
                ui = UIManager.Instance.OpenScene<MAndPReNamePanel>("UI/Panel/MountAndPet/MAndPReNamePanel", false, true);
            }
            else
            {
                ui.gameObject.SetActive(true);
            }
            ui.m_data = info;
            ui.SetDefaultName();
            return ui;
        }
        override protected void OnUIResLoaded()
        {
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/ButtonConfirm").gameObject).onClick += OnComfirm;
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/BackGround").gameObject).onClick = OnScreenClose;
            UIEventListener.Get(rootTransform.Find("Anchor/Offset/Close").gameObject).onClick += OnClose;
            m_costIcon = rootTransform.Find("Anchor/Offset/Cost/Icon").GetComponent<UISprite>();
            m_costNum = rootTransform.Find("Anchor/Offset/Cost/Num").GetComponent<UILabel>();
            m_back = rootTransform.Find("Anchor/Offset/BackGround").GetComponent<UISprite>();
            m_inputName = rootTransform.Find("Anchor/Offset/InputName/Label").GetComponent<UILabel>();
            int[] info = Cfgglobalsetup.GetIntArray("pet_name");
            if (info != null)
            {
                m_costItemID = info[0];
                m_costItemNum = info[1];
            }
            Cfgitem item =Cfgitem.GetFromDict(m_costItemID);
            if (m_costIcon != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, (item == null ? "" : item.iconPath.ToString()));
                UIEventListener listener = UIEventListener.Get(m_costIcon.gameObject);
                // Clicking the cost icon opens the item tooltip for the cost item.
                listener.onClick = OnClickItem;
            }
            UpdateCostNum();
        }
        /// <summary>
        /// Shows "have/need" and colours the owned count red with NGUI tags when it is short. For
        /// example, 1 owned with 2 needed gives "[ff0000]1[-]/2".
        /// </summary>
        void UpdateCostNum()
        {
            int count = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(m_costItemID);
            if (m_costNum)
            {
                m_costNum.text = m_costItemNum + "/" + count;
                // This second assignment replaces the text set on the line above.
                m_costNum.text = string.Format((count >= m_costItemNum ? "{0}/{1}" : "[ff0000]{0}[-]/{1}"), count, m_costItemNum);
            }
        }
        void OnComfirm(GameObject go)
        {
            string name = m_inputName.text;
            // An empty name or one equal to the current name gets the "input a name" prompt and
            // sends nothing.
            if (name.Length == 0 || name == m_data.Name)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.common_inputName_Message), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            // The length must fall within 1 to 12 as measured by StringUtils. name is passed by
            // ref, so the sent value is whatever this call leaves in it.
            if (!Common.StringUtils.ValidStringLength(ref name, 1, 12))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.pet_rename_lenght_limit), null, null, 0, MsgPriority.Low, true, true);

                return;
            }
            //判断字符串是否合法
            if (Database.Cfgoffstringingame.IsContainsSensitiveWord(name))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.pet_rename_has_invalid_word), null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            U2GS_PetReName req = new U2GS_PetReName();
            req.m_petID = m_data.ID;
            req.m_name = name;
            Networker.Instance.SendMessage(req);
            UIManager.Instance.CloseScene(this, true);
        }

        void OnClickItem(GameObject go)
        {
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(m_costItemID, go, false, null, null, null, true);
        }

        void OnClose(GameObject go)
        {
            UIManager.Instance.CloseScene(this, true);
        }
        /// <summary>
        /// Same outside-tap test as the reborn panel, measured against the BackGround sprite. Only
        /// taps beyond its half-width or half-height close the dialog.
        /// </summary>
        private void OnScreenClose(GameObject go)
        {
            Vector3 mPos = (Vector3)UICamera.currentTouch.pos;
            mPos -= UICamera.currentTouch.pressedCam.WorldToScreenPoint(m_back.transform.position);
            mPos *= UIRoot.GetPixelSizeAdjustment(rootGameObject);
            if (Math.Abs(mPos.x) * 2 > m_back.width || Math.Abs(mPos.y) * 2 > m_back.height)
                OnClose(go);
        }

        public void SetDefaultName()
        {
            m_inputName.text = m_data.Name;
        }
    }
}
