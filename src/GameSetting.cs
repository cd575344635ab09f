using Common;
using UnityEngine;

/// <summary>
/// The settings screen (sound, display, chat channels). SetPlayerAndPetNameShow applies the
/// saved "show other players' and pets' names" switches to the world.
/// </summary>
public class GameSetting : UIScene
{
    /// <summary>
    /// Local setting keys of the name switches (1 shown, 0 hidden).
    /// </summary>
    public const string PlayerNameShowKey = "GameSetting_PlayerNameShow";
    public const string PetNameShowKey = "GameSetting_PetNameShow";

    public static bool playerNameShow
    {
        get { return PlayerPrefs.GetInt(PlayerNameShowKey, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(PlayerNameShowKey, value ? 1 : 0);
            SetPlayerAndPetNameShow();
        }
    }

    public static bool petNameShow
    {
        get { return PlayerPrefs.GetInt(PetNameShowKey, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(PetNameShowKey, value ? 1 : 0);
            SetPlayerAndPetNameShow();
        }
    }

    /// <summary>
    /// Applies the saved name switches to the HUD: other players' and pets' HUDs are hidden when
    /// their switch is off.
    /// </summary>
    public static void SetPlayerAndPetNameShow()
    {
        HUDSys.HUDManager hud = Singleton<HUDSys.HUDManager>.Instance;
        if (hud == null)
        {
            return;
        }
        if (playerNameShow)
        {
            hud.CancelHideType(HUDSys.eHUDDataType.Player);
        }
        else
        {
            hud.AddHideType(HUDSys.eHUDDataType.Player);
        }
        if (petNameShow)
        {
            hud.CancelHideType(HUDSys.eHUDDataType.Pet);
        }
        else
        {
            hud.AddHideType(HUDSys.eHUDDataType.Pet);
        }
    }
}
