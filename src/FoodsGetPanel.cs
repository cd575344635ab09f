/*
 * Builds a two-slot panel for claiming a noon reward and a night reward. On load each slot's
 * description and amount are filled from a text id and a configured count. Each submit button is
 * wired to send U2GS_EveryDayGetPower with the matching EveryDayType. CheckBtn then greys out
 * buttons by time window and by the daily claim counters, and a background texture is loaded
 * asynchronously.
 */
using System;
using UnityEngine;
using GameDefine;
using Foundation;
using Database;
using Network.Messages;
using Locale;
using Network;
using Daily;

public class FoodsGetPanel : UIScene
{
    private Transform Noon;
    private Transform Night;

    public static int State = 0;
    protected override void OnUIResLoaded()
    {
        Noon = gameObject.transform.FindChild("noon");
        Night = gameObject.transform.FindChild("night");

        // SetInfo reads only indices 1 and 2: a text id for the description and the configured
        // reward count, which is shown as ×N.
        int[] arr = { 1, 21120, Cfgglobalsetup.GetInt("everyday_noon") };
        SetInfo(Noon, arr);
        // The click only sends the request and leaves the button state alone; CheckBtn is what
        // recomputes which buttons are usable.
        UIEventListener.Get(Noon.FindChild("submit").gameObject).onClick += (go) => 
        {
            U2GS_EveryDayGetPower data = new U2GS_EveryDayGetPower();
            data.m_getPowerNoonOrNight = (int)EveryDayType.Day_Info_Noon;
            Networker.Instance.SendMessage(data);
        };

        arr = new int[] { 1, 21119, Cfgglobalsetup.GetInt("everyday_night") };
        SetInfo(Night, arr);
        UIEventListener.Get(Night.FindChild("submit").gameObject).onClick += (go) => 
        {
            U2GS_EveryDayGetPower data = new U2GS_EveryDayGetPower();
            data.m_getPowerNoonOrNight = (int)EveryDayType.Day_Info_Night;
            Networker.Instance.SendMessage(data);
        };

        CheckBtn();

        AddTextrue("Textures/UI/Base_Bg_57", gameObject.transform.FindChild("Background (3)/Texture").GetComponent<UITexture>());
    }

    private void AddTextrue(string path, UITexture texturePaht)
    {
        // The loaded texture is kept and added to m_dynaUsedTextures only while the panel's fields
        // still exist; if the panel is gone by the time the load finishes, the texture is unloaded
        // instead.
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D object3d = retObject as Texture2D;
            if (object3d != null)
            {
                {
                    if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                    {
                        m_dynaUsedTextures.Add(object3d);
                        if (texturePaht != null)
                        {
                            texturePaht.mainTexture = object3d;
                        }
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref object3d);
                    }
                }
            }
        });
    }

    public void CheckBtn(bool isGeted = false)
    {
        DateTime curTIme = GameTime.GetCurDateTime;
        // Times are compared as minutes since midnight, so 12:30 gives 750 and the configured
        // start and end values are minute counts; each window includes its start and excludes its
        // end.
        int curminute = curTIme.Hour * 60 + curTIme.Minute;
        // This only ever disables and greys a button and never re-enables one, so a button greyed
        // by an earlier call stays greyed.
        if (curminute < Cfgglobalsetup.GetInt("everyday_noon_start") || curminute >= Cfgglobalsetup.GetInt("everyday_noon_end") || Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_EveryDay_Get_PowerNoon, 0) == 1)
        {
            Noon.FindChild("submit").GetComponent<BoxCollider>().enabled = false;
            Noon.FindChild("submit").GetComponent<UISprite>().color = Color.gray;
        }
        if (curminute < Cfgglobalsetup.GetInt("everyday_night_start") || curminute >= Cfgglobalsetup.GetInt("everyday_night_end") || Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_EveryDay_Get_PowerNight, 0) == 1)
        {
            Night.FindChild("submit").GetComponent<BoxCollider>().enabled = false;
            Night.FindChild("submit").GetComponent<UISprite>().color = Color.gray;
        }

        // Label order matters: a slot past its end gets the not-get text, and the claimed checks
        // below run afterwards, so a claimed slot ends up showing the claimed text instead.
        if (curminute >= Cfgglobalsetup.GetInt("everyday_noon_end"))
            Noon.FindChild("submit/label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.everydaypower_not_get);
        if (curminute >= Cfgglobalsetup.GetInt("everyday_night_end"))
            Night.FindChild("submit/label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.everydaypower_not_get);

        if (Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_EveryDay_Get_PowerNoon, 0) == 1)
            Noon.FindChild("submit/label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.checkIn_sevenGot);
        if (Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_EveryDay_Get_PowerNight, 0) == 1)
            Night.FindChild("submit/label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.checkIn_sevenGot);
    }

    private void SetInfo(Transform parent, params int[] paras)
    {
        parent.FindChild("des").GetComponent<UILabel>().text = TextManager.GetText_S(paras[1]);
        parent.FindChild("count").GetComponent<UILabel>().text = string.Format("×{0}", paras[2]);
    }
}
