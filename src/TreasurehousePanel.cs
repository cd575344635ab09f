/*
 * Runs two lottery machines side by side: the left one's single draw is paid in bound diamonds and
 * its ten-draw in bound plus normal diamonds, while the right one is paid in normal diamonds, and
 * each side has daily free draws reported by the server. On load the panel finds its widgets,
 * reads prices and free counts from global settings, fills the two prize list drawers and the
 * featured items for today, registers for the two lottery replies and asks the server for the
 * current lottery state. A draw click checks funds and shows a confirm dialog, then StartLottery
 * marks the side busy, animates the machine and a flying egg, and after four seconds sends the
 * shared request object. The award reply opens the reward panel, whose close callback shows the
 * machines again. OnUpdate ticks the left cooldown once a second, and OnPreDestroy drops the
 * message registration, the wealth listener and the pending timers.
 */
using Common;
using Database;
using GameSys;
using PelnoTra;
using JsonFx.Json;
using Locale;
using MiniJSON;
using MountAndPet;
using Network;
using Network.Messages;
using PMessages;
using System;
using System.Collections.Generic;
using UniScene;
using UnityEngine;
using static Utils;
using Welfare;

public class TreasurehousePanel : MaximizeBasePanel
{
    /// <summary>
    /// Reuses the instance found by type and only reactivates its root, so repeated calls show the
    /// existing panel instead of loading the prefab again; the prefab is loaded from the resource
    /// path only when no instance is found.
    /// </summary>
    static public TreasurehousePanel Open()
    {
        TreasurehousePanel scene = Common.UIManager.Instance.FindUISceneByType<TreasurehousePanel>();
        if (scene == null)
        {
            scene = Common.UIManager.Instance.OpenScene<TreasurehousePanel>("UI/Panel/Treasurehouse/TreasurehousePanel");
        }
        else
        {
            scene.rootGameObject.SetActive(true);
        }
        return scene;
    }

    /// <summary>
    /// Does nothing when no instance is found, so it can be called whether or not the panel is
    /// open.
    /// </summary>
    static public void Close()
    {
        TreasurehousePanel scene = Common.UIManager.Instance.FindUISceneByType<TreasurehousePanel>();
        if (scene != null)
        {
            Common.UIManager.Instance.CloseScene(scene);
        }
    }
    private Transform m_Offset;
    private Transform m_btnOnceTime;//铜钱抽
    private Transform m_btnTen;//铜钱十连抽
    private Transform m_btnOnceTime_0;//元宝抽
    private Transform m_btnTen_0;//元宝十连抽
    private Transform m_Static;
    private Transform m_LeftPool;
    private Transform m_RightPool;
    private Transform m_LeftMechine;
    private Transform m_RightMechine;
    private Transform m_EggShowposition;
    private Transform m_Eggperant;
    private Transform m_Card;

    private Transform m_LeftListPanel;
    private Transform m_RightListPanel;
    private Transform m_Mesh;
    private Transform m_Title;

    private UILabel m_txtNeedGlod;
    private UILabel m_txtCoundown;
    private UILabel m_txtTenNeedGlod;
    private UILabel m_txtNeedDiamond;
    private UILabel m_txtTenLetteryDiamond;
    private UILabel m_describe_0;
    private UILabel m_describe_0_1;
    private UILabel m_describe_1;
    private UILabel m_describe_1_1;
    private UILabel m_title_0;
    private UILabel m_title_1;
    private UILabel m_vipCard;

    private GameObject m_diamond;
    private GameObject m_gold;
    private GameObject m_leftfree;
    private GameObject m_rightfree;

    /// <summary>
    /// Filled in OnUIResLoaded from the ItemList children named Item1, Item2 and so on, in that
    /// order; InitSpecialtyList indexes it directly and lights at most the first three.
    /// </summary>
    private List<GameObject> m_specialtyList = new List<GameObject>();
    /// <summary>
    /// Today's featured rows, set by InitSpecialtyList; InitListPanel loops over it to move these
    /// items to the front of the right list, so InitSpecialtyList has to run first.
    /// </summary>
    List<Cfglottery_store> cfgSpecialtyList;
    string m_runpointLight = "Frame_Lottery_Light_";
    int m_RunPointCount = 1; //进入抽奖界面的默认跑动灯

    private VFXBase onevfx;  //一连抽时的vfx不同，需要删除上一个vfx资源，否则出现错位
    private VFXBase tenvfx;

    private int m_endTime_0;//流浪哥cd时间
    private int m_endTime_1;//宝物阁cd时间
    private int m_lastCount_1;//宝物阁免费次数
    private int m_lastCount_0;//流浪哥免费次数
    /// <summary>
    /// Split form of m_endTime_0 computed at the end of the lottery info handler and decremented by
    /// CountDown alongside the total; for example 3725 seconds splits into 1 hour, 2 minutes and 5
    /// seconds.
    /// </summary>
    private UInt64 m_hours_0      = 0;
    private UInt64 m_minutes_0    = 0;
    private UInt64 m_seconds_0    = 0;

    private int m_goblin_free_counts;//流浪哥每日免费次数
    private int m_treasure_free_counts;//宝物阁每日免费次数

    private int m_gobOnce_price;//流浪哥单次钻石消耗
    private int m_gobTen_price;//流浪哥10次钻石消耗
    private int m_treasureOnce_price;//宝物阁单次钻石消耗
    private int m_treasureTen_price;//宝物阁10次钻石消耗

    /// <summary>
    /// One request object reused for every draw: StartLottery writes its type, SendLotteryMsg sends
    /// it, and the award handler reads the type back to pick the repeat action, so the type of the
    /// last started draw decides how the next reply is handled.
    /// </summary>
    private U2GS_lottery_start m_lotteryMsg = new U2GS_lottery_start();
    /// <summary>
    /// Snapshot of owned pets taken by ClearUpPetList before each draw; the award handler compares
    /// awarded pets against it to tell new pets from ones already lit.
    /// </summary>
    private List<MAPNode> petList = new List<MAPNode>();

    /// <summary>
    /// Decremented every frame in OnUpdate; when it reaches zero while a cooldown runs, the
    /// countdown ticks and it is reset to one second.
    /// </summary>
    float waitTime = 0;//计时
    private float m_runPointWaitTime = 0;

    /// <summary>
    /// Drawer open flags flipped by the drawer click handlers; while either is true OnUpdate keeps
    /// m_Mesh visible.
    /// </summary>
    private bool leftlistpanelshow = false;
    private bool rightlistpanelshow = false;

    /// <summary>
    /// The left display shows BindDiamond and the right one Diamond; both are first filled by
    /// InitTopDiamond and then kept current by OnWealthChange.
    /// </summary>
    private Transform m_leftDiamond;
    private Transform m_rightDiaomd;
    private UILabel m_leftDiamondLab;
    private UILabel m_rightDiamondLab;

    /// <summary>
    /// All lookups hang off PanelOffset/Offset; Find returns null on a missing path and the chained
    /// GetComponent or Find then throws, so the prefab hierarchy has to match these paths.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_Offset = rootTransform.Find("PanelOffset/Offset");
        m_Static = m_Offset.Find("Static");
        m_Title = m_Static.Find("Title");
        m_Mesh = m_Offset.FindChild("Mesh");
        //钻石铜钱
        m_leftDiamond = m_Offset.Find("Top/offset/leftDiamond");
        m_rightDiaomd = m_Offset.Find("Top/offset/rightDiamond");
        
        //流浪哥
        m_txtNeedGlod = m_Offset.Find("InnerPanelBg/Preview_0/txtNeedGlod").GetComponent<UILabel>();
        m_LeftMechine = m_Offset.Find("InnerPanelBg/Preview_0");
        m_RightMechine = m_Offset.Find("InnerPanelBg/Preview_1");
        m_LeftListPanel = m_LeftMechine.FindChild("List1");
        m_RightListPanel = m_RightMechine.FindChild("List2");
        //宝物阁
        m_Card = m_RightMechine.FindChild("Card");
        // Hidden here; UpdateVipCard, run at the end of InitListPanel, decides whether the card is
        // shown.
        m_Card.gameObject.SetActive(false);
        m_vipCard = m_Card.Find("2").GetComponent<UILabel>();
        m_txtNeedDiamond = m_Offset.Find("InnerPanelBg/Preview_1/txtNeedGlod").GetComponent<UILabel>();
        m_txtCoundown = m_Offset.Find("InnerPanelBg/Preview_0/txtCoundown").GetComponent<UILabel>();
        // Starts hidden and empty; OnUpdate and CountDown decide later when it is shown and what
        // it says.
        m_txtCoundown.gameObject.SetActive(false);
        m_txtCoundown.text = "";
        m_LeftPool = m_Offset.Find("InnerPanelBg/Preview_0/SpriteAnimator");
        m_RightPool = m_Offset.Find("InnerPanelBg/Preview_1/SpriteAnimator");
        m_EggShowposition = m_Offset.Find("InnerPanelBg/EggShowposition");
        m_Eggperant = m_Offset.Find("InnerPanelBg/Eggs");
        
        m_txtTenNeedGlod = m_Offset.Find("InnerPanelBg/Preview_0/txtTenNeedGlod").GetComponent<UILabel>();
        m_txtTenLetteryDiamond = m_Offset.Find("InnerPanelBg/Preview_1/txtTenNeedGlod").GetComponent<UILabel>();
        m_describe_1 = m_Offset.Find("InnerPanelBg/Preview_1/HintLabel").GetComponent<UILabel>();
        m_describe_1_1 = m_Offset.Find("InnerPanelBg/Preview_1/HintLabel/HintLabel1").GetComponent<UILabel>();
        m_describe_0 = m_Offset.Find("InnerPanelBg/Preview_0/HintLabel").GetComponent<UILabel>();
        m_describe_0_1 = m_Offset.Find("InnerPanelBg/Preview_0/HintLabel/HintLabel1").GetComponent<UILabel>();
        m_title_0 = m_Offset.Find("InnerPanelBg/Preview_0/txtOrdinaryfreeCharge").GetComponent<UILabel>();
        m_title_1 = m_Offset.Find("InnerPanelBg/Preview_1/txtFateFreeCharge").GetComponent<UILabel>();
        
        m_btnOnceTime = m_Offset.Find("InnerPanelBg/Preview_0/btnOnceTime");
        m_btnTen = m_Offset.Find("InnerPanelBg/Preview_0/btnTen");
        m_btnOnceTime_0 = m_Offset.Find("InnerPanelBg/Preview_1/btnFree");
        m_btnTen_0 = m_Offset.Find("InnerPanelBg/Preview_1/btnTen");
        m_gold = m_Offset.Find("InnerPanelBg/Preview_0/gold_1").gameObject;
        m_diamond = m_Offset.Find("InnerPanelBg/Preview_1/diamond_1").gameObject;
        m_leftfree = m_Offset.Find("InnerPanelBg/Preview_0/free").gameObject;
        m_rightfree = m_Offset.Find("InnerPanelBg/Preview_1/free").gameObject;
        //specialtyItems设置
        Transform specialt = m_Offset.Find("InnerPanelBg/Preview_1/Frame123/leftBox/ItemList");
        // Assumes the children are named Item1 to ItemN where N is childCount; a child with any
        // other name makes Find return null and the gameObject access throw.
        for (int i = 0; i < specialt.childCount; i++)
        {
            string childName = "Item" + (i + 1).ToString();
            GameObject go = specialt.Find(childName).gameObject;
            go.SetActive(false);
            m_specialtyList.Add(go);
        }

        // Clicks are bound on each button's Bg child; the same Bg also holds the Sel sprite that
        // carries the red point for the single-draw buttons.
        UIEventListener.Get(m_btnOnceTime.transform.FindChild("Bg").gameObject).onClick = btnGoldOnceLetteryHandler;
        UIEventListener.Get(m_btnTen.transform.FindChild("Bg").gameObject).onClick = btnGoldTenLetterHandler;
        UIEventListener.Get(m_btnOnceTime_0.transform.FindChild("Bg").gameObject).onClick = btnDiamondOnceLetteryHandler;
        UIEventListener.Get(m_btnTen_0.transform.FindChild("Bg").gameObject).onClick = btnDiamondTenLetterHandler;

        // Order matters: InitSpecialtyList fills cfgSpecialtyList before InitListPanel reads it,
        // InitBasicSetting loads prices and daily free counts before the info reply writes them
        // into labels, and InitListPanel ends in UpdateVipCard, which uses m_Card found above.
        InitSpecialtyList();
        InitBasicSetting();
        InitMeassage();
        InitTopDiamond();
        InitStatic();
        InitListPanel();

        // OnPreDestroy removes this same handler.
        Game.Sig.property.slot_AttributeChange_int += OnWealthChange;
    }
    /// <summary>
    /// Loads the two machine backgrounds asynchronously; AddTextrue resolves the target paths under
    /// m_Offset when each load finishes.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        AddTextrue("Textures/LotteryStore/StoreBg_1", "InnerPanelBg/Preview_1/Frame123");
        AddTextrue("Textures/LotteryStore/StoreBg_0", "InnerPanelBg/Preview_0/Frame123");
    }
    
    private void 
        InitListPanel()
    {
        // Opening a drawer first closes the other one by invoking its stored click handler, which
        // clears upgameobject and flips that drawer's flag, and then remembers this trigger;
        // closing clears the reference. Since both drawers share upgameobject, opening one closes
        // the other.
        UIEventListener.Get(m_LeftListPanel.FindChild("Static/BG0").gameObject).onClick = (obj) =>
        {
            if (leftlistpanelshow)
            {
                upgameobject = null;
                m_LeftListPanel.GetComponent<TweenPosition>().PlayReverse();
            }
            else
            {
                m_LeftListPanel.GetComponent<TweenPosition>().PlayForward();
                if (upgameobject != null)
                {
                    UIEventListener.Get(upgameobject).onClick(upgameobject);
                }
                upgameobject = obj;
            }
            leftlistpanelshow = !leftlistpanelshow;
        };
        UIEventListener.Get(m_RightListPanel.FindChild("Static/BG0").gameObject).onClick = (obj) =>
        {
            if (rightlistpanelshow)
            {
                upgameobject = null;
                m_RightListPanel.GetComponent<TweenPosition>().PlayReverse();
            }
            else
            {
                m_RightListPanel.GetComponent<TweenPosition>().PlayForward();
                if (upgameobject != null)
                {
                    UIEventListener.Get(upgameobject).onClick(upgameobject);
                }
                upgameobject = obj;
            }
            rightlistpanelshow = !rightlistpanelshow;
        };
        // The handler does nothing; OnUpdate shows the mesh while a drawer is open or a draw is
        // running.
        UIEventListener.Get(m_Mesh.gameObject).onClick = (_go) =>
        {
        };
        // The first store id group fills the left drawer and the second the right; each config row
        // is turned into its item config by itemID.
        List<Cfglottery_store> clist = Cfglottery_store.GetCfgByStoreId(new List<int> { 1, 2, 5 });
        List<Cfglottery_store> slist = Cfglottery_store.GetCfgByStoreId(new List<int> { 3, 4, 6 });
        List<Cfgitem> cItem = new List<Cfgitem>();
        List<Cfgitem> sItem = new List<Cfgitem>();
        for (int i = 0; i < clist.Count; i++)
        {
            cItem.Add(Cfgitem.Get(clist[i].itemID));
        }
        for (int i = 0; i < slist.Count; i++)
        {
            sItem.Add(Cfgitem.Get(slist[i].itemID));
        }
        cItem.Sort((a, b) =>
        {
            return (a.id > b.id) ? 1 : -1;
        });
        // The second sort sets the final order, by quality with higher quality first.
        cItem.Sort((a, b) =>
        {
            return (a.quality > b.quality) ? -1 : 1;
        });
        // Drops entries that share an icon path before the list items are created.
        RemovePetDebrisItem(ref cItem);
        for (int i = 0; i < cItem.Count; i++)
        {
            // Each entry is named after its item id.
            GameObject a = ItemSet.SetItem(m_LeftListPanel.FindChild("list/grid").gameObject, cItem[i], 0, true, false, false, false);
            a.name = cItem[i].id.ToString();
        }
        // Connects the drag area to the list's scroll view, then Reposition lays out the children
        // just added to the grid.
        m_LeftListPanel.FindChild("drag").GetComponent<UIDragScrollView>().scrollView = m_LeftListPanel.FindChild("list").GetComponent<UIScrollView>();
        m_LeftListPanel.FindChild("list/grid").GetComponent<UIGrid>().Reposition();

        sItem.Sort((a, b) =>
        {
            return (a.id > b.id) ? 1 : -1;
        });
        sItem.Sort((a, b) =>
        {
            return (a.quality <= b.quality) ? 1 : -1;
        });

        // Moves featured items to the front: matching entries are removed and the featured item is
        // inserted at index 0, so featured rows A then B end up as B, A, then the rest.
        for (int i = 0; i < cfgSpecialtyList.Count; i++)
        {
            for (int j = 0; j < sItem.Count; j++)
            {
                if (cfgSpecialtyList[i].itemID == sItem[j].id)
                {
                    sItem.Remove(sItem[j]);
                }
            }
            sItem.Insert(0, Cfgitem.Get(cfgSpecialtyList[i].itemID));
        }
        RemovePetDebrisItem(ref sItem);
        for (int i = 0; i < sItem.Count; i++)
        {
            GameObject a = ItemSet.SetItem(m_RightListPanel.FindChild("list/grid").gameObject, sItem[i], 0, true, false, false, false);
            a.name = sItem[i].id.ToString();
        }
        m_RightListPanel.FindChild("drag").GetComponent<UIDragScrollView>().scrollView = m_RightListPanel.FindChild("list").GetComponent<UIScrollView>();
        m_RightListPanel.FindChild("list/grid").GetComponent<UIGrid>().Reposition();

        // Sets the card text before UpdateVipCard decides whether the card is visible.
        m_vipCard.text = TextManager.GetText_S(TextDef.vip_tomy_num);
        UpdateVipCard();
    }

    /// <summary>
    /// Treats items with the same iconPath as duplicates and keeps the lowest id: for ids 10, 12
    /// and 15 sharing one icon, the pairs mark 12, 15 and 15, the second Remove of 15 finds
    /// nothing, and only 10 remains. The list is changed in place.
    /// </summary>
    private static void RemovePetDebrisItem(ref List<Cfgitem> paras)
    {
        List<Cfgitem> deleteItem = new List<Cfgitem>();
        for (int i = 0; i < paras.Count; i++)
        {
            for (int j = i + 1; j < paras.Count; j++)
            {
                if (paras[i].iconPath == paras[j].iconPath)
                {
                    deleteItem.Add(paras[i].id > paras[j].id ? paras[i] : paras[j]);
                }
            }
        }
        for (int i = 0; i < deleteItem.Count; i++)
        {
            paras.Remove(deleteItem[i]);
        }
    }

    /// <summary>
    /// Loads the effect asynchronously. In the callback a null effect is ignored and, if the panel
    /// has closed in the meantime, the effect is unloaded at once. Otherwise a stored one-draw
    /// effect is unloaded together with the ten-draw one, the new effect is stored by OneOrTen, and
    /// it is parented under trans on the UITop layer with the given local position, scale and Euler
    /// rotation.
    /// </summary>
    private void AddVFX(string name, bool OneOrTen, Transform trans, Vector3 pos, Vector3 scale, Vector3 rotation)
    {
        Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(name, false, (_vfx, arrObj) =>
        {
            if (_vfx == null)
            {
                return;
            }
            if (hasClosed)
            {
                Singleton<VFXManager>.Instance.Unload(_vfx);
                return;
            }
            if (onevfx != null)
            {
                Singleton<VFXManager>.Instance.Unload(onevfx);
                onevfx = null;
                Singleton<VFXManager>.Instance.Unload(tenvfx);
                tenvfx = null;
            }
            if (OneOrTen)
            {
                onevfx = _vfx;
            }
            else
            {
                tenvfx = _vfx;
            }
            _vfx.transform.parent = trans;
            _vfx.transform.SetLayerRecursively(LayerUtils.UITop, true);
            _vfx.transform.localPosition = pos;
            _vfx.transform.localScale = scale;
            _vfx.transform.localEulerAngles = rotation;
        }, trans);
    }

    /// <summary>
    /// The loaded texture is kept only while the panel and its root still exist; it is added to
    /// m_dynaUsedTextures so its lifetime follows the panel, and otherwise it is unloaded right
    /// away. texturePaht is a path under m_Offset, and a missing node or UITexture leaves the
    /// texture tracked but not shown.
    /// </summary>
    void AddTextrue(string path, string texturePaht)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            var texture = retObject as Texture2D;
            if (texture != null)
            {
                if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                {
                    m_dynaUsedTextures.Add(texture);

                    var trans = m_Offset.FindChild(texturePaht);
                    if (trans != null)
                    {
                        var ui = trans.GetComponent<UITexture>();
                        if (ui != null)
                        {
                            ui.mainTexture = texture;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref texture);
                }
            }
        });
    }

    /// <summary>
    /// Same flow as the overload above, but the target UITexture is passed in; a null target still
    /// leaves the texture tracked in m_dynaUsedTextures.
    /// </summary>
    void AddTextrue(string path, UITexture texturePaht)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            var texture = retObject as Texture2D;
            if (texture != null)
            {
                if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                {
                    m_dynaUsedTextures.Add(texture);
                    if (texturePaht != null)
                    {
                        texturePaht.mainTexture = texture;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref texture);
                }
            }
        });
    }
    /// <summary>
    /// 获取基础表设置
    /// </summary>
    private void InitBasicSetting()
    {
        m_goblin_free_counts = Cfgglobalsetup.GetInt("goblin_free_counts");
        // Each price array holds the single price at index 0 and the ten-draw price at index 1; a
        // null array leaves the prices at 0 and the labels as they were.
        int[] prices = Cfgglobalsetup.GetIntArray("goblin_onceandten_money");
        if (prices != null)
        {
            m_gobOnce_price = prices[0];
            m_txtNeedGlod.text = m_gobOnce_price.ToString();
            m_gobTen_price = prices[1];
            m_txtTenNeedGlod.text = m_gobTen_price.ToString();
        }

        m_treasure_free_counts = Cfgglobalsetup.GetInt("treasure_free_counts");
        prices = Cfgglobalsetup.GetIntArray("treasure_onceandten_money");
        if (prices != null)
        {
            m_treasureOnce_price = prices[0];
            m_treasureTen_price = prices[1];
            // Only the right ten-draw label is written here; the right single-price label is
            // written by the lottery info handler when no free draw remains.
            m_txtTenLetteryDiamond.text = m_treasureTen_price.ToString();
        }
    }

    /// <summary>
    /// Labels are filled from the local player's props only when an active scene, a local player
    /// and props all exist; otherwise they keep their prefab text until OnWealthChange writes them.
    /// </summary>
    private void InitTopDiamond()
    {
        m_leftDiamondLab = m_leftDiamond.FindChild("Label").GetComponent<UILabel>();
        GameObject leftBtn = m_leftDiamond.FindChild("AddBtn").gameObject;
        m_rightDiamondLab = m_rightDiaomd.FindChild("Label").GetComponent<UILabel>();
        GameObject rightBtn = m_rightDiaomd.FindChild("AddBtn").gameObject;

        UIEventListener.Get(leftBtn).onClick += leftDiamondOnclick;
        UIEventListener.Get(rightBtn).onClick += rightDiamondOnclick;

        PelnoTra.Scene tempScene = WorldState.activeScene;
        if (tempScene != null)
        {
            PelnoTra.Character player = tempScene.GetLocalPlayer();
            if (player != null)
            {
                if (player.props != null)
                {
                    m_leftDiamondLab.text = ((uint)player.props.GetBaseProp<Int32>(RolebaseAttribute.BindDiamond)).ToString();//只显示元宝
                    m_rightDiamondLab.text = ((uint)player.props.GetBaseProp<Int32>(RolebaseAttribute.Diamond)).ToString();//只显示元宝
                }
            }
        }
    }

    void rightDiamondOnclick(GameObject go)
    {
        RechargeData.RequstBuy("", TRechargeType.cash,true);
    }

    void leftDiamondOnclick(GameObject go)
    {
        ItemJumpPanel.ItemJump(3, UIPanelName.DiamondPanel);
    }

    /// <summary>
    /// Ignores other characters and other attributes; value is written to the label as the new
    /// total whatever relativeValue says.
    /// </summary>
    private void OnWealthChange(Character character, RolebaseAttribute type, Int32 value, bool relativeValue)
    {
        if (character != null && character.IsLocalPlayer())
        {
            if (type == RolebaseAttribute.BindDiamond)
            {
                m_leftDiamondLab.text = (uint)value + "";
            }
            else if (type == RolebaseAttribute.Diamond)
            {
                m_rightDiamondLab.text = (uint)value + "";
            }
        }
    }

    /// <summary>
    /// The title alternates two sprites at 2 frames per second in a loop, and the shared background
    /// texture is loaded asynchronously into the Static BG widget.
    /// </summary>
    private void InitStatic()
    {
        var spAn = m_Title.GetComponent<UISpriteAnimation>();
        spAn.enabled = true;
        spAn.framesPerSecond = 2;
        List<string> titleSprites = new List<string> { "BgTitle_0", "BgTitle_1" };
        spAn.SetSprites(titleSprites);
        spAn.isLoop = true;
        spAn.Play();
        UITexture tex = m_Static.FindChild("BG").GetComponent<UITexture>();
        AddTextrue("Textures/LotteryStore/StoreBg", tex);
    }
    /// <summary>
    /// Sunday is mapped to 7 and the other days keep their enum value, so the config week runs 1 to
    /// 7 starting Monday; the matching rows are then shown as icons with quality frames.
    /// </summary>
    private void InitSpecialtyList()
    {
        cfgSpecialtyList = new List<Cfglottery_store>();
        DayOfWeek now = System.DateTime.Now.DayOfWeek;

        switch (now)
        {
            // DayOfWeek 枚举
            // Sunday = 0 , Monday = 1, Tuesday = 2 , Wednesday = 3, Thursday = 4 , Friday = 5 , Saturday = 6
            case System.DayOfWeek.Sunday:
                cfgSpecialtyList = GetSpecialtyList(7);
                break;
            case System.DayOfWeek.Monday:
            case System.DayOfWeek.Tuesday:
            case System.DayOfWeek.Wednesday:
            case System.DayOfWeek.Thursday:
            case System.DayOfWeek.Friday:
            case System.DayOfWeek.Saturday:
                cfgSpecialtyList = GetSpecialtyList((int)now);
                break;
            default:
                break;
        }
        if (cfgSpecialtyList == null)
        {
            return;
        }
        // Shows at most three icons; m_specialtyList needs at least that many entries or the
        // indexing below throws.
        int count = cfgSpecialtyList.Count > 3 ? 3 : cfgSpecialtyList.Count;
        for (int i = 0; i < count; i++)
        {
            Cfgitem itemCfg = Cfgitem.Get(cfgSpecialtyList[i].itemID);
            UISprite iconSprite = m_specialtyList[i].GetComponent<UISprite>();
            UISprite qualityBg = m_specialtyList[i].transform.Find("Bg").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, iconSprite, itemCfg.iconPath.ToString());
            UIResourPath.SetQualityBgGrid(qualityBg, itemCfg.quality);
            m_specialtyList[i].SetActive(true);
        }
    }
    /// <summary>
    /// Returns the featured rows for one weekday by week alone, without checking dates.
    /// </summary>
    List<Cfglottery_store> GetWeekspecialtyList(int week)
    {
        Cfglottery_store[] list = Cfglottery_store.GetAll();
        List<Cfglottery_store> rList = new List<Cfglottery_store>();
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].specialty == 1 && list[i].week == week)
            {
                rList.Add(list[i]);
            }
        }
        return rList;
    }

    /// <summary>
    /// A featured row with an empty start or end date applies on its weekday; Sunday is passed as
    /// 7. A dated row applies from its start date to its end date, both included, even across a
    /// month or year boundary.
    /// </summary>
    private List<Cfglottery_store> GetSpecialtyList(int week)
    {
        Cfglottery_store[] list = Cfglottery_store.GetAll();
        List<Cfglottery_store> rList = new List<Cfglottery_store>();
        int[] startTime = new int[3];
        int[] EndTime = new int[3];

        int year;
        int month;
        int day;
        // Today's local date, packed below the same way as the config dates.
        year = System.DateTime.Now.Year;
        month = System.DateTime.Now.Month;
        day = System.DateTime.Now.Day;

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].specialty == 1)
            {
                startTime = list[i].startTime;
                EndTime = list[i].endTime;

                // Rows missing either date fall back to the weekday match. Otherwise each date
                // array is read as year, month, day at indexes 0 to 2 and packed as
                // year*10000+month*100+day, so month 12 day 31 packs to a value ending in 1231
                // that is lower than month 1 day 1 of the next year, and plain integer comparison
                // follows calendar order. A date array shorter than three throws.
                if (startTime.Length == 0 || EndTime.Length == 0)
                {
                    if (list[i].week == week)
                    {
                        rList.Add(list[i]);
                    }
                }
                else if (startTime.Length > 0 && EndTime.Length > 0 && (year * 10000 + month * 100 + day >= startTime[0] * 10000 + startTime[1] * 100 + startTime[2] && year * 10000 + month * 100 + day <= EndTime[0] * 10000 + EndTime[1] * 100 + EndTime[2]))
                {
                    rList.Add(list[i]);
                }
            }
        }
        return rList;
    }

    /// <summary>
    /// Kept so OnPreDestroy can dispose it and stop the two reply bindings.
    /// </summary>
    private NetMessageReg m_msgReg;
    //注册网络消息
    private void InitMeassage()
    {
        // Binds both lottery replies to the matching OnNetMessage overloads, then asks the server
        // for the lottery state; the reply arrives later through the binding.
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_lottery_sys_info>((msg) => { OnNetMessage(msg); }),
            NetMessageReg.Bind<GS2U_lottery_award_items>((msg) => { OnNetMessage(msg); })
        );
        //获取抽奖配置信息
        U2GS_get_lottery_sys_info msg1 = new U2GS_get_lottery_sys_info();
        Networker.Instance.SendMessage(msg1);
    }
    /// <summary>
    /// Set from the server info and, for the left side, by CountDown when the cooldown ends; the
    /// draw methods use them to choose a free draw without a dialog or a paid draw behind a
    /// confirmation.
    /// </summary>
    private bool m_isCanFreeGoldLettery = false;
    private bool m_isCanFreeDiamondLettery = false;

    private GS2U_lottery_sys_info m_lottery_sys_info;

    //抽奖结果返回
    private GS2U_lottery_award_items m_lottery_award_tiems;
    /// <summary>
    /// Stores the snapshot and sets both sides. The left side has three states: no free draws left
    /// shows the price and drops the red point; free draws left with no cooldown shows the free
    /// label as remaining/daily with a red point; free draws left but cooling shows the price while
    /// OnUpdate runs the countdown. The right side has no cooldown check, so any remaining free
    /// count makes it free.
    /// </summary>
    private void OnNetMessage(GS2U_lottery_sys_info msg)
    {
        m_lottery_sys_info = msg;
        //剩余冷却时间
        m_endTime_0 = (int)(m_lottery_sys_info.m_goblin_lottery_free_cd);
        m_endTime_1 =(int)(m_lottery_sys_info.m_treasure_lottery_free_cd);
        m_lastCount_1 = (int)(m_lottery_sys_info.m_treasure_lottery_last_free_times);
        m_lastCount_0 = m_lottery_sys_info.m_goblin_lottery_last_free_times;

        //当日刷新的免费次数,大于0时，须清理计时
        if (m_lottery_sys_info.m_goblin_lottery_last_free_times <= 0)
        {
            m_isCanFreeGoldLettery = false;
            // Clearing the cooldown keeps OnUpdate from ticking, and with no free count left
            // OnUpdate then shows the no-count text.
            m_endTime_0 = 0;
            m_txtNeedGlod.gameObject.SetActive(true);
            m_gold.SetActive(true);
            m_leftfree.SetActive(false);
            AddOrDeletRedPoint( m_btnOnceTime.Find("Bg/Sel"),false);
        }
        else if (m_lottery_sys_info.m_goblin_lottery_last_free_times > 0 && m_endTime_0 <= 0)
        {
            m_isCanFreeGoldLettery = true;
            m_gold.SetActive(false);
            m_txtNeedGlod.gameObject.SetActive(false);
            // A daily count of 0 skips writing the remaining/daily text, so the label keeps
            // whatever text it had.
            if (m_goblin_free_counts != 0)
            {
                m_leftfree.GetComponent<UILabel>().text = TextManager.Instance.GetText(TextDef.lottery_button2) + "\n" + string.Format("{0}/{1}",m_lottery_sys_info.m_goblin_lottery_last_free_times,m_goblin_free_counts);
            }                        
            m_leftfree.SetActive(true);
            AddOrDeletRedPoint(m_btnOnceTime.Find("Bg/Sel"),true);
        }
        else if (m_lottery_sys_info.m_goblin_lottery_last_free_times > 0 && m_endTime_0 > 0)
        {
            m_isCanFreeGoldLettery = false;
            m_txtNeedGlod.gameObject.SetActive(true);
            m_gold.SetActive(true);
            m_leftfree.SetActive(false);
            AddOrDeletRedPoint(m_btnOnceTime.Find("Bg/Sel"),false);
        }

        if (m_lottery_sys_info.m_treasure_lottery_last_free_times <= 0)
        {
            m_isCanFreeDiamondLettery = false;
            m_txtNeedDiamond.text = m_treasureOnce_price.ToString();
            m_diamond.SetActive(true);
            m_rightfree.SetActive(false);
            AddOrDeletRedPoint( m_btnOnceTime_0.Find("Bg/Sel"),false);
        }
        else
        {
            m_isCanFreeDiamondLettery = true;
            m_txtNeedDiamond.text = "";
            m_diamond.SetActive(false);
            if (m_treasure_free_counts != 0)
            {
                m_rightfree.GetComponent<UILabel>().text = TextManager.Instance.GetText(TextDef.lottery_button2) + "\n" + string.Format("{0}/{1}", m_lottery_sys_info.m_treasure_lottery_last_free_times, m_treasure_free_counts);
            }
            m_rightfree.SetActive(true);
            AddOrDeletRedPoint( m_btnOnceTime_0.Find("Bg/Sel"),true);
        }
        // For example 3725 seconds gives 1 hour, 2 minutes and 5 seconds; after the branches above
        // it is 0 for every state except cooling.
        m_hours_0     = (UInt64)m_endTime_0 / 3600u;
        m_minutes_0   = (UInt64)(m_endTime_0 % 3600 / 60);
        m_seconds_0   = (UInt64)(m_endTime_0 % 3600 % 60);
    }

    /// <summary>
    /// Acts only when the node has a UISprite; RedPointManager adds or removes the marker on that
    /// sprite.
    /// </summary>
    private void AddOrDeletRedPoint(Transform btn, bool isAdd)
    {
        UISprite btnSp = btn.GetComponent<UISprite>();
        if (btnSp!=null)
        {
            if (isAdd)
            {          
                Singleton<RedPointManager>.Instance.AddRedPoint(btnSp,100);
            }
            else
            {
                Singleton<RedPointManager>.Instance.DeletRedPoint(btnSp);
            }
        }
    }

    /// <summary>
    /// With sendMessage the reply bindings are set up again and the lottery state is requested
    /// again. If the VIP check passes, the card is hidden; otherwise it is shown, its click opens
    /// the VIP card panel, and the hand animation is started only when it is not already playing,
    /// so repeated calls do not restart it.
    /// </summary>
    public void UpdateVipCard(bool sendMessage = false)
    {
        if(sendMessage)
        {
            InitMeassage();
        }
        int VipLevel = 0;
        if(Singleton<WelfareManager>.Instance.CheckVipOpen(2, out VipLevel))
        {
            m_Card.gameObject.SetActive(false);
            return;
        }
        m_Card.gameObject.SetActive(true);
        Transform hand = m_Card.FindChild("hand");
        UIEventListener.Get(m_Card.gameObject).onClick = (_go) =>
        {
            Singleton<WelfareManager>.Instance.OpenVipCardPanel();
        };
        if (!hand.GetComponent<UISpriteAnimation>().isPlaying)
        {
            hand.GetComponent<UISpriteAnimation>().enabled = true;
            hand.GetComponent<UISpriteAnimation>().framesPerSecond = 2;
            List<string> handSprites = new List<string> { "Hand_0", "Hand_1", "Hand_3" };
            hand.GetComponent<UISpriteAnimation>().SetSprites(handSprites);
            hand.GetComponent<UISpriteAnimation>().isLoop = true;
            hand.GetComponent<UISpriteAnimation>().Play();
        }
    }

    /// <summary>
    /// Picks the repeat action from the last request type: 3 or 4 repeats the left single draw, 5
    /// the left ten-draw, 6 or 7 the right single draw and 8 the right ten-draw; any other type
    /// leaves it null. Awarded items of itemType 7 are looked up as pets through useParam1, and a
    /// pet with a nonzero showpanel that was not lit in the snapshot gets a special show queued.
    /// After the ordinary show, the reward panel opens, and its close callback shows both machines
    /// that ExitEgg hid.
    /// </summary>
    void OnNetMessage(GS2U_lottery_award_items msg)
    {
        Action action = null;

        switch (m_lotteryMsg.m_type)
        {
            case 3:
            case 4:
                action = btnGoldOnceMessage;
                break;
            case 5:
                action = btnGoldTenMessage;
                break;
            case 6:
            case 7:
                action = btnDiamondOnceMessage;
                break;
            case 8:
                action = btnDiamondTenMessage;
                break;
            default:
                break;
        }
        List<Cfgpet> petItem = new List<Cfgpet>();

        for (int i = 0; i < msg.m_award_item_list.Count; i++)
        {
            Cfgitem itemCfg = Cfgitem.Get(msg.m_award_item_list[i].m_itemID);
            if (itemCfg.itemType == 7)
            {
                Cfgpet petCfg = Cfgpet.Get(itemCfg.useParam1);
                if (petCfg.showpanel != 0)
                {
                    MAPNode owned = petList.Find((_a) => { if (_a.ID == petCfg.PetID && _a.IsLight) { return true; } return false; });
                    if (owned == null)
                    {
                        petItem.Add(petCfg);
                        SpicalShowPanel.Show(petCfg);
                    }
                }
            }
        }

        for (int i = 0; i < msg.m_award_item_list_sp.Count; i++)
        {
            Cfgitem itemCfg = Cfgitem.Get(msg.m_award_item_list_sp[i].m_itemID);
            if (itemCfg.itemType == 7)
            {
                Cfgpet petCfg = Cfgpet.Get(itemCfg.useParam1);
                if (petCfg.showpanel != 0)
                {
                    MAPNode owned = petList.Find((_a) => { if (_a.ID == petCfg.PetID && _a.IsLight) { return true; } return false; });
                    if (owned == null)
                    {
                        SpicalShowPanel.Show(petCfg);
                    }
                }
            }
        }
        SpicalShowPanel.ItemShowOrdinary(() =>
        {
            TreasurehouseRewardPanel.Open(msg, m_lotteryMsg, action, petList, () =>
            {
                m_LeftMechine.gameObject.SetActive(true);
                m_RightMechine.gameObject.SetActive(true);
            });
        });
    }

    /// <summary>
    /// Copies ID and IsLight into new nodes, so later changes to the manager's nodes do not alter
    /// the snapshot taken before the draw.
    /// </summary>
    private void ClearUpPetList()
    {
        petList.Clear();
        for (int i = 0; i < MAndPManager.Instance.MAPetList.Count; i++)
        {
            MAPNode petNode = new MAPNode();
            petNode.ID = MAndPManager.Instance.MAPetList[i].ID;
            petNode.IsLight = MAndPManager.Instance.MAPetList[i].IsLight;
            petList.Add(petNode);
        }
    }
    /// <summary>
    /// The mesh is visible while a drawer is open or a draw is running. The left countdown ticks
    /// once per second only while m_endTime_0 is positive; once it is over, the label shows the
    /// no-count text when no free draws remain and is hidden otherwise.
    /// </summary>
    public override void OnUpdate()
    {
        if (leftlistpanelshow || rightlistpanelshow || m_rightClick || m_leftClick)
        {
            m_Mesh.gameObject.SetActive(true);
        }
        else
        {
            m_Mesh.gameObject.SetActive(false);
        }

        waitTime -= Time.deltaTime;
        m_runPointWaitTime -= Time.deltaTime;
        if (m_endTime_0 > 0 && waitTime <= 0)
        {
            waitTime = 1.0f;
            CountDown(ref m_endTime_0, ref m_hours_0, ref m_minutes_0, ref m_seconds_0, m_txtCoundown);
        }
        if (m_endTime_0 <= 0 && m_lastCount_0 <= 0)
        {
            m_txtCoundown.gameObject.SetActive(true);
            m_txtCoundown.text = TextManager.GetText_S(TextDef.lottery_nocount);
        }
        if (m_endTime_0 <= 0 && m_lastCount_0 > 0)
        {
            m_txtCoundown.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ticks the split hours, minutes and seconds down by one second and mirrors the change in the
    /// total. If all three are already zero, it resends the last lottery request instead of showing
    /// the countdown. The label only ever shows minutes and seconds, so hours are not displayed.
    /// </summary>
    private void CountDown(ref int time, ref UInt64 hours, ref UInt64 minutes, ref UInt64 seconds,UILabel textCountdown)
    {
        --time;
        if (seconds <= 0)
        {
            if (minutes <= 0)
            {
                if (hours <= 0)
                {
                    SendLotteryMsg();
                    return;
                }
                else
                {
                    hours--;
                    minutes = 59;
                    seconds = 59;
                }
            }
            else
            {
                minutes--;
                seconds = 59;
            }
        }
        else
        {
            seconds--;
        }
       // Pads to two digits, so 5 minutes and 7 seconds are passed as "05" and "07" to the txtTime
       // format string.
       string strMinutes = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
       string strSeconds = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();
       string freeCDText = TextManager.GetText_S(TextDef.txtTime);
       textCountdown.text = String.Format(freeCDText, strMinutes, strSeconds);
        // When the total reaches zero, the left single draw switches to free: the price is hidden,
        // the free flag is set and the free label shows the remaining count from the last server
        // info; while time is left the price and countdown stay visible.
        if (time <= 0)
        {
            m_txtNeedGlod.gameObject.SetActive(false);
            m_gold.SetActive(false);
            m_isCanFreeGoldLettery = true;
            textCountdown.text = "";
            if (m_goblin_free_counts != 0)
            {
                m_leftfree.GetComponent<UILabel>().text = TextManager.Instance.GetText(TextDef.lottery_button2) + "\n" + string.Format("{0}/{1}",m_lottery_sys_info.m_goblin_lottery_last_free_times,m_goblin_free_counts);
            }
            m_leftfree.SetActive(true);
            textCountdown.gameObject.SetActive(false);
        }
        else
        {
            m_txtNeedGlod.gameObject.SetActive(true);
            m_gold.SetActive(true);
            
            textCountdown.gameObject.SetActive(true);
            m_leftfree.SetActive(false);
        }
    }
    /// <summary>
    /// Clicks are ignored while either machine is drawing; the same check guards all four draw
    /// buttons.
    /// </summary>
    private void btnGoldOnceLetteryHandler(GameObject go) 
    {
        if (!m_rightClick && !m_leftClick)
        {
            btnGoldOnceMessage();
        }
    }

    /// <summary>
    /// Takes the pet snapshot first. A free draw starts type 3 at once. Otherwise bound diamonds
    /// are checked against the single price, and a confirmation shows the price, currency name,
    /// gift amount and gift name, with count 1; confirming starts type 4 on the left machine.
    /// </summary>
    void btnGoldOnceMessage()
    {
       
        ClearUpPetList();
        if (!m_isCanFreeGoldLettery)
        {
            UInt32 count = (UInt32)PelnoTra.LPersistentData.props.GetBaseProp<Int32>(RolebaseAttribute.BindDiamond);//这里只是判断是否有钻石
            if (m_lottery_sys_info.m_goblin_lottery_last_free_times <= 0)
            {
                if (count < m_gobOnce_price)
                {
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond2), null, null, 0);
                    return;
                }
            }
            else if (m_lottery_sys_info.m_goblin_lottery_free_cd > 0)
            {
                if (count < m_gobOnce_price)
                {
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond2), null, null, 0);
                    return;
                }
            }
            if (count < m_gobOnce_price && m_lottery_sys_info.m_goblin_lottery_last_free_times <= 0)
            {
               
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond2), null, null, 0);
                return;
            }
            ButtonInformation Sure = new ButtonInformation();
            Sure.buttonName = TextManager.Instance.GetTextConfirm();
            Sure.buttonFunc = () =>
            {
                StartLottery(4,ref m_leftClick);
            };

            ButtonInformation Cancel = new ButtonInformation();
            Cancel.buttonName = TextManager.Instance.GetTextCancel();
            Cancel.buttonFunc = null;
            string txt = string.Empty;
            txt = TextManager.GetText_S(TextDef.role_diamond);
            // Each gift row is read as item id at index 0 and amount at index 1; the setting needs
            // at least one row of two values or the indexing throws.
            int[][] gift = Cfgglobalsetup.GetIntArray_2d("goblin_once_gift");
            string giftName = Cfgitem.Get(gift[0][0]).name;
            txt = String.Format(TextManager.GetText_S(TextDef.lottery_confirm1), m_gobOnce_price,txt, gift[0][1],giftName, 1);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, txt, Sure, Cancel, 20);
        }
        else
        {
            StartLottery(3, ref m_leftClick);
        }    
    }

    private void btnGoldTenLetterHandler(GameObject go) 
    {
        if (!m_rightClick && !m_leftClick)
        {
            btnGoldTenMessage();
        }
    }
    /// <summary>
    /// Funds are bound plus normal diamonds added as Int32 and cast for the compare; a shortfall
    /// shows the prompt and stops before any dialog. Confirming starts type 5 on the left machine,
    /// with count 10 in the text.
    /// </summary>
    void btnGoldTenMessage()
    {
        
        ClearUpPetList();
        UInt32 count = (UInt32)(PelnoTra.LPersistentData.props.GetBaseProp<Int32>(RolebaseAttribute.BindDiamond) + PelnoTra.LPersistentData.props.GetBaseProp<Int32>(RolebaseAttribute.Diamond));//这里只是判断是否有钻石
        if (count < m_gobTen_price)
        {
            
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond2), null, null, 0);
            return;
        }
        ButtonInformation Sure = new ButtonInformation();
        Sure.buttonName = TextManager.Instance.GetTextConfirm();
        Sure.buttonFunc = () =>
        {
            StartLottery(5, ref m_leftClick);
        };
        ButtonInformation Cancel = new ButtonInformation();
        Cancel.buttonName = TextManager.Instance.GetTextCancel();
        Cancel.buttonFunc = null;
        string txt = string.Empty;
        txt = TextManager.GetText_S(TextDef.role_diamond);
        int[][] gift = Cfgglobalsetup.GetIntArray_2d("goblin_ten_gift");
        String giftName = Cfgitem.Get(gift[0][0]).name;
        txt = String.Format(TextManager.GetText_S(TextDef.lottery_confirm1), m_gobTen_price,txt, gift[0][1],giftName, 10);
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, txt, Sure, Cancel, 20);
    }

    private void btnDiamondTenLetterHandler(GameObject go)
    {
        if (!m_rightClick && !m_leftClick)
        {
            btnDiamondTenMessage();
        }
    }
    /// <summary>
    /// Checks normal diamonds only. The confirmation lists two gifts from rows 0 and 1 of the
    /// ten-draw gift setting, which therefore needs two rows; confirming starts type 8 on the right
    /// machine.
    /// </summary>
    void btnDiamondTenMessage()
    {
        ClearUpPetList();
        UInt32 count = (UInt32)PelnoTra.LPersistentData.props.GetBaseProp<Int32>(RolebaseAttribute.Diamond);
        if (count < m_treasureTen_price)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond2), null, null, 0);
        }
        else
        {
            ButtonInformation Sure = new ButtonInformation();
            Sure.buttonName = TextManager.Instance.GetTextConfirm();
            Sure.buttonFunc = () =>
            {
                StartLottery(8, ref m_rightClick);
            };

            ButtonInformation Cancel = new ButtonInformation();
            Cancel.buttonName = TextManager.Instance.GetTextCancel();
            Cancel.buttonFunc = null;
            string txt = string.Empty;
            txt = TextManager.GetText_S(TextDef.role_diamond);
            int[][] gift = Cfgglobalsetup.GetIntArray_2d("treasure_ten_gift");
            String giftName = Cfgitem.Get(gift[0][0]).name;
            String giftName2 = Cfgitem.Get(gift[1][0]).name;
            txt = string.Format(TextManager.GetText_S(TextDef.lottery_confirm2), m_treasureTen_price, txt, gift[0][1].ToString(), giftName, gift[1][1].ToString(), giftName2.ToString(), 10);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, txt, Sure, Cancel, 20);
        }
    }

    private void btnDiamondOnceLetteryHandler(GameObject go)
    {
        // The guide pause runs before the busy check, so it happens even when the click is
        // ignored.
        GuideSys.GuideSysManager.GetInstance().Pause(this);
        if (!m_rightClick && !m_leftClick)
        {
           btnDiamondOnceMessage();
        }
        
    }
    /// <summary>
    /// A free draw starts type 6 at once. Otherwise the prompt stops the draw only when diamonds
    /// are below the single price and no free draws remain, and the confirmation lists two gifts
    /// from the single-draw gift setting; confirming starts type 7 on the right machine.
    /// </summary>
    void btnDiamondOnceMessage()
    {
        ClearUpPetList();
        if (!m_isCanFreeDiamondLettery)
        {
            UInt32 count = (UInt32)PelnoTra.LPersistentData.props.GetBaseProp<Int32>(RolebaseAttribute.Diamond);
            if (count < m_treasureOnce_price && m_lottery_sys_info.m_treasure_lottery_last_free_times <= 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.NotEnough_dimond2), null, null, 0);
                return;
            }            
            ButtonInformation Sure = new ButtonInformation();
            Sure.buttonName = TextManager.Instance.GetTextConfirm();
            Sure.buttonFunc = () =>
            {
                StartLottery(7, ref m_rightClick);
            };

            ButtonInformation Cancel = new ButtonInformation();
            Cancel.buttonName = TextManager.Instance.GetTextCancel();
            Cancel.buttonFunc = null;
            string txt = string.Empty;
            txt = TextManager.GetText_S(TextDef.role_diamond);
            int[][] gift = Cfgglobalsetup.GetIntArray_2d("treasure_once_gift");
            String giftName = Cfgitem.Get(gift[0][0]).name;
            String giftName2 = Cfgitem.Get(gift[1][0]).name;
            txt = string.Format(TextManager.GetText_S(TextDef.lottery_confirm2), m_treasureOnce_price, txt,  gift[0][1].ToString(), giftName,gift[1][1].ToString(),giftName2, 1);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, txt, Sure, Cancel, 20);
        }
        else
        {
            StartLottery(6, ref m_rightClick);
        }  
    }

    /// <summary>
    /// Plays the draw sound and closes any open reward panel before checking the busy flags, so a
    /// click during a draw still closes it. leftOrRight is a ref to m_leftClick or m_rightClick, so
    /// setting it marks that side busy and selects the branch below. The machine animates, the egg
    /// is launched, and a separate four second timer sends the request, which clears both busy
    /// flags.
    /// </summary>
    private void StartLottery(uint type,ref bool leftOrRight)
    {
        //抽完奖后消掉抽奖结果
        EventSound.play("other_gashapon01");
        // True only for types 4 and 7; the free single draws 3 and 6, like the ten-draws, take the
        // other effect in ExitEgg.
        bool isOnce = type == 4 || type == 7;
        TreasurehouseRewardPanel rewardPanel = Common.UIManager.Instance.FindUISceneByType<TreasurehouseRewardPanel>(false);
        if (rewardPanel != null)
        {
            Common.UIManager.Instance.CloseScene(rewardPanel);
        }
        if (m_rightClick || m_leftClick)
        {
            return;
        }
        m_lotteryMsg.m_type = type;
        leftOrRight = true;
        if (m_rightClick == true)
        {
            UISpriteAnimation up = m_RightPool.GetComponent<UISpriteAnimation>();
            List<string> upName = new List<string>() { "R_2", "R_3", "R_4", "R_5", "R_6", "R_7", "R_8", "R_9" };
            up.SetSprites(upName);
            up.framesPerSecond = 12;
            up.isLoop = true;
            up.enabled = true;
            up.Play();
            // Eight frames at 12 per second last about 0.667 s; the timeout waits twice that,
            // about 1.333 s, then stops the animation, restores the idle sprite and launches the
            // egg.
            float time = upName.Count * (1.0f / 12);
            timeID = TimerUtil.SetTimeOut(time * 2, () =>
            {
                if (this == null)
                {
                    return;
                }
                if (up != null)
                {
                    up.enabled = false;
                }
                if (m_RightPool != null && m_RightPool.parent != null)
                {
                    m_RightPool.GetComponent<UISprite>().spriteName = "R_1";
                    ExitEgg(m_RightPool.parent.FindChild("egg"), true,isOnce);
                }
            });
        }
        else if (m_leftClick == true)
        {
            UISpriteAnimation up = m_LeftPool.GetComponent<UISpriteAnimation>();
            List<string> upName = new List<string>() { "L_2", "L_3", "L_4", "L_5", "L_6", "L_7", "L_8", "L_9" };
            up.SetSprites(upName);
            up.framesPerSecond = 12;
            up.isLoop = true;
            up.enabled = true;
            up.Play();
            float time = upName.Count * (1.0f / 12);
            timeID2 = TimerUtil.SetTimeOut(time * 2, () =>
            {
                if (this == null)
                {
                    return;
                }
                if (up != null)
                {
                    up.enabled = false;
                }
                if (m_LeftPool != null && m_LeftPool.parent != null)
                {
                    m_LeftPool.GetComponent<UISprite>().spriteName = "L_1";
                    ExitEgg(m_LeftPool.parent.FindChild("egg"), false,isOnce);
                }
            });
        }

        // Runs for either side and fires after the egg timer, so the request goes out about four
        // seconds after the click whatever the animation is doing.
        timeID3 = TimerUtil.SetTimeOut(4, () =>
        {
            if (this == null)
            {
                return;
            }
            SendLotteryMsg();
        });
    }

    /// <summary>
    /// Clones the egg template under the egg parent at the template's world position and gives it a
    /// random color, using the _1 sprite set when Vip is true. When the scale tween ends, both
    /// machines are hidden and the egg moves to EndPosition, by default m_EggShowposition. On
    /// arrival it pulses, and one second later the draw effect plays and the egg fades over 0.3 s
    /// and is destroyed.
    /// </summary>
    private void ExitEgg(Transform Eggprefab, bool Vip,bool Once, Transform EndPosition = null)
    {
        if (EndPosition == null)
        {
            EndPosition = m_EggShowposition;
        }
        var Egg = NGUITools.AddChild(m_Eggperant.gameObject,Eggprefab.gameObject );
        Egg.transform.position = Eggprefab.transform.position;
        Egg.SetActive(true);
        // The int overload excludes the upper bound, so this yields 1, 2 or 3 and one of the three
        // cases always applies.
        int RandomNum = UnityEngine.Random.Range(1, 4);
        switch (RandomNum)
        {
            case 1:
                Egg.transform.GetComponent<UISprite>().spriteName = Vip == true ? "Yellow_1" : "Yellow_0";
                break;
            case 2:
                Egg.transform.GetComponent<UISprite>().spriteName = Vip == true ? "Red_1" : "Red_0";
                break;
            case 3:
                Egg.transform.GetComponent<UISprite>().spriteName = Vip == true ? "Bule_1" : "Bule_0";
                break;
        }
        Egg.GetComponent<TweenAlpha>().enabled = true;
        Egg.GetComponent<TweenScale>().enabled = true;
        Egg.GetComponent<TweenScale>().onFinished.Add(new EventDelegate(() =>
        {
            EventSound.play("other_gashapon02");
            var bm = NGUITools.AddMissingComponent<BethelMove>(Egg);
            m_LeftMechine.gameObject.SetActive(false);
            m_RightMechine.gameObject.SetActive(false);
            // The first intermediate point lies 0.5 to 1 unit below the egg's start, the second
            // 0.5 to 1 unit above the end, both at z 0; with the start and end they are passed to
            // BethelMove with 0.4.
            Vector3 pointA = new Vector3(Egg.transform.position.x, Egg.transform.position.y + UnityEngine.Random.Range(-1.0f, -0.5f), 0);
            Vector3 pointB = new Vector3(EndPosition.transform.position.x, EndPosition.transform.position.y + UnityEngine.Random.Range(0.5f, 1.0f), 0);
            bm.InitBethelMove(Egg.gameObject, Egg.transform.position, pointA, pointB, EndPosition.position, 0.4f, new BethelMove.MoveEndAction(() =>
            {
                Egg.GetComponent<Animation>().enabled = true;
                Egg.GetComponent<Animation>().wrapMode = WrapMode.Loop;
                // Once the egg arrives, the scale tween is reused to grow it from 1 to 1.2 over
                // 1.5 s while its looping animation plays.
                Egg.GetComponent<TweenScale>().to = new Vector3(1.2f, 1.2f, 1.2f);
                Egg.GetComponent<TweenScale>().from = Vector3.one;
                Egg.GetComponent<TweenScale>().duration = 1.5f;
                Egg.GetComponent<TweenScale>().PlayForward();
                timeID4 = TimerUtil.SetTimeOut(1, () =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    if (m_EggShowposition != null)
                    {
                        if (Once)
                        {
                            // The single-draw effect is scaled 500 and the other 1500; both calls
                            // pass true, so AddVFX stores either one in onevfx.
                            AddVFX("VFX/ui/vfx_25_164", true, m_EggShowposition, Vector3.zero, new Vector3(500f, 500f, 0), Vector3.zero);
                        }
                        else
                        {
                            AddVFX("VFX/ui/vfx_25_165", true, m_EggShowposition, Vector3.zero, new Vector3(1500f, 1500f, 0), Vector3.zero);
                        }
                    }
                    if (Egg != null)
                    {
                        Egg.GetComponent<Animation>().enabled = false;
                        Egg.GetComponent<TweenAlpha>().from = 1;
                        Egg.GetComponent<TweenAlpha>().to = 0;
                        Egg.GetComponent<TweenAlpha>().duration = 0.3f;
                        Egg.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(() =>
                        {
                            if (Egg != null)
                            {
                                UnityEngine.Object.Destroy(Egg.gameObject);
                            }
                        }));
                        Egg.GetComponent<TweenAlpha>().PlayForward();
                    }
                });
            }), 1, false);
        }));
    }

    /// <summary>
    /// Skipped once the panel has closed. Clears both busy flags so the buttons accept clicks
    /// again, then sends the shared request with the type set by the last StartLottery; CountDown
    /// also ends up here when it is called with all parts already zero.
    /// </summary>
    private void SendLotteryMsg()
    {
        if (hasClosed)
        {
            return;
        }
        m_rightClick = false;
        m_leftClick = false;
        Networker.Instance.SendMessage(m_lotteryMsg);
    }
    /// <summary>
    /// Set through StartLottery's ref parameter and cleared only in SendLotteryMsg; while either is
    /// set the draw handlers ignore clicks and OnUpdate shows the mesh.
    /// </summary>
    bool m_rightClick = false;  //是否正在抽奖
    bool m_leftClick = false;

    /// <summary>
    /// Ids of the pending timeouts, kept so OnPreDestroy can remove them; each field holds only the
    /// latest timer of its kind.
    /// </summary>
    private int timeID;
    private int timeID2;
    private int timeID3;
    private int timeID4;
    
    /// <summary>
    /// Trigger of the drawer that is currently open; the drawer handlers invoke its click handler
    /// to close it when the other drawer opens.
    /// </summary>
    private GameObject upgameobject;
    /// <summary>
    /// Disposing the registration stops lottery replies from reaching this panel, the wealth
    /// handler is removed, and the four timeouts are cancelled so their callbacks do not run after
    /// the panel is destroyed.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if(m_msgReg!=null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        Game.Sig.property.slot_AttributeChange_int -= OnWealthChange;

        //移除定时器时间
        TimerUtil.RemoveTimeOut(timeID);
        TimerUtil.RemoveTimeOut(timeID2);
        TimerUtil.RemoveTimeOut(timeID3);
        TimerUtil.RemoveTimeOut(timeID4);
    }
}
