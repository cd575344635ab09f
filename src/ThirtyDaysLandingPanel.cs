/*
 * Builds a full-screen panel for a thirty-day login reward table and previews the selected reward
 * as a 3D model. OnUIResLoaded reads the player's sex, career, level and login-day count, loads
 * the background textures and calls InitDailyList. InitDailyList builds one row per config entry,
 * with unclaimed rows first, and marks each row's claim button from ThirtyDaysLandingManager's
 * claimed id. Selecting a row routes through OnClick_Tab to UpdatePanel, which swaps a banner
 * texture, and to UpdateWingModel, which replaces the previewed model. The skin-change callbacks
 * then parent and place that model under m_Model, and OnPreDestroy releases the camera and the
 * models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

public class ThirtyDaysLandingPanel:MaximizeBasePanel
{
    /// <summary>
    /// Reuses the instance that FindUISceneByType returns and reactivates it; a new scene is opened
    /// from the resource path only when none is found.
    /// </summary>
    public static ThirtyDaysLandingPanel Open()
    {
        ThirtyDaysLandingPanel panel = Common.UIManager.Instance.FindUISceneByType<ThirtyDaysLandingPanel>(true);

        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<ThirtyDaysLandingPanel>("UI/Panel/ThirtyDaysLandingPanel/ThirtyDaysLandingPanel", true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }

        return panel;
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.TYPE_MAXIMIZE; }
    }

    #region Var
    /// <summary>
    /// Every config row in the order GetAll returns them; InitDailyList reorders a copy and leaves
    /// this array unchanged.
    /// </summary>
    Database.Cfgthirty_day_login_gift[] m_thirty_day_List;

    int m_sex;
    int m_Career;
    int m_Level;
    /// <summary>
    /// Filled in OnUIResLoaded from the GST_LOGIN_DAYS server setting and compared with vo.value
    /// for type-2 goals.
    /// </summary>
    uint m_loginDays = 0;
    Vector3 m_ModelPos = Vector3.zero;
    Vector3 m_wingModelAngles = new Vector3(-37,90,-0);

    /// <summary>
    /// After UpdateWingModel runs, at most one of m_skinUi and m_playerSkin is set, because it
    /// clears both before one Display method builds a new model.
    /// </summary>
    private UniScene.EntitySkin m_skinUi;

    private PlayerSkinUI m_playerSkin;
    private Transform m_Model;
    private Transform m_ModelParent;
    private GameObject m_close;
    private GameObject m_drag;
    private Transform m_model;
    /// <summary>
    /// The row whose config drives the preview. It is null until the first selection, and
    /// InitDailyList auto-selects a row only while it is still null.
    /// </summary>
    private GameObject m_curSelect;
    /// <summary>
    /// Kept so OnSkinNPCChange can read modelUIScale once the NPC mesh arrives.
    /// </summary>
    private Database.Cfgnpc cfgNPC;
    #endregion

    /// <summary>
    /// Looped by every preview type: monster, pet, NPC and both player-skin displays.
    /// </summary>
    const string m_wingModelAniName = "idle";
    /// <summary>
    /// Vertical spacing between rows: row index 2 sits at y = -280.
    /// </summary>
    private float m_itemHeight = 140;
    /// <summary>
    /// Cap on icons per row, shared by the main rewards and the extra rewards.
    /// </summary>
    const int m_itemListMaxCount = 5;

    string m_bg0Path = "Textures/UI/ThirtyDay_Bg_0";
    string m_bg1Path = "Textures/UI/ThirtyDay_Bg_1";
    string m_bg2Path = "Textures/UI/ThirtyDay_Bg_2";
    /// <summary>
    /// Folder prefix only; UpdatePanel appends the row's text field to it to get the Bg3 texture
    /// path.
    /// </summary>
    string m_bg3Path = "Textures/UI/";
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_Model = m_panelOffset.FindChild("Anchor/Offset/Modelgr/Model");
        m_close = m_panelOffset.FindChild("Anchor/Offset/UITop/Close").gameObject;
        UIEventListener.Get(m_close).onClick += Close;
        // These values must be read before InitDailyList, which uses them to filter rewards and
        // decide whether a row is claimable.
        m_sex = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);
        m_Career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        m_Level = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);

        uint outData = 0;
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)(GameSettingType.GST_LOGIN_DAYS), out outData);
        m_loginDays = outData;

        m_thirty_day_List = Database.Cfgthirty_day_login_gift.GetAll();
        //Camera
        Common.UIManager.Instance.OpenCamera(Common.CameraType.THIRTYDAY_CAMERA);

        #region Background
        LoadTexture(NGUITools.FindChildComponent<UITexture>(m_panelOffset, "Anchor/Offset/Content/Bg"), m_bg0Path);
        LoadTexture(NGUITools.FindChildComponent<UITexture>(m_panelOffset, "Anchor/Offset/UITop/Bg1"), m_bg1Path);
        LoadTexture(NGUITools.FindChildComponent<UITexture>(m_panelOffset, "Anchor/Offset/UITop/Bg2"), m_bg2Path);
        #endregion

        InitDailyList();
    }

    void InitPos()
    {
        m_ModelPos = Common.CommonHelper.UIHelps.GetPositionFromUICameraTo3DCamera(m_Model.position);
    }

    /// <summary>
    /// Loads asynchronously. By the time the callback runs, the panel may be gone; Unity's
    /// overloaded null check on this detects a destroyed panel, and then the loaded texture is
    /// unloaded rather than kept.
    /// </summary>
    void LoadTexture(UITexture tex, string path)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D texture = retObject as Texture2D;

            if (this != null)
            {
                UITexture texEffect = tex;
                if (texEffect != null && texture != null)
                {
                    texEffect.mainTexture = texture;
                }
                // Runs even when tex was null, as long as the panel still exists.
                AddDynaUsedTextures(texture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture);
            }
        });
    }

    void Update()
    {
        // Advances the player-skin preview each frame from this MonoBehaviour's Update.
        if (m_playerSkin != null)
        {
            m_playerSkin.Update();
        }
    }
    /// <summary>
    /// Clears the previous preview first, then collects the model ids from tdl.model that apply to
    /// this player. Each model entry is a pair. For rewardstype 1 the pair is keyed by career and
    /// falls back to the career group; for rewardstype 2 it is keyed by sex. Any other rewardstype
    /// uses the first value of the first entry.
    /// </summary>
    void UpdateWingModel(Database.Cfgthirty_day_login_gift tdl)
    {
        if (tdl == null)  return;
        if (m_skinUi != null)
        {
            EntitySkinManager.Instance.UnLoad(m_skinUi);
            m_skinUi = null;
        }

        if (m_playerSkin != null)
        {
            m_playerSkin.Destroy();
            m_playerSkin = null;
        }

        if (m_model != null)
        {
            m_model.parent = null;
            GameAssetsLoader.Unload(ref m_model);
        }

        int id = 0;
        List<int> fmids = new List<int>();
        if ( tdl.rewardstype == 1 )
        {
            for (id = 0; id < tdl.model.Length; ++id)
            {
                if (tdl.model[id][0] == m_Career)
                {
                    fmids.Add(tdl.model[id][1]);
                }
            }

            // Fallback match on career group. Career 203 gives ctype 2, so entries keyed 201 or
            // 205 both match.
            if (fmids.Count == 0)
            {
                int ctype = m_Career / 100;
                for (id = 0; id < tdl.model.Length; ++id)
                {
                    if (tdl.model[id][0]/100 == ctype)
                    {
                        fmids.Add(tdl.model[id][1]);
                    }
                }
            }
        }
        else if (tdl.rewardstype == 2)
        {
            for (id = 0; id < tdl.model.Length; ++id)
            {
                if (tdl.model[id][0] == m_sex )
                {
                    fmids.Add(tdl.model[id][1]);
                }
            }
        }
        else
        {
            fmids.Add(tdl.model[0][0]);
        }

        // EQUIP and FASHION go ahead even with an empty list, since their display methods loop
        // over it. PET, NPC and monster read fmids[0], so this return keeps them from indexing an
        // empty list.
        if (fmids.Count == 0 && tdl.modelType != (int)DisplayType.EQUIP && tdl.modelType != (int)DisplayType.FASHION)
            return;
        if (tdl.modelType == (int)DisplayType.EQUIP)
        {
            DisplayEquipModel(fmids);
        }
        else if( tdl.modelType == (int)DisplayType.PET )
        {
            DisplayPetMode(fmids[0]);
        }
        else if (tdl.modelType == (int)DisplayType.NPC)
        {
            DisplayNpcModel(fmids[0]);
        }
        else if (tdl.modelType == (int)DisplayType.FASHION)
        {
            DisplayFashionModel(fmids);
        }
        else
        {
            // Any modelType not named above is treated as a monster id.
            InitMonsterModel(fmids[0]);
        }
    }
    #region staticfunc
    /// <summary>
    /// Hides the current model when the panel is inserted into the list and schedules a
    /// re-placement. OnRemoveFormList undoes the hiding.
    /// </summary>
    public override void OnInsertToList()
    {
        base.OnInsertToList();
        
        if (m_skinUi != null)
        {
            m_skinUi.hideTransform = true;
            StartCoroutine(DelaySetEntitySkinPos());
        }        
        
        if (m_playerSkin != null)
            m_playerSkin.hideUIModel = true;
    }

    public override void OnRemoveFormList()
    {
        base.OnRemoveFormList();

        if (m_skinUi != null)
        {
            m_skinUi.hideTransform = false;
            StartCoroutine(DelaySetEntitySkinPos());
        }        
        
        if (m_playerSkin != null)
            m_playerSkin.hideUIModel = false;
    }

    /// <summary>
    /// Builds or refreshes the rows. Existing children of ChangeButton are reused by position and
    /// extra rows are cloned from the clone template, so calling this again, as CheckTabBtnRedPoint
    /// does, rewrites the rows in place.
    /// </summary>
    void InitDailyList()
    {
        if (m_thirty_day_List == null)
            return;

        Transform prefabt = m_panelOffset.FindChild("Anchor/Offset/clone");
        Transform root = m_panelOffset.FindChild("Anchor/Offset/ChangeButton");
        if (root == null || prefabt == null)
            return;

        BoxCollider box = prefabt.GetComponent<BoxCollider>();

        int index = 0;

        // Unclaimed entries (id above the claimed id) come first, then claimed ones, each group in
        // table order. With claimed id 3 and ids 1 to 5, the order is 4, 5, 1, 2, 3.
        List<Database.Cfgthirty_day_login_gift> sortList = new List<Database.Cfgthirty_day_login_gift>();
        for (index = 0; index < m_thirty_day_List.Length; index++)
        {
            //unreward
            if (Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward < m_thirty_day_List[index].id )
            {
                sortList.Add(m_thirty_day_List[index]);
            }
        }
        for (index = 0; index < m_thirty_day_List.Length; index++)
        {
            if (Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward >= m_thirty_day_List[index].id)
            {
                sortList.Add(m_thirty_day_List[index]);
            }
        }

        for (index = 0; index < sortList.Count; index++)
        {
            GameObject listItem = null;
            if (index < root.childCount)
            {
                listItem = root.GetChild(index).gameObject;
            }
            else
            {
                listItem = NGUITools.AddChild(root.gameObject, prefabt.gameObject);
            }

            Database.Cfgthirty_day_login_gift vo = sortList[index];
            // The row is named after its config id, not its display position.
            listItem.name = "" + vo.id;

            listItem.transform.localPosition = new Vector3(0.0f, -index * m_itemHeight, 0f);

            listItem.SetActive(true);

            UILabel labType = listItem.transform.Find("Label_1").GetComponent<UILabel>();
            Transform btnLayout = listItem.transform.Find("RewardButton");
            Transform btnGet = btnLayout.Find("Get");
            Transform btnGeted = btnLayout.Find("Geted");
            Transform btnNoGet = btnLayout.Find("noGet");
           
            // Three states. A claimed row shows Geted. The next id, or the first row when nothing
            // is claimed yet, shows Get if its goal is met and noGet otherwise. Any later row
            // shows noGet.
            if (Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward >= vo.id)
            {
                btnGet.gameObject.SetActive(false);
                btnGeted.gameObject.SetActive(true);
                btnNoGet.gameObject.SetActive(false);

                if (vo.type == 1)
                    labType.text = "[805A40]" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_level), vo.value);
                else
                    labType.text = "[805A40]" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_login), vo.value);
                
            }
            else if ((Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward + 1) == vo.id || (Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward == 0 && index == 0))
            {
                // Type 2 goals compare login days and type 1 goals compare level, each against
                // vo.value. For example, with level 30 and a type-1 value of 25, Get is shown.
                if ((vo.type == 2 && (long)m_loginDays >= vo.value) || (vo.type == 1 && m_Level >= vo.value))
                {
                    btnGet.gameObject.SetActive(true);
                    btnGeted.gameObject.SetActive(false);
                    btnNoGet.gameObject.SetActive(false);
                }
                else
                {
                    btnGet.gameObject.SetActive(false);
                    btnGeted.gameObject.SetActive(false);
                    btnNoGet.gameObject.SetActive(true);
                }

                // Unclaimed rows wrap the goal value in an extra NGUI color tag, closed by [-];
                // claimed rows show it plain.
                if (vo.type == 1)
                    labType.text = "[805A40]" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_level), "[FF6A00]" + vo.value + "[-]");
                else
                    labType.text = "[805A40]" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_login), "[FF6A00]" + vo.value + "[-]");
            }
            else
            {
                btnGet.gameObject.SetActive(false);
                btnGeted.gameObject.SetActive(false);
                btnNoGet.gameObject.SetActive(true);

                if (vo.type == 1)
                    labType.text = "[805A40]" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_level), "[FF6A00]" + vo.value + "[-]");
                else
                    labType.text = "[805A40]" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_login), "[FF6A00]" + vo.value + "[-]");
            }

            // The claim handler reads the row's config back from this parameter.
            UIEventListener.Get(btnGet.gameObject).parameter = vo;
            UIEventListener.Get(btnGet.gameObject).onClick = btn_CheckButtonHandler;

            Transform rewardRoot = listItem.transform.Find("Icon");

            int showItemCnt = 0;
            // DestroyImmediate is what lets this loop end: childCount drops at once, whereas a
            // deferred Destroy would leave the child counted and loop forever.
            while (rewardRoot.childCount > 0)
            {
                UnityEngine.Object.DestroyImmediate(rewardRoot.GetChild(0).gameObject);
            }
            /*每一个奖励 */
            if ( vo.rewardstype == 1 )//role
            {
                // Role rewards keep only entries whose first value is in the same hundreds group
                // as the career; the second value is an equipment id.
                int rtype = m_Career / 100;
                for (int i = 0; i < vo.rewards.Length; i++)
                {
                    if (showItemCnt >= m_itemListMaxCount)
                        break;

                    Transform itemCtn = rewardRoot.transform.FindChild(showItemCnt.ToString());
                    if (vo.rewards[i][0] / 100 != rtype)
                        continue;

                    Database.Cfgequipment equip = Database.Cfgequipment.Get(vo.rewards[i][1]);
                    GameObject equipItem = ItemSet.SetEquip(rewardRoot.gameObject, equip.ID, true, false, equip.QualityType);
                    Common.UnityUtils.RequireComponent<UIDragScrollView>(equipItem);
                    
                    showItemCnt++;
                }
            }
            else if (vo.rewardstype == 2)//sex
            {
                // Sex rewards keep entries whose first value equals m_sex and show the second
                // value as an item with count 1.
                for (int i = 0; i < vo.rewards.Length; i++)
                {
                    if (showItemCnt >= m_itemListMaxCount)
                        break;

                    Transform itemCtn = rewardRoot.transform.FindChild(showItemCnt.ToString());
                    if (vo.rewards[i][0] != m_sex)
                        continue;                    
                    
                    showRewardItemList(rewardRoot.transform, vo.rewards[i][1], 1);
                    showItemCnt++;
                }    
            }
            else //common
            {
                // Common rewards are item id and count pairs; entries shorter than two values are
                // skipped and do not use up a slot.
                for (int i = 0; i < vo.rewards.Length; i++)
                {
                    if (showItemCnt >= m_itemListMaxCount)
                        break;

                    Transform itemCtn = rewardRoot.transform.FindChild(showItemCnt.ToString());
                    if (vo.rewards[i].Length < 2)
                        continue;
                    showRewardItemList(rewardRoot.transform, vo.rewards[i][0], vo.rewards[i][1]);
                    showItemCnt++;
                }
            }
            /*额外奖励 */
            for (int i = 0; i < vo.extra_rewards.Length; i++)
            {
                if (showItemCnt >= m_itemListMaxCount)
                    break;

                Transform itemCtn = rewardRoot.transform.FindChild(showItemCnt.ToString());
                showRewardItemList(rewardRoot.transform, vo.extra_rewards[i][0], vo.extra_rewards[i][1]);
                showItemCnt++;
            }

            // Lays the newly added icons out in the grid.
            rewardRoot.GetComponent<UIGrid>().Reposition();

            UIEventListener listener = UIEventListener.Get(listItem);
            listener.onClick = OnClick_Tab;
            listener.parameter = vo;

            // Only the first matching row in display order is selected; OnClick_Tab sets
            // m_curSelect, which stops the later rows. The middle branch covers the case where
            // every row is claimed: the last row in the list whose id equals the claimed id.
            if (m_curSelect == null)
            {
                if (Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward == 0 && index == 0)
                {
                    listItem.GetComponent<UIToggle>().value = true;
                    OnClick_Tab(listItem);
                }
                else if (index >= m_thirty_day_List.Length - 1 && vo.id == Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward)
                {
                    listItem.GetComponent<UIToggle>().value = true;
                    OnClick_Tab(listItem);
                }
                else if((Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward + 1) == vo.id)
                {
                    listItem.GetComponent<UIToggle>().value = true;
                    OnClick_Tab(listItem);
                }
            }
        }
    }

    /// <summary>
    /// Ignores a second click on the row already selected. Otherwise it swaps the banner and the
    /// model for the clicked row's config.
    /// </summary>
    void OnClick_Tab(GameObject go)
    {
        if (go == m_curSelect)
            return;

        UIEventListener ele = go.GetComponent<UIEventListener>();
        
        Database.Cfgthirty_day_login_gift sc = (Database.Cfgthirty_day_login_gift)ele.parameter;

        UpdatePanel(sc, go.transform != null);
        UpdateWingModel(sc);
        m_curSelect = go;
    }

    
    /// <summary>
    /// Sends the claim request with the config id narrowed to ushort, then refreshes the banner and
    /// model for that row. It does not change the row's buttons or m_curSelect; the list shows a
    /// new claim only when InitDailyList runs again.
    /// </summary>
    void btn_CheckButtonHandler(GameObject go)
    {
        Database.Cfgthirty_day_login_gift sc = (Database.Cfgthirty_day_login_gift)go.GetComponent<UIEventListener>().parameter;

        Network.Messages.U2GS_ThirtyDayLoginGift_Request msg = new Network.Messages.U2GS_ThirtyDayLoginGift_Request();

        msg.m_id =(ushort)sc.id;

        Network.Networker.Instance.SendMessage(msg);
        UpdatePanel(sc, go.transform != null);
        UpdateWingModel(sc);
    }

    /// <summary>
    /// isLoadMode is not read here; the banner path is the folder prefix plus the config's text
    /// value.
    /// </summary>
    void UpdatePanel(Database.Cfgthirty_day_login_gift lg, bool isLoadMode = true)
    {
        if (lg == null) return;
        LoadTexture(NGUITools.FindChildComponent<UITexture>(m_panelOffset, "Anchor/Offset/UITop/Bg3"), m_bg3Path + lg.text);
    }

    /// <summary>
    /// Sets the banner from the config whose id equals the claimed id, when that lookup finds one,
    /// then rebuilds every row against the current claimed id and level.
    /// </summary>
    public void CheckTabBtnRedPoint()
    {
        Database.Cfgthirty_day_login_gift sc =Database.Cfgthirty_day_login_gift.Get((int)Singleton<ThirtyDaysLandingManager>.Instance.m_ThisrtyDayalreadyReward);
        if (sc != null)
        {
            UpdatePanel(sc, false);
        }

        InitDailyList();
    }

    /// <summary>
    /// Only ids below 30000 that Cfgitem.GetFromDict finds produce an icon; any other id returns
    /// without adding one, though the caller still counts the slot. The added collider and
    /// UIDragScrollView let the icon take input and drag the list.
    /// </summary>
    void showRewardItemList(Transform parent, int itemID, int num)
    {
        Database.Cfgitem itemInfo = null;
        GameObject gb = null;
        Goods.ItemInfo info = new Goods.ItemInfo();
        info.m_id = (uint)itemID;
        info.isBind = true;
        info.m_count = (uint)num;
        bool isEquip = itemID < 30000;
        if (isEquip)
        {
            itemInfo = Database.Cfgitem.GetFromDict(itemID);
        }
        if (isEquip && itemInfo != null)
        {
            gb=ItemSet.SetTipsItem(parent.gameObject, itemInfo.id, (uint)num,true,true);
        }

        if (itemInfo == null)  return;
        gb.gameObject.name = itemID.ToString();
        gb.transform.localScale = Vector3.one;
        BoxCollider collider = gb.AddComponent<BoxCollider>();

        collider.size = new Vector3(100, 100, 0);
        Common.UnityUtils.RequireComponent<UIDragScrollView>(gb.gameObject);
    }


	void OnSelected(GameObject go)
	{
		if (go != null)
		{
            int nLink = (int)Common.UICustomDataHolder.Get(go).data;
			if (nLink > 0)
			{
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(nLink, go);
			}
		}
	}
    /// <summary>
    /// The skin is created from the NPC id; the body mesh path comes from the NPC config, and
    /// OnSkinNPCChange places it once it changes.
    /// </summary>
    private void DisplayNpcModel(int modelid)
    {
        m_skinUi = UniScene.EntitySkinManager.Instance.NewEntitySkin<UniScene.EntitySkin>(modelid, LayerUtils.UIRole, false);
        cfgNPC = Database.Cfgnpc.Get(modelid);
        if (m_skinUi != null && cfgNPC != null)
        {
            m_skinUi.SetChangeCallback(OnSkinNPCChange);
            m_skinUi.SetSkinPath(SkinComponentsType.Body, cfgNPC.modelPath);
        }
    }

    /// <summary>
    /// Unloads any existing skin first. A pet id with no config leaves m_skinUi null.
    /// </summary>
    private void DisplayPetMode(int modelid)
    {
        if (m_skinUi != null)
        {
            EntitySkinManager.Instance.UnLoad(m_skinUi);
            m_skinUi = null;
        }

        Database.Cfgpet petInfo = Database.Cfgpet.Get(modelid);
        if (petInfo != null)
        {
            m_skinUi = UniScene.EntitySkinManager.Instance.NewEntitySkin<UniScene.EntitySkin>(modelid, LayerUtils.UIRole, false);
            if (m_skinUi != null)
            {
                m_skinUi.SetChangeCallback(OnSkinPetChange);
                m_skinUi.SetSkinPath(SkinComponentsType.Body, petInfo.modelPath);
            }
        }
    }

    /// <summary>
    /// An id of 0 is ignored. The skin itself is created with id 0, and the monster config supplies
    /// only the body path.
    /// </summary>
    private void InitMonsterModel(int monsterID)
    {
        if (monsterID == 0)
        {
            return;
        }
        
        Database.Cfgmonster monsterInfo = Database.Cfgmonster.Get(monsterID);

        if (monsterInfo != null)
        {
            if (m_skinUi != null)
            {
                EntitySkinManager.Instance.UnLoad(m_skinUi);
                m_skinUi = null;
            }
            m_Model.localScale = Vector3.one;
          
            m_skinUi = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(0, LayerUtils.UIRole);
            m_skinUi.SetChangeCallback(OnSkinMonsterChange);
            m_skinUi.SetSkinPath(SkinComponentsType.Body, monsterInfo.modelPath);
   
        }
    }

    /// <summary>
    /// Builds the player's own character with no weapon or clothes, dresses it with the fashion
    /// ids, and attaches it under m_Model only if the skin root exists.
    /// </summary>
    void DisplayFashionModel(List<int> FashionID)
    {
        RolePropertyComponent rp = LPersistentData.props;

        m_playerSkin = new PlayerSkinUI((rp.GetBaseProp<int>(RolebaseAttribute.Race)),
            (rp.GetBaseProp<int>(RolebaseAttribute.Sex)),
            rp.GetBaseProp<int>(RolebaseAttribute.Career),
            rp.GetBaseProp<int>(RolebaseAttribute.BaseHeadID), 
            0,
            0, 
            0, 
            LayerUtils.UIRole,
            "skillcast1");

        m_playerSkin.SetFashion(FashionID);
    
        if (m_playerSkin != null && m_playerSkin.skin.root != null)
        {
            m_playerSkin.Play(m_wingModelAniName, WrapMode.Loop);
            
            m_playerSkin.SetModelParent(m_Model.gameObject, m_drag, new Vector3(10, 180, 0), 450);
        }
    }
    /// <summary>
    /// The last weapon and the last breastplate found in the list win; ids of other types or with
    /// no config are ignored, and an unmatched slot stays 0.
    /// </summary>
    void DisplayEquipModel(List<int> equipId)
    {
        // Init Clothes
        int weaponID = 0, clothesID = 0; 

        for (int i = 0; i < equipId.Count; i++)
        {
            int equipID = equipId[i];
            Database.Cfgequipment equipInfo=Database.Cfgequipment.GetFromDict(equipID);
            if(equipInfo!=null)
            {
            EquipmentDefine.EquipmentType type=(EquipmentDefine.EquipmentType)equipInfo.Type;     
            switch (type)
            {
                case EquipmentDefine.EquipmentType.Weapon:
                    weaponID = equipID;
                    break;
                case EquipmentDefine.EquipmentType.Breastplate:
                    clothesID = equipID;
                    break;
                default:
                    break;
                }
            }
        }

        RolePropertyComponent rp = LPersistentData.props;

        m_playerSkin = new PlayerSkinUI((rp.GetBaseProp<int>(RolebaseAttribute.Race)), 
            (rp.GetBaseProp<int>(RolebaseAttribute.Sex)), 
            rp.GetBaseProp<int>(RolebaseAttribute.Career), 
            rp.GetBaseProp<int>(RolebaseAttribute.BaseHeadID),
            weaponID,
            clothesID, 
            0, 
            LayerUtils.UIRole, 
            "skillcast1");
    
        if (m_playerSkin != null && m_playerSkin.skin.root != null)
        {
            m_playerSkin.Play(m_wingModelAniName, WrapMode.Loop);

            m_playerSkin.SetModelParent(m_Model.gameObject, m_drag, new Vector3(10, 180, 0), 450);
        }       
    }


	/// <summary>
	/// Runs on every skin change without filtering by type. It scales the model by 260, turns it to
	/// face the camera, and places it by the CharacterController height so its size fits the UI.
	/// </summary>
	void OnSkinMonsterChange(int type, object param)
	{
		if (m_skinUi != null && m_skinUi.body != null)
		{
			m_skinUi.root.parent = m_Model;
			m_skinUi.root.localScale = new Vector3(260f, 260f, 260f);
            m_skinUi.root.localRotation = Quaternion.Euler(0f, 180f, 0);
            float height =m_skinUi.body.gameObject.GetComponent<CharacterController>().height;
            m_skinUi.root.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_Model.position, height);

			m_skinUi.Play(m_wingModelAniName, WrapMode.Loop);
            if (m_skinUi.mainAnimationPlayer != null)
            {
                // With BasedOnRenderers, the animation is evaluated only while its renderers are
                // visible.
                m_skinUi.mainAnimationPlayer.cullingType = AnimationCullingType.BasedOnRenderers;
            }
		}
	}    

	/// <summary>
	/// Falls back to a height of 9 when there is no body. The 0.2 upward offset matches the one in
	/// OnSkinNPCChange. Callers must make sure m_skinUi is set.
	/// </summary>
	void SetEntityPos()
	{
		float height = 9f;
		if (m_skinUi.body != null)
		{
			height = m_skinUi.body.height;
		}
		
		m_skinUi.root.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_Model.position + new Vector3(0, 0.2f, 0), height);
	}

    void OnSkinPetChange(int type, object param)
    {
            UniScene.SkinComponentsType part = (UniScene.SkinComponentsType)param;
            // Acts only once the Body component has changed or its mesh has loaded. Earlier
            // callbacks for other parts are ignored, so the body transform exists when it is
            // reset.
            if ((type == UniScene.EntitySkinType.EST_CHANGE_COMPONENT || type == UniScene.EntitySkinType.EST_MESH_LOADED )&& part == UniScene.SkinComponentsType.Body)
            {
                (m_skinUi.body).transform.localScale = Vector3.one;
                (m_skinUi.body).transform.localPosition = Vector3.zero;
                
                m_skinUi.root.parent = m_Model;
                m_skinUi.root.localScale = Vector3.one *370f;
                m_skinUi.root.localRotation = Quaternion.Euler(0f, -140f, 0);

                SetEntityPos();

                m_skinUi.Play(m_wingModelAniName, WrapMode.Loop);
            }
    }

    void OnSkinNPCChange(int type, object param)
    {
        if (cfgNPC != null)
        {
            if (m_skinUi != null && m_skinUi.body != null)
            {
                Transform ttT = m_skinUi.root;
                ttT.parent = m_Model;
                ttT.localPosition = Vector3.zero;
                ttT.localRotation = Quaternion.Euler(5f, 160f, 0);
                // The NPC's own config scale replaces the fixed scales used for pets and monsters.
                // The local position zeroed above is then overwritten by the height-adjusted world
                // position.
                ttT.localScale = Vector3.one * (float)cfgNPC.modelUIScale;

                m_skinUi.root.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(m_Model.position + new Vector3(0, 0.2f, 0), m_skinUi.body.height);
                m_skinUi.Play(m_wingModelAniName, WrapMode.Loop);
            }
        }
    }

	/// <summary>
	/// Waits two fixed-update steps before re-placing the model after the hide flag changes.
	/// </summary>
	IEnumerator DelaySetEntitySkinPos()
	{
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();

		SetEntityPos();
	}
    #endregion

    private void Close(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this);
    }

    /// <summary>
    /// Releases the camera opened in OnUIResLoaded and any model still loaded, whichever preview
    /// type is active.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (Common.UIManager.Instance != null)
            Common.UIManager.Instance.CloseCamera(Common.CameraType.THIRTYDAY_CAMERA);

        if (m_model != null)
        {
            m_model.parent = null;
            GameAssetsLoader.Unload(ref m_model);
        }
        
        if (m_skinUi != null)
        {
            UniScene.EntitySkinManager.Instance.UnLoad(m_skinUi);
            m_skinUi = null;
        }

        if (m_playerSkin != null)
        {
            m_playerSkin.Destroy();
            m_playerSkin = null;
        }
    }
}
