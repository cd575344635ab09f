using System.Collections;
using System.Collections.Generic;
using Common;
using PelnoTra;
using UnityEngine;

/// <summary>
/// Shortcuts the screens and tasks share: finding components under a node, the local player and
/// the entities of the world scene, colour text for NGUI labels, the UI screen size, and a few
/// local-player actions (dismount, auto attack, teleport, a UI model of the player).
/// </summary>
public static class GameUtil
{
    /// <summary>
    /// Positions that never occur in a scene or on screen, used as "no position".
    /// </summary>
    public static readonly Vector2 Impossible_2DPosition = new Vector2(-99999f, -99999f);
    public static readonly Vector3 Impossible_3DPosition = new Vector3(-99999f, -99999f, -99999f);
    public static readonly Vector4 Impossible_Position_UIDimensions = new Vector4(-99999f, -99999f, -99999f, -99999f);

    #region components
    /// <summary>
    /// The component T on the child at path under node ("" or null for node itself), or null.
    /// </summary>
    public static T GetComponent<T>(Transform node, string path) where T : Component
    {
        if (node == null)
        {
            return null;
        }
        Transform child = string.IsNullOrEmpty(path) ? node : node.Find(path);
        return child != null ? child.GetComponent<T>() : null;
    }

    public static T GetComponent<T>(GameObject node, string path) where T : Component
    {
        return node != null ? GetComponent<T>(node.transform, path) : null;
    }

    public static T GetComponent<T>(Component node, string path) where T : Component
    {
        return node != null ? GetComponent<T>(node.transform, path) : null;
    }
    #endregion

    #region world
    /// <summary>
    /// The local player of the active world scene, or null outside the world.
    /// </summary>
    public static LocalPlayer GetLocalPlayer()
    {
        Scene scene = WorldState.activeScene;
        return scene != null ? scene.GetLocalPlayer() : null;
    }

    /// <summary>
    /// The entity with this code in the active scene if it is a T, or null.
    /// </summary>
    public static T GetEntityFromWorldState<T>(ulong code) where T : Character
    {
        Scene scene = WorldState.activeScene;
        return scene != null ? scene.Find<T>(code) : null;
    }

    /// <summary>
    /// Every entity of type T in the active scene (empty outside the world).
    /// </summary>
    public static List<T> GetEntitiesFromWorldState<T>() where T : class
    {
        List<T> result = new List<T>();
        Scene scene = WorldState.activeScene;
        if (scene == null || scene.entities == null)
        {
            return result;
        }
        IEnumerable source;
        if (typeof(T) == typeof(Npc))
        {
            source = scene.entities.listNpc;
        }
        else if (typeof(T) == typeof(Monster))
        {
            source = scene.entities.listMonster;
        }
        else if (typeof(T) == typeof(Player))
        {
            source = scene.entities.listPlayer;
        }
        else if (typeof(T) == typeof(Pet))
        {
            source = scene.entities.listPet;
        }
        else
        {
            source = scene.entities.listCharacter;
        }
        if (source == null)
        {
            return result;
        }
        foreach (object e in source)
        {
            T t = e as T;
            if (t != null)
            {
                result.Add(t);
            }
        }
        return result;
    }

    /// <summary>
    /// The NPCs of the active scene whose config id is npcId.
    /// </summary>
    public static List<Npc> GetNPCsFromWorldState(int npcId)
    {
        List<Npc> all = GetEntitiesFromWorldState<Npc>();
        return all.FindAll(npc => npc.id == npcId);
    }

    /// <summary>
    /// Gets the local player off its mount at once.
    /// </summary>
    public static void MountDown()
    {
        LocalPlayer lp = GetLocalPlayer();
        if (lp != null)
        {
            lp.RequestMountDownImediately();
        }
    }

    public static bool GetAutoAttackState()
    {
        LocalPlayer lp = GetLocalPlayer();
        return lp != null && lp.IsAutoFightOn();
    }

    /// <summary>
    /// Turns the local player's auto attack on.
    /// </summary>
    public static void SwitchToAutoAttack()
    {
        LocalPlayer lp = GetLocalPlayer();
        if (lp != null && !lp.IsAutoFightOn())
        {
            lp.SetAutoFight(true);
        }
    }

    /// <summary>
    /// Asks the server to move the local player to the map's start point, unless the player is
    /// fighting or dead.
    /// </summary>
    public static void TeleportToMap(Database.Cfgmapsetting mapsetting)
    {
        if (mapsetting == null)
        {
            return;
        }
        LocalPlayer lp = GetLocalPlayer();
        if (lp != null)
        {
            if (lp.props != null && lp.props.IsInCombatState())
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.map_checkChangeMap));
                return;
            }
            if (lp.IsDead())
            {
                return;
            }
        }
        Network.Messages.U2GS_TransferMap msg = new Network.Messages.U2GS_TransferMap();
        msg.m_mapId = (uint)mapsetting.id;
        msg.m_waypointName = "StartPoint1";
        Network.Networker.Instance.SendMessage(msg);
    }
    #endregion

    #region UI models
    /// <summary>
    /// Builds, when role is null, a UI model of the local player (race, sex, career, head, weapon,
    /// armour and wing); with isUI it goes on the UI model layer.
    /// </summary>
    public static void AddRole(ref PlayerSkinUI role, bool isUI)
    {
        if (role != null)
        {
            return;
        }
        LocalPlayer lp = GetLocalPlayer();
        if (lp == null || lp.props == null)
        {
            return;
        }
        int weapon = lp.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
        int body = lp.props.GetBaseProp<int>(RolebaseAttribute.Breastplate);
        int wing = lp.props.GetBaseProp<int>(RolebaseAttribute.WingLevel);
        int head = lp.props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
        role = new PlayerSkinUI(lp.GetProp_Race(), lp.GetProp_Sex(), (int)lp.GetProp_Career(), head, weapon, body, wing,
            isUI ? UniScene.LayerUtils.UIRole : 0);
    }

    /// <summary>
    /// Builds, when role is null, a UI model with the local player's race, sex and career but the
    /// given head, visible equipment and wing stage.
    /// </summary>
    public static void AddCustomRole(ref PlayerSkinUI role, int head, List<Network.Messages.visibleEquip> equips, int wingStage)
    {
        if (role != null)
        {
            return;
        }
        LocalPlayer lp = GetLocalPlayer();
        if (lp == null)
        {
            return;
        }
        role = new PlayerSkinUI(lp.GetProp_Race(), lp.GetProp_Sex(), (int)lp.GetProp_Career(), head, equips,
            new List<ushort>(), new List<Network.Messages.refineLevel>(), wingStage, UniScene.LayerUtils.UIRole);
    }
    #endregion

    #region text and colour
    /// <summary>
    /// Parses "rrggbb" or "rrggbbaa" (with or without '#'); bad input gives white. withAlpha
    /// reads the alpha pair when present.
    /// </summary>
    public static Color HexToColor(string hex, bool withAlpha = true)
    {
        if (string.IsNullOrEmpty(hex))
        {
            return Color.white;
        }
        hex = hex.TrimStart('#');
        if (hex.Length < 6)
        {
            return Color.white;
        }
        int r, g, b, a = 255;
        if (!int.TryParse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out r)
            || !int.TryParse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out g)
            || !int.TryParse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
        {
            return Color.white;
        }
        if (withAlpha && hex.Length >= 8)
        {
            int.TryParse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber, null, out a);
        }
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// str in NGUI colour tags: "[rrggbb]str[-]". color is "rrggbb" (a leading '#' is dropped).
    /// </summary>
    public static string ColourStringForNGUI(string color, string str)
    {
        if (string.IsNullOrEmpty(color))
        {
            return str;
        }
        return "[" + color.TrimStart('#') + "]" + str + "[-]";
    }

    public static string ColourStringForNGUI(Color color, string str)
    {
        return "[" + NGUIText.EncodeColor(color) + "]" + str + "[-]";
    }

    /// <summary>
    /// The name of a quality in its colour.
    /// </summary>
    public static string QualityStr(uint quality)
    {
        return ColourStringForNGUI(Goods.GoodsValue.GetRGBColor((int)quality), Goods.GoodsValue.GetQualityColorName((int)quality));
    }
    #endregion

    #region screen
    private static UIRoot GetUIRoot()
    {
        GameObject root = UIManager.Instance.root;
        return root != null ? root.GetComponent<UIRoot>() : null;
    }

    /// <summary>
    /// The screen height in NGUI virtual pixels.
    /// </summary>
    public static int GetUIScreenHeight()
    {
        UIRoot root = GetUIRoot();
        return root != null ? root.activeHeight : UIRoot.defaultHeight;
    }

    /// <summary>
    /// The screen width in NGUI virtual pixels (screen aspect kept).
    /// </summary>
    public static int GetUIScreenWidth()
    {
        int height = GetUIScreenHeight();
        if (Screen.height <= 0)
        {
            return Mathf.RoundToInt(height * (UIRoot.defaultWidth / (float)UIRoot.defaultHeight));
        }
        return Mathf.RoundToInt(height * (Screen.width / (float)Screen.height));
    }

    /// <summary>
    /// Re-shows the open screen of that type name (off and on again), so it lays itself out anew
    /// after a cutscene hid the UI.
    /// </summary>
    public static void RefrashUIScene(string sceneTypeName)
    {
        UIScene scene = UIManager.Instance.FindUISceneByTypeName(sceneTypeName);
        if (scene != null && scene.gameObject.activeSelf)
        {
            scene.gameObject.SetActive(false);
            scene.gameObject.SetActive(true);
        }
    }
    #endregion
}
