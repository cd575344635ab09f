/*
 * Fills an experience panel with today's gained experience, the daily cap and a progress bar, and
 * offers a button that walks the player to a monster. Start sets the static Instance, resolves the
 * labels, and looks up the level-based function config for the map name and monster ids. It then
 * seeds the cap and the gained value from DailyManager. Other code can push new values through
 * Instance.SetMaxExp and SetGotExp.
 */
using System;
using UnityEngine;
using Network.Messages;
using Common;
using Daily;



public class NeverStop : MonoBehaviour
{
    public static NeverStop Instance;

    UIProgressBar expProcessbar;

    UILabel expGotLabel;
    UILabel expTodayMaxLabel;
    UILabel mapNameLabel;

    GameObject gotoBtn;

    uint todayMaxExp = 1;
    uint gotExp;

    void Start () {
        Instance = this;

        expProcessbar = transform.FindChild("Middle/Process").gameObject.GetComponent<UIProgressBar>();
        expGotLabel = transform.FindChild("Middle/GotExp/Value").gameObject.GetComponent<UILabel>();
        expTodayMaxLabel = transform.FindChild("Middle/TodayMaxExp/Value").gameObject.GetComponent<UILabel>();
        mapNameLabel = transform.FindChild("Botton/MapName/Value").gameObject.GetComponent<UILabel>();

        gotoBtn = transform.FindChild("Botton/GotoBtn").gameObject;

        // Each value label's parent label holds the localized caption for that value.
        expGotLabel.parent.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.neverstop_expgot);
        expTodayMaxLabel.parent.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.neverstop_explimit);
        mapNameLabel.parent.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.neverstop_mapname);          

        var cfg = Database.CfgDailyInterface.Get((int)DailyType.Daily_ExpTeam);
        var map = Database.Cfgmapsetting.Get(cfg.mapid[0][1]);

        var indexFunctionCfg = Database.CfgindexFunction.Get(GameUtil.GetLocalPlayer().GetProp_Level());
        if (indexFunctionCfg != null)
        {
            mapNameLabel.text = indexFunctionCfg.map_name;
        }

        UIEventListener.Get(gotoBtn).onClick = go =>
        {
            if (indexFunctionCfg != null)
            {
                int[] monsterIdArray = indexFunctionCfg.monster_id;
                // Random.Range with int arguments excludes its upper bound, so the index is always
                // a valid position in monster_id.
                int index = UnityEngine.Random.Range(0, monsterIdArray.Length);
                int monsterResID =indexFunctionCfg.monster_id[index];
                Singleton<DailyManager>.Instance.MoveToMonsterById(monsterResID);
            }
        };

        // The cap is set before the gained value so the first bar ratio divides by the current
        // cap.
        SetMaxExp(Singleton<DailyManager>.Instance.GotExpUpperLimit);
        SetGotExp(Singleton<DailyManager>.Instance.GotExpValue);

    }

    void Update () {
	
	}
     
    public void SetMaxExp(uint value)
    {
        // A cap of 0 is stored as 1 so the ratio in SetGotExp never divides by zero, while the
        // label still shows the real 0.
        todayMaxExp = value == 0 ? 1 : value;
        expTodayMaxLabel.text = value.ToString();        
    }


    public void SetGotExp(uint value)
    {
        gotExp = value;
        expGotLabel.text = value.ToString();
        // For example, 300 gained against a cap of 1200 sets the bar to 0.25; this ratio is not
        // clamped.
        expProcessbar.value = (float)gotExp / todayMaxExp;
    }
}
