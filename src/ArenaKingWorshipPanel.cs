/*
 * Shows up to five arena kings as cards, each with a name, a worship count, a 3D model and a
 * worship button. Open hides a caller-supplied transform and keeps it in a static field, and
 * OnPreDestroy shows that transform again. OnUIResLoaded clones a card template into slots Card1
 * to Card5. It then fills them from ArenaPanelManager's cached king list and subscribes to the
 * manager's king-list, worship-count and model-update callbacks, which OnPreDestroy removes.
 * Clicking a button sends a worship request and asks for the king list again after 0.2 seconds.
 */
using Common;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;

public class ArenaKingWorshipPanel : MaximizeBasePanel
{
    /// <summary>
    /// Static, so it is shared by every instance; it holds the transform that is hidden while the
    /// panel is open.
    /// </summary>
    public static Transform Parent;

    private GameObject m_cardClone;
    /// <summary>
    /// Index i holds slot Card(i+1). InitData renames each card to its king's role ID, and
    /// ReSetPlayerModel finds cards by that name.
    /// </summary>
    private Transform[] m_cards;//5个王者
    /// <summary>
    /// Parallel to m_cards by index. Entries may be null when no model could be built, and the list
    /// is shorter than five when fewer kings arrived.
    /// </summary>
    private List<PlayerSkinUI> m_playerSkins;
    private UITexture m_BG;
    /// <summary>
    /// Format text filled with a king's worship times as its only argument.
    /// </summary>
    private string mobai;

    /// <summary>
    /// Reuses an existing instance by reactivating it, or else opens the panel from its prefab
    /// path. The parent is hidden unconditionally, so callers must pass a non-null transform.
    /// </summary>
    public static ArenaKingWorshipPanel Open(Transform parent)
    {
        ArenaKingWorshipPanel panel = UIManager.Instance.FindUISceneByType<ArenaKingWorshipPanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ArenaKingWorshipPanel>("UI/Panel/ArenaPanel/KingWorshipPanel", true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        Parent = parent;
        Parent.gameObject.SetActive(false);
        return panel;
    }

    public static void Close()
    {
        ArenaKingWorshipPanel panel = UIManager.Instance.FindUISceneByType<ArenaKingWorshipPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        mobai = Locale.TextManager.GetText_S(Locale.TextDef.common_Arena_KingWorshipedcount);

        m_cardClone = m_panelOffset.Find("CardClone").gameObject;
        m_BG = m_panelOffset.Find("Texture").GetComponent<UITexture>();
        _LoadTexture(m_BG, "Textures/UI/Base_Bg_43");

        // The five slots are fixed; the loop index 1..5 builds the names Card1..Card5, and each
        // clone is parented under its slot and reset there.
        m_cards = new Transform[5];
        m_playerSkins = new List<PlayerSkinUI>();
        string card = "Card";
        for (int i = 1; i <= 5; i++)
        {
            string cardtemp = card + i;
            GameObject clone = Instantiate(m_cardClone) as GameObject;
            clone.transform.parent = m_panelOffset.Find(cardtemp);
            Common.UnityUtils.Reset(clone.transform);
            m_cards[i - 1] = clone.transform;
            UISprite honour = m_cards[i - 1].Find("Honour").GetComponent<UISprite>();
            // Rank i maps to sprite Rank_(i-1); for example, slot 3 gets "Rank_2".
            switch ((HonourRank)i)
            {
                case HonourRank.Rank1:
                    honour.spriteName = "Rank_0";
                    break;
                case HonourRank.Rank2:
                    honour.spriteName = "Rank_1";
                    break;
                case HonourRank.Rank3:
                    honour.spriteName = "Rank_2";
                    break;
                case HonourRank.Rank4:
                    honour.spriteName = "Rank_3";
                    break;
                case HonourRank.Rank5:
                    honour.spriteName = "Rank_4";
                    break;
            }
        }

        // Cards exist by this point, so the handlers subscribed below can index m_cards; a list
        // that is already cached is shown at once, and later lists arrive through the callback.
        if (Singleton<ArenaPanelManager>.Instance.kingList != null)
        {
            InitData(Singleton<ArenaPanelManager>.Instance.kingList);
        }
        Singleton<ArenaPanelManager>.Instance.kingsInfoCallBack += InitData;
        Singleton<ArenaPanelManager>.Instance.kingWorshipCountChanged += KingWorshipCountChanged;
        Singleton<ArenaPanelManager>.Instance.updatePlayerModel += ReSetPlayerModel;
    }

    private enum HonourRank
    {
        Rank1 = 1,
        Rank2,
        Rank3,
        Rank4,
        Rank5,
        /// <summary>
        /// Count is an alias of Rank5, so it equals 5.
        /// </summary>
        Count = Rank5,
    }

    /// <summary>
    /// Destroys and clears the old skins first so that new skins line up with card indices. When
    /// the list holds fewer than five kings it returns early, and later cards keep whatever they
    /// showed before.
    /// </summary>
    private void InitData(List<ArenaPanelManager.KingInfo> list)
    {
        for (int i = 0; i < m_playerSkins.Count; i++)
        {
            if (m_playerSkins[i] != null)
            {
                m_playerSkins[i].Destroy();
            }
        }
        m_playerSkins.Clear();
        for (int i = 0; i < 5; i++)
        {
            if (i >= list.Count)
            {
                return;
            }
            KingRole _kingRole = list[i].baseInfo;
            // A role ID that the manager does not recognise as a player is treated as a monster
            // and gets a generated name and a config-based model.
            bool isMonster = !Singleton<ArenaPanelManager>.Instance.CheckRoleIDIsPlayer(_kingRole.m_roleID);
            m_cards[i].name = _kingRole.m_roleID.ToString();
            UILabel roleName = m_cards[i].Find("Name").GetComponent<UILabel>();
            if (isMonster)
            {
                // The name is cached in PlayerPrefs under "ranksort_roleID"; rank 2 with role 1001
                // gives "2_1001". The same monster in the same rank therefore keeps its name
                // across sessions. Writing the name into the list's KingRole also lets RandName's
                // duplicate check see it.
                string localString = _kingRole.m_ranksort + "_" + _kingRole.m_roleID;
                if (!string.IsNullOrEmpty(PlayerPrefs.GetString(localString)))
                {
                    _kingRole.m_roleName = PlayerPrefs.GetString(localString);
                }
                else
                {
                    _kingRole.m_roleName = RandName((int)_kingRole.m_roleID, localString);
                }
            }
            roleName.text = _kingRole.m_roleName;
            UILabel worshipCount = m_cards[i].Find("KingWorshipCount").GetComponent<UILabel>();
            worshipCount.text = string.Format(mobai, _kingRole.m_worshipTimes);
            GameObject parent = m_cards[i].Find("Model").gameObject;
            PlayerSkinUI skin = null;
            if (isMonster)
            {
                skin = InitMonsterModel((int)_kingRole.m_roleID);
            }
            else
            {
                // A player without modelInfo gets a null skin, and null is still added below so
                // that indices stay aligned.
                if (list[i].modelInfo != null)
                {
                    skin = InitPlayerModel(list[i].modelInfo);
                    skin.SetFashion(list[i].modelInfo.m_fashionIDs);
                }
            }
            // The model is turned 180 degrees on Y to face the camera side.
            if (skin != null) skin.SetModelParent(parent, parent, new Vector3(0, 180, 0), 360);
            m_playerSkins.Add(skin);
            UIEventListener listener = UIEventListener.Get(m_cards[i].Find("Button").gameObject);
            // The click handler is attached only while kingWorshipCount is 0; otherwise the button
            // is just tinted grey.
            if (Singleton<ArenaPanelManager>.Instance.kingWorshipCount == 0)
            {
                listener.parameter = _kingRole;
                listener.onClick = OnClick_Worship;
            }
            else
            {
                m_cards[i].Find("Button").GetComponent<UISprite>().color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Draws two random rows; Random.Range with ints excludes its upper bound, giving rows
    /// 1..rowCount-1. It takes the surname from the first row and a boy or girl given name from the
    /// second by the monster's sex. If the result equals a current king's name, it recurses to draw
    /// again. It stays empty when either row is missing.
    /// </summary>
    string RandName(int monsterID, string localString)
    {
        string season = "";

        int nFixingName = UnityEngine.Random.Range(1, Database.Cfgrndname.rowCount);
        Database.Cfgrndname cfgFixingName = Database.Cfgrndname.Get(nFixingName);
        nFixingName = UnityEngine.Random.Range(1, Database.Cfgrndname.rowCount);
        Database.Cfgrndname cfgRandomName = Database.Cfgrndname.Get(nFixingName);

        Database.Cfgmonster configmonster = Database.Cfgmonster.Get(monsterID);

        if (cfgFixingName != null && cfgRandomName != null)
        {
            //季节（姓）1男/2女
            season = cfgFixingName.firstname + (configmonster.sex == 1 ? cfgRandomName.boyname : cfgRandomName.girlname);
        }

        if (Singleton<ArenaPanelManager>.Instance.kingList != null)
        {
            for (int i = 0; i < Singleton<ArenaPanelManager>.Instance.kingList.Count; i++)
            {
                if (Singleton<ArenaPanelManager>.Instance.kingList[i].baseInfo.m_roleName == season)
                {
                    return RandName(monsterID, localString);
                }
            }
        }

        // Only a name that differs from every current king's name is stored and returned.
        PlayerPrefs.SetString(localString, season);
        return season;
    }

    /// <summary>
    /// Returns null for ID 0 or when no monster config exists; hasHide from the base panel marks
    /// the model hidden.
    /// </summary>
    PlayerSkinUI InitMonsterModel(int monsterID)
    {
        if(monsterID != 0)
        {
            Database.Cfgmonster cfgmonster = Database.Cfgmonster.Get(monsterID);

            if (cfgmonster != null)
            {
                PlayerSkinUI monster = new PlayerSkinUI(cfgmonster.race, cfgmonster.sex, cfgmonster.career, cfgmonster.head, cfgmonster.weapon, cfgmonster.body, cfgmonster.wingLv, UniScene.LayerUtils.UIRole, "");
                if(hasHide)
                {
                    monster.hideUIModel = true;
                }
                return monster;
            }
        }
        return null;
    }

    /// <summary>
    /// Scans the equipment for its model parts; when several items match, the last wing-type item
    /// and the last item of exactly the ECF_Weapon_1H_Start type win, and missing entries or
    /// configs are skipped.
    /// </summary>
    PlayerSkinUI InitPlayerModel(GS2U_SendPropList info)
    {
        List<PlayerEquip> equipList = info.m_equipIDList;
        int weaponID = 0;
        int wingID = 0;
        if (equipList != null)
        {
            for (int i = 0; i < equipList.Count; i++)
            {
                var tmp_equip = equipList[i];
                if (tmp_equip == null)
                    continue;
                Database.Cfgequipment itemconfig = Database.Cfgequipment.GetFromDict(tmp_equip.m_equipID);
                if (itemconfig == null)
                    continue;
                if (itemconfig.Type == (int)ECF_Type.ECF_Wing)
                {
                    wingID = itemconfig.ID;
                }
                if (itemconfig.Type == (int)ECF_Type.ECF_Weapon_1H_Start)
                {
                    weaponID = itemconfig.ID;
                }
            }
        }

        PlayerSkinUI player = new PlayerSkinUI((int)info.m_race, (int)info.m_sex, (int)info.m_career, info.m_head, weaponID, wingID, info.m_wingLevel, UniScene.LayerUtils.UIRole, "");
        if(hasHide)
        {
            player.hideUIModel = true;
        }
        return player;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    /// <summary>
    /// Shows the hidden parent again, frees the background texture and the models, and unsubscribes
    /// all three handlers so the manager stops calling into this panel.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        if (Parent != null)
            Parent.gameObject.SetActive(true);
        Common.CommonHelper.UIHelps.UnloadTexture(ref m_BG);
        for (int i = 0; i < m_playerSkins.Count; i++)
        {
            if (m_playerSkins[i] != null)
            {
                m_playerSkins[i].Destroy();
            }
        }
        m_playerSkins.Clear();
        Singleton<ArenaPanelManager>.Instance.kingsInfoCallBack -= InitData;
        Singleton<ArenaPanelManager>.Instance.kingWorshipCountChanged -= KingWorshipCountChanged;
        Singleton<ArenaPanelManager>.Instance.updatePlayerModel -= ReSetPlayerModel;
    }

    /// <summary>
    /// The KingRole comes from the listener parameter set in InitData.
    /// </summary>
    void OnClick_Worship(GameObject go)
    {
        KingRole _kingRoleInfo = UIEventListener.Get(go).parameter as KingRole;
        if (Singleton<ArenaPanelManager>.Instance.canWorshipTarget(_kingRoleInfo.m_roleID))
        {
            Singleton<ArenaPanelManager>.Instance.WorshipTarget(_kingRoleInfo.m_roleID, _kingRoleInfo.m_roleName);
            // The delayed request refreshes the cards; InitData is subscribed to the manager's
            // king-info callback.
            TimerUtil.SetTimeOut(0.2f, () =>
            {
                Singleton<ArenaPanelManager>.Instance.RequestKingList();
            });
        }
        else
        {
            string desc;
            int style;
            // When no worship chance is left, the text for the matching error code is shown as a
            // low-priority system prompt.
            GameLogic.ErrorCode.GetCodeDesc((int)GameLogic.ErrorCode.ClientError.ErrCode_NoKingWorshipChance, out desc, out style);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, desc, null, null, 0, MsgPriority.Low, true, true);
        }
    }

    void OnClick_Close(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// Ignored before the UI has loaded. The card whose name equals the role ID has its model
    /// replaced at the same index, and the old skin is destroyed first.
    /// </summary>
    public void ReSetPlayerModel(GS2U_SendPropList info)
    {
        if (info == null || !hasLoaded)
        { 
            return;
        }
        for (int i = 0; i < 5; i++)
        {
            if (m_cards[i].name == info.m_roleID.ToString())
            {
                PlayerSkinUI skin = InitPlayerModel(info);
                skin.SetFashion(info.m_fashionIDs);
                GameObject parent = m_cards[i].Find("Model").gameObject;
                if (skin == null)
                    break;
                if (m_playerSkins[i] != null)
                {
                    m_playerSkins[i].Destroy();
                }
                skin.SetModelParent(parent, parent, new Vector3(0, 180, 0), 360);
                m_playerSkins[i] = skin;
                return;
            }
        }
    }

    /// <summary>
    /// Any positive count greys and disables the buttons on all five cards; a count of 0 changes
    /// nothing.
    /// </summary>
    void KingWorshipCountChanged(int count)
    {
        if (count > 0)
        {
            for (int i = 0; i < m_cards.Length; i++)
            {
                m_cards[i].Find("Button").GetComponent<UISprite>().color = Color.gray;
                m_cards[i].Find("Button").GetComponent<BoxCollider>().enabled = false;
            }
        }
    }
}
