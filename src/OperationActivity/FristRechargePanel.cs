/*
 * Shows the first-recharge reward panel, one reward tier at a time. Opening it subscribes to the
 * activity manager and requests player business info. The reply arrives in the static
 * ReceivePlayerData, which stores player and tier data in static fields and redraws the open
 * panel. Drawing runs IntiPanel, whose GetCurPlayerIndex sorts tiers by id, drops the claimed ones
 * and picks the current tier and its neighbours; the arrow buttons then step between tiers. The
 * main button claims the gift when the tier is claimable and otherwise starts a cash recharge, and
 * a recharge success triggers a fresh info request and a redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using Network.Messages;
using Database;
using Common.ResNew;
using Locale;
using System;
using Data;
using NetWork;
using NetWork.Proto;
using ClientDataModule;
using PelnoTra;
using UIWidgetCommon;
using Network;
using UniRx.Diagnostics;
using UniScene;
using Common;

namespace OperationActivity
{
    public class FristRechargePanel : UIScene
    {
        /// <summary>
        /// Business id of the tier on screen; it is sent as the gift id when claiming.
        /// </summary>
        int curid = 0;
        /// <summary>
        /// True when the shown tier can be claimed: the player's claimGold reaches the tier's
        /// claimGold and the tier is not in the claimed list. It picks the button sprites and the
        /// click action.
        /// </summary>
        public bool state = false;
        /// <summary>
        /// Static, so it is shared by every instance and kept after the panel closes; only
        /// ReceivePlayerData sets it.
        /// </summary>
        public static GS2U_BusinessPlayerInfo PlayerInfo;
        Transform Static;
        /// <summary>
        /// All first-recharge tiers from the activity manager, in the manager's order; GetBGName
        /// searches this unsorted list.
        /// </summary>
        static List<OperationActivityInfo> PanelInfo;
        /// <summary>
        /// The current tier and its neighbours within infoList; a null neighbour hides the matching
        /// arrow button.
        /// </summary>
        static OperationActivityInfo CurPanelInfo;
        static OperationActivityInfo FrontPanelInfo;
        static OperationActivityInfo NextPanelInfo;
        Transform Award;
        Transform Des;
        Transform Money;
        Transform Btn;

        GameObject rightBtn;
        GameObject leftBtn;

        /// <summary>
        /// Unclaimed tiers sorted by ascending business id; GetCurPlayerIndex builds it and
        /// ChangeCurPlayerIndex walks it.
        /// </summary>
        List<OperationActivityInfo> infoList;


        /// <summary>
        /// Returns null without opening when the first-charge menu entry is inactive. Otherwise it
        /// reactivates an existing scene, or loads the prefab at the given path when none exists.
        /// </summary>
        public static FristRechargePanel Open()
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.FirstCharge))
            {
                return null;
            }
            var pb = UIManager.Instance.FindUISceneByType<FristRechargePanel>();
            if (pb == null)
            {
                pb = UIManager.Instance.OpenScene<FristRechargePanel>("UI/Panel/OperationActivity/FristRechargePanel", true);
            }
            else
            {
                pb.gameObject.SetActive(true);

            }


            return pb;
        }

        /// <summary>
        /// Closes the panel through the UI manager if one is found, and does nothing otherwise.
        /// </summary>
        public static void Close()
        {
            UIScene pb = UIManager.Instance.FindUISceneByType<FristRechargePanel>(false);
            if (pb != null)
            {
                UIManager.Instance.CloseScene(pb);
            }
        }


        public override UISceneType sceneType
        {
            get
            {

                return UISceneType.Cover_Scene;
            }
        }

        /// <summary>
        /// Caches the child transforms and wires both arrow buttons to ChangePanel, which tells the
        /// direction by comparing the clicked object with leftBtn.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            Static = rootTransform.FindChild("Static");
            Award = rootTransform.FindChild("Award");
            Des = rootTransform.FindChild("Des");
            Money = rootTransform.FindChild("Money");
            Btn = rootTransform.FindChild("Btn");
            rightBtn = rootTransform.FindChild("right").gameObject;
            UIEventListener.Get(rightBtn).onClick = ChangePanel;
            leftBtn = rootTransform.FindChild("left").gameObject;
            UIEventListener.Get(leftBtn).onClick = ChangePanel;
            AddVfx(Btn, "VFX/ui/vfx_25_190", new Vector3(0, 7, 0), 180, false, Btn, true);
            // Stores 0 under a key made of the role id followed by today's date as yyMMdd, then
            // flags the first-recharge red point for recomputation.
            PlayerPrefs.SetInt(PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.RoleID) + GameTime.GetCurDateTime.ToString("yyMMdd"), 0);
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.FirstRecharge);
            // Handlers are attached before the request so its reply is not missed; nothing is
            // drawn here, because drawing waits for ReceivePlayerData.
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += ReceivePlayerData;
            Singleton<OperationActivityManager>.Instance.OnActivitySuccessBack += ReSetPanel;
            Singleton<OperationActivityManager>.Instance.RequestBusinessInfo(OperationActivityType.FirstRecharge);
        }
        /// <summary>
        /// Detaches the handlers so the manager stops invoking them once the panel is gone.
        /// </summary>
        protected override void OnPreDestroy()
        {
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= ReceivePlayerData;
            Singleton<OperationActivityManager>.Instance.OnActivitySuccessBack -= ReSetPanel;

        }

        //初始化面板
        void IntiPanel()
        {
            // Returns when no tier data has arrived; GetCurPlayerIndex also reads PlayerInfo,
            // which ReceivePlayerData sets together with PanelInfo.
            if (PanelInfo == null)
            {
                return;
            }
            // Rebuilds the tier list and selection; it may close the panel and clear CurPanelInfo
            // when every tier is claimed, so only a non-null CurPanelInfo leads to
            // drawing.
            GetCurPlayerIndex();


            if (CurPanelInfo != null)
            {
                IntiStatic();
                IntiAward();
                IntiDes();
                IntiMoney();
                IntiBtn();
            }
        }

        //初始化静态
        void IntiStatic()
        {
            // The top background is the fixed "Title_3" texture, the main background comes from
            // GetBGName, and the model background is set only when m_pic has a fourth segment.
            AddTextrue("Title_3", Static.FindChild("BG1"));
            AddTextrue(GetBGName(), Static.FindChild("BG"));
            Static.FindChild("hint").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.bussiness_firstcharge_tips);
            // m_pic is split on '|'; across this class, segments 0 and 1 go to Title1 and Title2,
            // 2 to BG, 3 to modelBg and 5 to Title3. The length checks skip any segment that is
            // missing.
            string[] tex = CurPanelInfo.business.m_pic.Split('|');
            if (tex.Length >= 4)
            {
                AddTextrue(tex[3], Static.FindChild("modelBg"));
            }
        }

        //初始化
        void IntiAward()
        {
            // Unloads effects cached by earlier draws before new ones load; the effect attached at
            // QualityBg is loaded with caching off, so this call does not unload it.
            UnLoadAllVfx();
            // itemList[0] is the featured reward, shown under Static/BG0 at 1.2 scale with an 85
            // by 85 icon; at least one item is assumed.
            Transform trans = SetAwardItem(Static.FindChild("BG0"), CurPanelInfo.itemList[0].itemId, CurPanelInfo.itemList[0].itemNum, true);
            trans.localScale = Vector3.one * (1.2f);
            trans.FindChild("Icon").GetComponent<UISprite>().width = 85;
            trans.FindChild("Icon").GetComponent<UISprite>().height = 85;
            Cfgitem item = Cfgitem.Get(CurPanelInfo.itemList[0].itemId);
            if (item != null)
            {
                AddVfx(trans.parent, "VFX/ui/vfx_25_191", Vector3.zero, 80);
            }
            AddVfx(trans.parent, "VFX/ui/vfx_25_193", Vector3.zero, 80, false, trans.FindChild("QualityBg"), true);
            GameObject Clone = Award.FindChild("clone").gameObject;
            Transform TScrollView = Award.FindChild("list");
            // The remaining items are cloned into Award/list. For example, 4 items give 1 featured
            // item plus 3 clones for indices 1 to 3, and only the first clone gets the extra
            // effect.
            for (int i = 0; i < CurPanelInfo.itemList.Count - 1; i++)
            {
                var tempTran = NGUITools.AddChild(TScrollView.gameObject, Clone);
                SetAwardItem(tempTran.transform, CurPanelInfo.itemList[i + 1].itemId, CurPanelInfo.itemList[i + 1].itemNum);
                tempTran.gameObject.SetActive(true);
                if (i == 0)
                {
                    item = Cfgitem.Get(CurPanelInfo.itemList[i + 1].itemId);
                    if (item != null)
                    {
                        AddVfx(tempTran.transform, "VFX/ui/vfx_25_192", Vector3.zero, 80);
                    }
                }

            }
            // Reposition lays out the clones in the grid after they have been added and activated.
            Award.FindChild("list").GetComponent<UIGrid>().Reposition();
        }


        //初始化描述
        void IntiDes()
        {
            string[] tex = CurPanelInfo.business.m_pic.Split('|');

            if (tex.Length >= 1)
            {
                AddTextrue(tex[0], Des.FindChild("Title1"));
            }
            if (tex.Length >= 2)
            {
                AddTextrue(tex[1], Des.FindChild("Title2"));
            }
            if (tex.Length >= 6)
            {
                AddTextrue(tex[5], Des.FindChild("Title3"));
            }
        }

        //初始化钻石
        void IntiMoney()
        {
            // The localized text is filled with the player's recharged amount first and the tier's
            // required amount second.
            Money.FindChild("value").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.bussiness_firstcharge_money), PlayerInfo.m_claimMoney, CurPanelInfo.business.m_claimMoney);
        }

        //初始化按钮
        void IntiBtn()
        {
            // A claimable tier shows Btn_2 and Btn_3; any other tier shows Btn_0 and Btn_1.
            Btn.GetComponent<UISprite>().spriteName = state ? "Btn_2" : "Btn_0";
            Btn.FindChild("checked").GetComponent<UISprite>().spriteName = state ? "Btn_3" : "Btn_1";
            // Assigning replaces any earlier handler. The lambda reads state and curid at click
            // time, so it follows later tier changes.
            UIEventListener.Get(Btn.gameObject).onClick = (GameObject go) =>
            {
                if (state)
                {
                    // Claims the gift for the tier on screen.
                    Singleton<OperationActivityManager>.Instance.RequestGetGift((uint)curid);
                }
                else
                {
                    // The tier is not claimable, so this starts a cash recharge purchase with an
                    // empty first argument.
                    RechargeData.RequstBuy("", TRechargeType.cash, true);
                }
            };

            UIEventListener.Get(Static.FindChild("Close").gameObject).onClick += (GameObject go) =>
            {
                Close();
            };
        }



        /// <summary>
        /// Static handler for business info replies. It ignores other activity types and any reply
        /// that arrives before the manager holds first-recharge data. It then stores both data sets
        /// and, if the panel is open, clears and redraws it.
        /// </summary>
        static void ReceivePlayerData(OperationActivityType type, GS2U_BusinessPlayerInfo info)
        {
            if (type != OperationActivityType.FirstRecharge)
            {
                return;
            }
            if (Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.FirstRecharge) == null)
            {
                return;
            }
            PlayerInfo = info;
            PanelInfo = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.FirstRecharge);
            if (UIManager.Instance.FindUISceneByType<FristRechargePanel>(false) != null)
            {
                // Clear runs before IntiPanel so the reward widgets are not built twice.
                UIManager.Instance.FindUISceneByType<FristRechargePanel>(false).Clear();
                UIManager.Instance.FindUISceneByType<FristRechargePanel>(false).IntiPanel();
            }
        }

        /// <summary>
        /// On a first-recharge success, clears the open panel's reward widgets and requests fresh
        /// info; the reply reaches ReceivePlayerData, which redraws.
        /// </summary>
        static void ReSetPanel(OperationActivityType type, GS2U_RechargeSuccess info)
        {
            if (type != OperationActivityType.FirstRecharge)
            {
                return;
            }
            FristRechargePanel pb = UIManager.Instance.FindUISceneByType<FristRechargePanel>(false);
            if (pb != null)
            {
                pb.Clear();
            }
            Singleton<OperationActivityManager>.Instance.RequestBusinessInfo(OperationActivityType.FirstRecharge);
        }

        /// <summary>
        /// Looks up curid in the full PanelInfo list and returns segment 2 of its m_pic. It returns
        /// an empty string when the id is absent or m_pic has fewer than three segments.
        /// </summary>
        string GetBGName()
        {
            string name = "";
            foreach (OperationActivityInfo opinfo in PanelInfo)
            {
                if (opinfo.business.m_id == curid)
                {
                    string[] tex;
                    tex = opinfo.business.m_pic.Split('|');
                    if (tex.Length < 3)
                    {
                        break;
                    }
                    name = tex[2];
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// Clears the widgets, steps the selection, then redraws each section directly without the
        /// rebuild done in GetCurPlayerIndex.
        /// </summary>
        void ChangePanel(GameObject obj)
        {
            UIManager.Instance.FindUISceneByType<FristRechargePanel>(false).Clear();
            ChangeCurPlayerIndex(obj == leftBtn);
            IntiStatic();
            IntiAward();
            IntiDes();
            IntiMoney();
            IntiBtn();

        }

        /// <summary>
        /// Moves to the previous or next tier and recomputes its neighbours by finding curid in
        /// infoList. Example: with infoList ids 2, 3, 4 showing 2, clicking right gives current 3,
        /// front 2 and next 4, so both arrows show.
        /// </summary>
        void ChangeCurPlayerIndex(bool isLeft)
        {

            if (infoList == null)
            {
                return;
            }
            if (isLeft)
            {
                CurPanelInfo = FrontPanelInfo;
            }
            else
            {
                CurPanelInfo = NextPanelInfo;
            }
            curid = (int)CurPanelInfo.business.m_id;
            for (int i = 0; i < infoList.Count; i++)
            {
                if (infoList[i].business.m_id == curid)
                {
                    if (i == 0)
                    {
                        FrontPanelInfo = null;
                    }
                    else
                    {
                        FrontPanelInfo = infoList[i - 1];
                    }

                    if (i == infoList.Count - 1)
                    {
                        NextPanelInfo = null;
                        break;
                    }
                    NextPanelInfo = infoList[i + 1];
                    break;
                }

            }
            leftBtn.SetActive(FrontPanelInfo != null);
            rightBtn.SetActive(NextPanelInfo != null);
            // Claimable when recharged gold reaches the tier's threshold, unless the tier id is in
            // the claimed list; claimGold 60 against a threshold of 60 counts as reached.
            state = PlayerInfo.m_claimGold >= CurPanelInfo.business.m_claimGold;
            if (PlayerInfo.m_claimNum != null)
            {
                foreach (var v in PlayerInfo.m_claimNum)
                {
                    if (curid == (int)v.m_id)
                    {
                        state = false;
                    }
                }
            }

        }

        /// <summary>
        /// Rebuilds infoList by copying PanelInfo, sorting it by business id and removing each tier
        /// whose id appears in m_claimNum. The panel closes when no tier remains. Example: tiers 1,
        /// 2, 3 with tier 1 claimed leave 2 and 3, with tier 2 current.
        /// </summary>
        public void GetCurPlayerIndex()
        {
            if (PanelInfo == null)
            {
                PanelInfo = Singleton<OperationActivityManager>.Instance.GetDataByType(OperationActivityType.FirstRecharge);
            }
            List<OperationActivityInfo> _infolist = new List<OperationActivityInfo>(PanelInfo);
            // Sorting the copy leaves the static PanelInfo order untouched.
            _infolist.Sort((a, b) => { return a.business.m_id < b.business.m_id ? -1 : 1; });
            if (PlayerInfo.m_claimNum != null)
            {
                for (int i = 0; i < PlayerInfo.m_claimNum.Count; i++)
                {
                    for (int j = 0; j < _infolist.Count; j++)
                    {
                        if (PlayerInfo.m_claimNum[i].m_id == _infolist[j].business.m_id)
                        {
                            // The break makes each claimed entry remove at most one tier.
                            _infolist.Remove(_infolist[j]); break;
                        }
                    }
                }
            }
            if (_infolist.Count <= 0)
            {
                //已经领取完毕
                CurPanelInfo = null;
                // CurPanelInfo is null at this point, so IntiPanel skips drawing.
                Close();
                return;
            }


            infoList = _infolist;
            // The first unclaimed tier always becomes current here, so the loop matches at index
            // 0, FrontPanelInfo becomes null and the left arrow hides.
            curid = (int)_infolist[0].business.m_id;
            for (int i = 0; i < _infolist.Count; i++)
            {
                if (_infolist[i].business.m_id == curid)
                {
                    CurPanelInfo = _infolist[i];
                    if (i == 0)
                    {
                        FrontPanelInfo = null;
                    }
                    else
                    {
                        FrontPanelInfo = _infolist[i - 1];
                    }

                    if (i == _infolist.Count - 1)
                    {
                        NextPanelInfo = null;
                        break;

                    }
                    NextPanelInfo = _infolist[i + 1];
                    break;
                }

            }
            leftBtn.SetActive(FrontPanelInfo != null);
            rightBtn.SetActive(NextPanelInfo != null);
            state = PlayerInfo.m_claimGold >= CurPanelInfo.business.m_claimGold;
            if (PlayerInfo.m_claimNum != null)
            {
                foreach (var v in PlayerInfo.m_claimNum)
                {
                    if (curid == v.m_id)
                    {
                        state = false;
                    }
                }
            }

        }


        //添加图片
        void AddTextrue(string path, Transform trans)
        {
            // Loads the texture asynchronously. If the panel still exists, the callback keeps the
            // texture in m_dynaUsedTextures and assigns it to the target UITexture; otherwise the
            // texture is unloaded at once.
            TextureLoader.AsyncLoadTexture("Textures/Recharge/" + path, (UnityEngine.Object retObject) =>
            {
                Texture2D _icon = retObject as Texture2D;
                if (_icon != null)
                {
                    if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                    {
                        m_dynaUsedTextures.Add(_icon);

                        if (trans != null)
                        {
                            UITexture _texture = trans.GetComponent<UITexture>();
                            if (_texture != null)
                            {
                                _texture.mainTexture = _icon;
                            }
                        }
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref _icon);
                    }
                }
            });
        }

        /// <summary>
        /// Builds a reward icon on tran through ItemSet and restyles it. The featured item gets a
        /// 100 icon and a 100 frame, other items get 70 and 80, and every other child sprite is
        /// hidden.
        /// </summary>
        Transform SetAwardItem(Transform tran, int id, int num, bool isfrist = false)
        {
            var awardIcon = ItemSet.SetTipsItem(tran.gameObject, id, (uint)num, false);
            UISprite[] sprs = awardIcon.GetComponentsInChildren<UISprite>();
            foreach (UISprite _spr in sprs)
            {
                if (_spr.gameObject.name == "Icon")
                {
                    _spr.GetComponent<UISprite>().width = isfrist ? 100 : 70;
                    _spr.GetComponent<UISprite>().height = isfrist ? 100 : 70;
                }
                else if (_spr.gameObject.name == "QualityBg")
                {
                    _spr.width = isfrist ? 100 : 80;
                    _spr.height = isfrist ? 100 : 80;
                }
                else
                {
                    _spr.enabled = false;
                }
            }
            // The root sprite stays enabled, with its atlas removed.
            awardIcon.GetComponent<UISprite>().enabled = true;
            awardIcon.GetComponent<UISprite>().atlas = null;
            // With a count of one, every label under the icon is hidden.
            if (num == 1)
            {
                UILabel[] labels = awardIcon.GetComponentsInChildren<UILabel>();
                foreach (UILabel _label in labels)
                {
                    _label.enabled = false;
                }
            }
            return awardIcon.transform;
        }

        //清空
        void Clear()
        {
            // DestroyImmediate removes each child at once, so childCount drops inside the loop;
            // the while loop below ends only because of this.
            for (int i = Static.FindChild("BG0").childCount - 1; i >= 0; i--)
            {
                var tran = Static.FindChild("BG0").GetChild(i);
                GameObject.DestroyImmediate(tran.gameObject);
            }
            while (0 < Award.FindChild("list").childCount)
            {
                var tran = Award.FindChild("list").GetChild(Award.FindChild("list").childCount - 1);
                GameObject.DestroyImmediate(tran.gameObject);
            }
        }
        /// <summary>
        /// Holds the effects loaded with needCashVfx true; UnLoadAllVfx unloads them together.
        /// </summary>
        List<VFXBase> vfxBase = new List<VFXBase>();
        void UnLoadAllVfx()
        {
            for (int i = 0; i < vfxBase.Count; i++)
            {
                if (vfxBase[i] != null)
                {
                    Singleton<VFXManager>.Instance.Unload(vfxBase[i]);
                }
            }
            vfxBase.Clear();
        }

        /// <summary>
        /// Loads an effect asynchronously. If the panel still exists, it parents the effect under
        /// m_raceVfxRoot, takes that root's layer, plays it and applies the scale and local
        /// position. It caches the effect when needCashVfx is set and places its render queue in
        /// front of or behind tagetTran's widget according to isFront.
        /// </summary>
        void AddVfx(Transform m_raceVfxRoot, string path, Vector3 pos, float scale = 1f, bool needCashVfx = true, Transform tagetTran = null, bool isFront = false)
        {
            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(path, false, (VFXffect vfx, object[] arrobj) =>
            {
                if (vfx != null && this != null)
                {
                    vfx.transform.parent = m_raceVfxRoot;
                    vfx.transform.Reset();
                    vfx.transform.SetLayerRecursively(m_raceVfxRoot.gameObject.layer);
                    vfx.Play();
                    vfx.transform.localScale = Vector3.one * scale;
                    vfx.transform.localPosition = pos;
                    vfx.ResetScale();
                    if (needCashVfx)
                    {
                        vfxBase.Add(vfx);
                    }
                    if (tagetTran != null)
                    {
                        UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, tagetTran.GetComponent<UIWidget>(), isFront);
                    }
                }
            });
        }
    }
}
