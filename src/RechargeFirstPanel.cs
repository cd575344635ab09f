/*
 * Runs the first-recharge reward page inside the recharge activity panel. It shows a grid of
 * reward cells, role and pet preview models that can be dragged to rotate, a countdown label, and
 * either a buy button or a claim button. OnUIResLoaded binds the widgets, opens the UIRole camera
 * and starts the SetupUI coroutine. SetupUI waits for the scene and the local player, fills the
 * grid from the first-recharge config, then builds both preview models. CanGetSomeReward sets
 * m_7dayLevel, m_total and m_needDiamond, which SetButtonGet and OnClickGetAll read, so it must
 * run before them. OnPreDestroy releases the camera and both model skins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Activity;
using Common;
using GameCmd;
using Network;
using Network.Messages;
using UI;
using UICommon;
using UnityEngine;
using UniScene;
using Object = UnityEngine.Object;

public class RechargeFirstPanel : UIScene
{
    private PlayerSkinUI m_roleSkinUi;
    private Transform m_loadModel;
    private Transform m_previewModel;
    private EntitySkin m_petSkinUi;
    private Transform m_previewPetModel;
    private UILabel m_txtDescription;

    /// <summary>
    /// Local position given to the role preview transform in OnRoleModelLoaded; its depth of 4000
    /// differs from the 6000 used for the pet preview.
    /// </summary>
    private Vector3 m_modelPos = new Vector3(-180, -450, 4000);
    private int m_head = 1;
    private Transform m_Buy;
    private UILabel m_time;
    /// <summary>
    /// Seconds gathered since the countdown label was last refreshed; OnUpdate resets it at one
    /// second.
    /// </summary>
    private float m_timer;

    private Career m_career;
    private Race m_race;
    private Sex m_sex;

    /// <summary>
    /// Config id sent as the grade when claiming; 0 means CanGetSomeReward found nothing to claim,
    /// and OnClickGetAll then sends no message.
    /// </summary>
    private int m_7dayLevel;
    /// <summary>
    /// Cached by CanGetSomeReward from the first server value and compared against m_needDiamond in
    /// SetButtonGet.
    /// </summary>
    private uint m_total;
    private int m_needDiamond;

    /// <summary>
    /// Filled by SetupUI with reward ids marked showequipment == 1 for the player's career; entries
    /// are appended on each run and never removed.
    /// </summary>
    private List<int> m_EquipId = new List<int>();

    private PelnoTra.RolePropertyComponent localPlayerProps
    {
        get { return PelnoTra.LPersistentData.props; }
    }

    /// <summary>
    /// Resolves every child widget and attaches the handlers; OnEnable and SetButtonGet rely on the
    /// fields set here, which is why OnEnable checks hasLoaded first.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        m_txtDescription = rootTransform.Find("txtDescription").GetComponent<UILabel>();
        m_txtDescription.text = Locale.TextManager.GetText_S(Locale.TextDef.FirstRchargeHaoLi);
        m_Buy = rootTransform.Find("Buy");

        m_previewModel = rootTransform.Find("Preview/Model");
        m_previewPetModel = rootTransform.Find("PreviewPet/Model");

        // GetAll is optional here, but SetButtonGet looks it up again and uses it without a null
        // check.
        var getAll = rootTransform.FindChild("GetAll");
        if (getAll != null)
        {
            UIEventListener.Get(getAll.gameObject).onClick = OnClickGetAll;
            RefreshButtonGetAll();
        }

        var time = rootTransform.FindChild("Time");
        m_time = time == null ? null : time.GetComponent<UILabel>();
        UIEventListener.Get(m_Buy.gameObject).onClick = btnRechargeHandler;
        UIEventListener.Get(rootTransform.Find("Preview/Drag").gameObject).onDrag = OnDragRole;
        UIEventListener.Get(rootTransform.Find("PreviewPet/Drag").gameObject).onDrag = OnDragPet;
        // Opens the role camera used by the previews; OnPreDestroy closes it again.
        UIManager.Instance.OpenCamera(CameraType.UIRole);

        Transform rolePos = rootTransform.FindChild("Preview/RolePos");
        // The coroutine runs on the parent activity panel's behaviour rather than on this page, so
        // Unity stops it when that panel is disabled or destroyed.
        RechargeActivityPanel.panel.StartCoroutine(SetupUI());
        RefreshButtonGetAll();
    }

    private void OnEnable()
    {
        // The controls are only found in OnUIResLoaded, so a refresh before loading would touch
        // unset fields.
        if (!hasLoaded)
        {
            return;
        }

        RefreshButtonGetAll();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The callbacks may fire after this page is gone, so they look the page up again through
        // the parent panel instead of capturing this instance.
        TextureLoader.AsyncLoadTexture("Textures/Image_npc/NpcShow_23", (retObject) =>
        {
            RechargeActivityPanel parent = UIManager.Instance.FindUISceneByType<RechargeActivityPanel>(false);
            RechargeFirstPanel page = parent == null ? null : parent.GetRechargeFirstPage();
            Texture2D tex = retObject as Texture2D;
            if (page != null && tex != null)
            {
                UITexture texture = page.rootTransform.FindChild("Texture").GetComponent<UITexture>();
                if (texture != null && tex != null)
                {
                    texture.mainTexture = tex;
                } 
                // A loaded texture goes into the page's m_dynaUsedTextures; one that finds no page
                // to show it on is unloaded at once so it is not left loaded.
                page.m_dynaUsedTextures.Add(tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tex);
            }
        }, 0);
        TextureLoader.AsyncLoadTexture("Textures/UI/QianDao_bak", (retObject) =>
        {
            RechargeActivityPanel parent = UIManager.Instance.FindUISceneByType<RechargeActivityPanel>(false);
            RechargeFirstPanel page = parent == null ? null : parent.GetRechargeFirstPage();
            Texture2D tex = retObject as Texture2D;
            if (page != null && tex != null)
            {
                UITexture texture = page.rootTransform.FindChild("BG_1").GetComponent<UITexture>();
                if (texture != null && tex != null)
                {
                    texture.mainTexture = tex;
                }
                page.m_dynaUsedTextures.Add(tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tex);
            }
        }, 0);
    }


    private void OnClickGetAll(GameObject go)
    {
        // Hides the claim button before sending, so a second click cannot send the same request
        // twice.
        SetButtonGet(false);
        if (m_7dayLevel > 0)
        {
            U2GS_RechargeGettingEvent msg = new U2GS_RechargeGettingEvent();
            msg.m_type = 1;
            msg.m_grade = (uint)m_7dayLevel;
            Networker.Instance.SendMessage(msg);
        }
    }

    public void RefreshButtonGetAll()
    {
        var canGet = CanGetSomeReward();
        SetButtonGet(canGet);
    }

    /// <summary>
    /// Returns whether a reward can be claimed and records the level to claim. Example: total 100,
    /// first config id 1 with diamond 60, flag 0 gives true and m_7dayLevel 1. With flag 1 the same
    /// config gives false.
    /// </summary>
    private bool CanGetSomeReward()
    {
        var retCanGetSomeReward = false;

        uint total = 0;
        uint sevenDayData = 0;
        m_7dayLevel = 0;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)25008, out total);
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)25009, out sevenDayData);
        // Takes the upper 16 bits as the highest config id already claimed; the mask keeps the
        // result in 0..65535 even when the int cast makes the value negative. Example: 0x00010005
        // gives 1.
        int _7dayFlag = ((int)sevenDayData >> 16) & 0xffff;
        m_total = total;

        Database.CfgRechargeFirst[] cfgs = Database.CfgRechargeFirst.GetAll();
        var needBreak = false;
        // needBreak is set at the end of the first pass, so only the first config is ever checked.
        // With no configs the method returns false and m_needDiamond keeps its previous value.
        for (int i = 0; i < cfgs.Length; i++)
        {
            if (needBreak)break;
            Database.CfgRechargeFirst cfg = cfgs[i];
            m_needDiamond = cfg.diamond;
            bool enable = cfg.id > _7dayFlag && cfg.diamond <= total;
            retCanGetSomeReward |= enable;
            if (enable && m_7dayLevel < cfg.id)
            {
                m_7dayLevel = cfg.id;
            }
            needBreak = true;
        }
        return retCanGetSomeReward;
    }

    private void SetButtonGet(bool enable)
    {
        var getAll = rootTransform.FindChild("GetAll");
        // When nothing is claimable but the paid total already covers the requirement, the buy
        // button changes to its claimed state: the "Geted" child is shown, clicks are disabled and
        // the sprite is grayed. The enable path never restores this state.
        if (!enable && m_total >= m_needDiamond)
        {
            m_Buy.FindChild("Geted").gameObject.SetActive(true);
            m_Buy.FindChild("Text").gameObject.SetActive(false);
            BoxCollider colider = m_Buy.GetComponent<BoxCollider>();
            if (colider)
            {
                colider.enabled = enable;
            }
            UISprite icon = m_Buy.GetComponent<UISprite>();
            if (icon)
            {
                icon.spriteName = "Button_Gray";
            }
        }
        // Exactly one of Buy and GetAll is visible after this call.
        m_Buy.gameObject.SetActive(!enable);
        getAll.gameObject.SetActive(enable);
    }

    public override void OnUpdate()
    {
        m_timer += Time.deltaTime;
        // Refreshes the label about once a second; setting the timer to zero drops the overshoot,
        // so a 1.02 s total starts the next second from 0, not 0.02.
        if (m_timer >= 1.0f)
        {
            m_timer = 0.0f;
            if (m_time)
            {
                m_time.text = RechargeActivityPanel.remainSec;
            }
        }
    }

    /// <summary>
    /// Polls every second for an active scene and every two seconds for the local player, and waits
    /// indefinitely until both exist.
    /// </summary>
    IEnumerator SetupUI()
    {
        PelnoTra.Scene scene = WorldState.activeScene;
        while (scene == null)
        {
            yield return new WaitForSeconds(1);
            scene = WorldState.activeScene;
        }
        PelnoTra.LocalPlayer player = scene.GetLocalPlayer();
        while (player == null)
        {
            yield return new WaitForSeconds(2);
            player = scene.GetLocalPlayer();
        }
        int Career = (int)player.GetProp_Career();
        int cellIndex = 0;
        // Grid rewards always come from config id 1, whatever CanGetSomeReward picked.
        var _cfg = Database.CfgRechargeFirst.Get(1);
        Database.CfgRechargeFirst.Reward[] rewards = _cfg.reward;
        Transform RewardGrid = rootTransform.FindChild("Reward/List/Grid");

		if (RewardGrid && rewards != null)
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                Database.Cfgitem itemConf = null;
                Database.Cfgequipment equipConf = null;
                // Ids below 30000 are looked up in the item table and larger ids in the equipment
                // table, so 29999 is an item and 30000 is equipment.
                var isNormalGood = rewards[i].id < 30000;
                if (isNormalGood)
                {
                    itemConf = Database.Cfgitem.GetFromDict(rewards[i].id);
                }
                else
                {
                    equipConf = Database.Cfgequipment.GetFromDict(rewards[i].id);
                }
                GoodGrid grid = null;
                // Existing child cells are reused in order, and new ones are created only past the
                // current child count. Reused cells keep whatever click handler they already had.
                if (RewardGrid.childCount > cellIndex)
                {
                    grid = RewardGrid.GetChild(cellIndex).GetComponent<GoodGrid>();
                    if (isNormalGood)
                    {
                        grid.Set(itemConf, rewards[i].param);
                    }
                    else
                    {
                        grid.Set(equipConf, rewards[i].param);
                    }
                    grid.gameObject.name = rewards[i].id.ToString();
                }
                else
                {
                    if (isNormalGood)
                    {
                        grid = GoodGrid.Create(itemConf, rewards[i].param);
                    }
                    else
                    {
                        grid = GoodGrid.Create(equipConf, rewards[i].param);
                    }
                    // The handler recovers the reward id by parsing the cell's name, which is why
                    // each cell is named after its id; a name that does not parse shows no tips.
                    grid.OnClick = (go) =>
                    {
                        if (go != null)
                        {
                            int id = -1;
                            if (int.TryParse(go.name, out id))
                            {
                                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(id, go);
                            }
                        }
                    };
                    grid.gameObject.name = rewards[i].id.ToString();
                    Transform gridTransform = grid.transform;
                    gridTransform.parent = RewardGrid.transform;
                    gridTransform.localPosition = Vector3.zero;
                    gridTransform.localRotation = Quaternion.identity;
                    gridTransform.localScale = Vector3.one;
                    grid.gameObject.layer = RewardGrid.gameObject.layer;
                }
                // An empty path clears any effect left on a reused cell.
                grid.SetEffect(rewards[i].effect ? "UI/Skin/ItemEffect" : "");
                cellIndex++;
                // Waits a frame after each cell so the new child exists before UIGrid repositions
                // it and the scroll view resets.
                yield return new WaitForEndOfFrame();
                UIGrid iGrid = RewardGrid.GetComponent<UIGrid>();
                UIScrollView scollView = RewardGrid.parent.GetComponent<UIScrollView>();
                if (iGrid)
                {
                    iGrid.repositionNow = true;
                }
                if (scollView)
                {
                    scollView.ResetPosition();
                }

            }

        }

        var cfgEquipSetting = Database.CfgRechargeFirstAD.GetAll();
        for (int i = 0; i < cfgEquipSetting.Length; i++)
        {
            var cfg = cfgEquipSetting[i];
            var rewardOfAD = cfg.reward;
            Database.CfgRechargeFirstAD.Reward contentOfCurCarrerRecharge = null;
            // Takes the first entry that matches the player's career or has career 0, which stands
            // for any career; later matches are ignored.
            for (int k = 0; rewardOfAD != null && k < rewardOfAD.Length; k++)
            {
                if (rewardOfAD[k].carrer == Career || rewardOfAD[k].carrer == 0)
                {
                    contentOfCurCarrerRecharge = rewardOfAD[k];
                    break;
                }
            }

            if (contentOfCurCarrerRecharge != null)
            {
                if (contentOfCurCarrerRecharge.carrer == 0 || contentOfCurCarrerRecharge.carrer == Career)
                {
                    if (cfg.showequipment == 1)
                    {
                        m_EquipId.Add(contentOfCurCarrerRecharge.id);
                    }

                }
            }
        }

        // Both previews are built only after the waits above, so they can use the loaded player
        // data.
        OnRoleModelLoaded();
        OnPetModeLoaded();
    }

    private void btnRechargeHandler(GameObject go)
    {
        RechargeData.RequstBuy("", TRechargeType.cash, true);
    }

    /// <summary>
    /// Horizontal drag turns the model about its Y axis by the opposite number of degrees; dragging
    /// 10 units right rotates it by -10.
    /// </summary>
    private void OnDragPet(GameObject go, Vector2 m)
    {
        if (m_petSkinUi != null && m_petSkinUi.root != null)
        {
            m_petSkinUi.root.transform.Rotate(0, -m.x, 0);
        }
    }

    private void OnDragRole(GameObject go, Vector2 m)
    {
        if (m_roleSkinUi != null && m_roleSkinUi.skin.root != null)
        {
            m_roleSkinUi.skin.root.transform.Rotate(0, -m.x, 0);
        }
    }

    private void UpdateReward()
    {

    }

    /// <summary>
    /// Builds the player's preview from saved properties and leaves it untouched if those are
    /// absent.
    /// </summary>
    private void OnRoleModelLoaded()
    {
        PelnoTra.RolePropertyComponent localRole = localPlayerProps;
        if (localRole == null)
        {
            return;
        }
        // Dress slots 0–3 are read by index, and empty slots stay 0; only slots 0 and 3 are passed
        // to PlayerSkinUI.
        int[] m_EquipIds = new int[4];
        m_career = (Career)localRole.GetBaseProp<int>(RolebaseAttribute.Career);
        m_race = (Race)localRole.GetBaseProp<int>(RolebaseAttribute.Race);
        m_sex = (Sex)localRole.GetBaseProp<int>(RolebaseAttribute.Sex);

        m_head = localRole.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);

        Goods.BackpackInfo backpack = Singleton<Goods.BackpackInfoManager>.Instance.GetBackpackInfoByType(Goods.ContainerType.Item_Location_Dress);
        Dictionary<byte, Goods.GoodsInfoBase> equips = backpack == null ? null : backpack.m_goodsOfIndex;
        if (equips != null)
        {
            for (byte i = 0; i <= 3; i++)
            {
                Goods.GoodsInfoBase item = Singleton<Goods.BackpackInfoManager>.Instance.GetGoodsByIndex(Goods.ContainerType.Item_Location_Dress, i);
                if (item != null)
                {
                    m_EquipIds[i] = (int)item.m_id;
                }
            }
        }
        m_roleSkinUi = new PlayerSkinUI((int)m_race, (int)m_sex, (int)m_career, m_head, m_EquipIds[0], m_EquipIds[3],
            PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.WingLevel), 15, "");
        m_previewModel.localScale = 180 * Vector3.one;
        m_previewModel.localPosition = m_modelPos;
        m_previewModel.localRotation = Quaternion.Euler(0, 170, 0);
        if (m_roleSkinUi.skin.root != null)
        {
            m_roleSkinUi.skin.root.parent = m_previewModel;
            UnityUtils.Reset(m_roleSkinUi.skin.root);
            // The role model is attached and reset but left inactive, so it is not drawn until
            // activated elsewhere; drags still rotate it.
            m_roleSkinUi.skin.root.gameObject.SetActive(false);
        }
    }

    void OnPetModeLoaded()
    {
        int petId = Database.Cfgglobalsetup.GetInt("first_buy_pet");
        // A setting of 0 means no pet preview is built, and OnDragPet then does nothing.
        if (petId != 0)
        {
            m_petSkinUi = UniScene.EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(petId, UniScene.LayerUtils.UIRole, false);
            Database.Cfgpet petCfg = Database.Cfgpet.Get(petId);
            if (petCfg != null)
            {
                m_petSkinUi.SetSkinPath(UniScene.SkinComponentsType.Body, petCfg.modelPath);
            }
            // Places the pet deeper (z 6000) and lower than the role, then loops its idle
            // animation with a 0.2 s blend.
            if (m_petSkinUi != null && m_petSkinUi.root != null)
            {
                m_previewPetModel.localScale = 180 * Vector3.one;
                m_previewPetModel.localRotation = Quaternion.Euler(0, 160, 0);
                m_previewPetModel.localPosition = new Vector3(-20, -770, 6000);
                m_petSkinUi.root.parent = m_previewPetModel;
                UnityUtils.Reset(m_petSkinUi.root);
                m_petSkinUi.Play("idle", WrapMode.Loop, true, 0.2f, 1f, 0f);
            }
        }
    }

    /// <summary>
    /// Undoes OnUIResLoaded and the model loaders: closes the role camera, unloads the pet skin
    /// through its manager and destroys the role skin. Nulling the fields makes the drag handlers
    /// skip any later drags.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.CloseCamera(CameraType.UIRole);
        }
        if (m_petSkinUi != null)
        {
            UniScene.EntitySkinManager.Instance.UnLoad(m_petSkinUi);
            m_petSkinUi = null;
        }
        if (m_roleSkinUi != null)
        {
            m_roleSkinUi.Destroy();
            m_roleSkinUi = null;
        }
    }
}
