/*
 * Keeps the in-match equipment strip and each player's visible gear in sync with the battle-royale
 * pick-ups held in BattleRoyaleManager. InitEquip creates one slot per entry of the manager's
 * m_listVE and names each slot by its index. UpdateEquip later finds each slot by that name and
 * redraws it only when the resolved equipment id changes, keeping the current id as a string on
 * the slot. UpdatePlayer finds a player by role id and, the first time it sees them, saves their
 * normal four equipment ids in the manager's preEquipDic. It then puts the match gear on each
 * slot, falling back to GetRealEquip when a slot has no match gear. The static enterBattle flag is
 * true from OnUIResLoaded until OnPreDestroy.
 */
using UnityEngine;
using Network;
using System.Collections.Generic;

public class BattleRoyaleEquipPanel : UIScene
{
    Transform mTrans;
    GameObject equipTmp;
    UIGrid equipGrid;
    GameObject hideBtn;
    bool mIsHide = false;
    TweenPosition tp;
    TweenRotation tr;
    ulong mRoleID;
    string finitStr;
    string finiStr2;
    BattleRoyaleManager mgr;
    /// <summary>
    /// Static, so other code can tell whether this panel has loaded, without holding a reference to
    /// it.
    /// </summary>
    public static bool enterBattle = false;
    Vector3 effectScale;
    int debuffID;
    /// <summary>
    /// Reuses a hidden instance if one exists; unlike the entry panel, the scene is opened with a
    /// false second argument.
    /// </summary>
    public static BattleRoyaleEquipPanel Open()
    {
        BattleRoyaleEquipPanel scene = Common.UIManager.Instance.FindUISceneByType<BattleRoyaleEquipPanel>(false);
        if (scene == null)
        {
			scene = Common.UIManager.Instance.OpenScene<BattleRoyaleEquipPanel>("UI/Panel/BattleRoyalePanel/BattleRoyaleEquipPanel", false);
        }
        else
        {
            scene.gameObject.SetActive(true);
        }

        return scene;
    }

    public static void Close()
    {
        BattleRoyaleEquipPanel scene = Common.UIManager.Instance.FindUISceneByType<BattleRoyaleEquipPanel>(false);
        if (scene != null)
        {
            Common.UIManager.Instance.CloseScene(scene);
        }
    }

    protected override void OnUIResLoaded()
    {
        debuffID = Database.Cfgglobalsetup.GetIntArray("alive_debuff")[0];
        // The first value of alive_safe_range is used for the X and Z scale; Y stays 1.
        float basedata = (float)Database.Cfgglobalsetup.GetIntArray("alive_safe_range")[0];
        effectScale = new Vector3(basedata, 1, basedata);
        MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
        // The main panel's sign-up effect is turned off once the match view is up.
        if (mp)
            mp.ShowBattleSignUpVfx(false);
        mgr = Singleton<BattleRoyaleManager>.Instance;

        finiStr2 = Locale.TextManager.GetText_S(Locale.TextDef.needforspeedtext5);
        finitStr = Locale.TextManager.GetText_S(Locale.TextDef.needforspeedtext4);
        // The local role id, used in UpdatePlayer to tell the local player from remote ones.
        mRoleID = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);

        mTrans = rootTransform;
        equipTmp = mTrans.Find("Anchor/equip/tmp").gameObject;
        equipGrid = mTrans.Find("Anchor/equip/grid").GetComponent<UIGrid>();
        hideBtn = mTrans.Find("Anchor/equip/hide").gameObject;
        tr = hideBtn.GetComponent<TweenRotation>();
        tp = mTrans.Find("Anchor").GetComponent<TweenPosition>();
        // mIsHide tracks which way the slide and rotate tweens last played, so each click plays
        // both tweens in the other direction and they stay paired.
        UIEventListener.Get(hideBtn).onClick = (o) =>
        {
            if (mIsHide)
            {
                tp.PlayReverse();
                tr.PlayReverse();
            }
            else
            {
                tp.PlayForward();
                tr.PlayForward();
            }
            mIsHide = !mIsHide;
        };

        enterBattle = true;
    }

    /// <summary>
    /// Must be called before UpdateEquip, because UpdateEquip finds slots by these index names and
    /// skips any slot it cannot find.
    /// </summary>
    public void InitEquip()
    {
        Transform grid = null;

        for (int i = 0; i < mgr.m_listVE.Count; i++)
        {
            grid = NGUITools.AddChild(equipGrid.gameObject, equipTmp).transform;
            grid.gameObject.SetActive(true);
            grid.name = i.ToString();
            // Slot index i is cast to BattleRoyaleEquip to choose the empty-slot background, so
            // m_listVE order must follow that enum.
            grid.Find("ItemBG/DressBg").GetComponent<UISprite>().spriteName = mgr.GetEquipBackSprite((BattleRoyaleManager.BattleRoyaleEquip)i);
            // Starts each slot's stored value as the manager's entry for that index; UpdateEquip
            // compares against it and replaces it with a resolved equipment id.
            Common.UICustomDataHolder.Get(grid.Find("ItemBG").gameObject).data = mgr.m_listVE[i].ToString();
        }

        equipGrid.Reposition();
    }

    /// <summary>
    /// For each slot, redraws the icon only when the resolved id differs from the stored one, or
    /// when the slot has no config entry. A slot with no config entry and a stored value of 0 is
    /// skipped, so empty slots are not touched again.
    /// </summary>
    public void UpdateEquip()
    {
        Transform grid = null;
        int equipID = 0;
        Transform icon = null;
        UISprite iconSprite = null;
        UISprite quilitySprite = null;
        Database.Cfgalive ve = null;
        int equipID_Car = 0;

        for (int i = 0; i < mgr.m_listVE.Count; i++)
        {
            grid = equipGrid.transform.Find(i.ToString());
            if (grid == null)
                continue;
            ve = Database.Cfgalive.GetCfgaliveByObjectID(mgr.m_listVE[i]);
            equipID = int.Parse(Common.UICustomDataHolder.Get(grid.Find("ItemBG").gameObject).data as string);
            if (ve != null || equipID != 0)
            {
                equipID_Car = mgr.GetEquipIDCareer(ve);
                // With a stored id of 1001 and a resolved id of 1001, nothing is redrawn. With no
                // config entry but a stored id of 1001, the slot is re-resolved, and the icon is
                // hidden if the result is 0.
                if (ve == null || equipID != equipID_Car)
                {
                    equipID = equipID_Car;
                    Common.UICustomDataHolder.Get(grid.Find("ItemBG").gameObject).data = equipID.ToString();
                    icon = grid.Find("Item");
                    iconSprite = grid.Find("Item/Icon").GetComponent<UISprite>();
                    quilitySprite = grid.Find("Item/QualityBg").GetComponent<UISprite>();
                    if (equipID == 0)
                    {
                        icon.gameObject.SetActive(false);
                    }
                    else
                    {
                        Database.Cfgequipment equip = Database.Cfgequipment.Get(equipID);
                        // If the equipment config is missing, the stored id is still updated but
                        // the icon is left as it was.
                        if (equip != null)
                        {
                            icon.gameObject.SetActive(true);
                            UIResourPath.SetAllIcon(ResourceType.Equip, iconSprite, equip.Icon.ToString());
                            UIResourPath.SetQualityBgGrid(quilitySprite, equip.QualityType);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the local player or a remote player with the role's id in the active scene, and
    /// returns if none is found.
    /// </summary>
    public void UpdatePlayer(Network.Messages.AliveRole role)
    {
        PelnoTra.Character player = null;
        ulong playerID = 0;

        if (mRoleID == role.m_role.m_id)
        {
            player = GameUtil.GetLocalPlayer();
            playerID = player.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        }
        else
        {
            List<PelnoTra.RemotePlayer> list = WorldState.activeScene.FindAll<PelnoTra.RemotePlayer>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].props.GetBaseProp<ulong>(RolebaseAttribute.RoleID) == role.m_role.m_id)
                {
                    player = list[i];
                    playerID = player.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
                    break;
                }
            }
        }

        if (player == null)
            return;

        // The dictionary is created on first use and lives in the manager, so saved outfits
        // outlast this panel.
        if (mgr.preEquipDic == null)
        {
            mgr.preEquipDic = new Dictionary<ulong, List<int>>();
        }

        // Only the first sighting of a player records their outfit, so later calls keep the gear
        // they had before any match gear was applied. A playerID of 0 is not recorded.
        if (mgr.preEquipDic.ContainsKey(playerID) == false && playerID>0)
        {
            List<int> preEquips = new List<int>();
            // Indices 0 to 3 here are the weapon (read from __EquipmentIDBegin), helmet,
            // breastplate and boot. These match the slot indices passed to GetRealEquip below.
            preEquips.Add(player.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin));
            preEquips.Add(player.props.GetBaseProp<int>(RolebaseAttribute.Helmet));
            preEquips.Add(player.props.GetBaseProp<int>(RolebaseAttribute.Breastplate));
            preEquips.Add(player.props.GetBaseProp<int>(RolebaseAttribute.Boot));

            mgr.preEquipDic.Add(playerID, preEquips);
        }

        // role.m_listVE must hold at least four entries, indexed 0 weapon, 1 helmet, 2
        // breastplate, 3 boot.
        if (role.m_listVE == null)
            return;

        Database.Cfgalive TemVe = Database.Cfgalive.GetCfgaliveByObjectID(role.m_listVE[2]);
        int equipID = 0;
        // For each slot, the career-specific match equipment is used when the object has a config,
        // and GetRealEquip for the same index is used when it has none or resolves to 0.
        equipID = TemVe != null ? mgr.GetEquipIDCareer(TemVe) : 0;
        if (equipID == 0)
        {
            equipID = mgr.GetRealEquip(playerID, 2);
        }
        player.Equip(EquipmentDefine.EquipmentType.Breastplate, equipID);

        TemVe = Database.Cfgalive.GetCfgaliveByObjectID(role.m_listVE[0]);
        equipID = TemVe != null ? mgr.GetEquipIDCareer(TemVe) : 0;
        if (equipID == 0)
        {
            equipID = mgr.GetRealEquip(playerID, 0);
        }
        player.Equip(EquipmentDefine.EquipmentType.Weapon, equipID);

        TemVe = Database.Cfgalive.GetCfgaliveByObjectID(role.m_listVE[1]);
        equipID = TemVe != null ? mgr.GetEquipIDCareer(TemVe) : 0;
        if (equipID == 0)
        {
            equipID = mgr.GetRealEquip(playerID, 1);
        }
        player.Equip(EquipmentDefine.EquipmentType.Helmet, equipID);

        TemVe = Database.Cfgalive.GetCfgaliveByObjectID(role.m_listVE[3]);
        equipID = TemVe != null ? mgr.GetEquipIDCareer(TemVe) : 0;
        if (equipID == 0)
        {
            equipID = mgr.GetRealEquip(playerID, 3);
        }
        player.Equip(EquipmentDefine.EquipmentType.Boot, equipID);
    }

    protected override void OnPreDestroy()
    {
        // Clears the static flag set in OnUIResLoaded.
        enterBattle = false;
    }
}
