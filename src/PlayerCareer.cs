/*
 * Builds sprite names for career, login head, gender and race icons from enum names, and fills a
 * UISprite from a Cfgbasic_head row.
 */
using Database;
using UnityEngine;
using Common;

class PlayerCareer
{
 
    //取得当前职业对应的Icon文件
    public static string GetCareerIcon(int career, bool isWhite = true)
    {
        // A white icon ends in "_1", otherwise "_0". A number that is not a defined Career member
        // prints as digits.
        string careerIcon = "Career_" + ((Career)career).ToString() + (isWhite?"_1":"_0");
        return careerIcon;
    }

    //取得当前种族，职业对应的图标
    public static string GetLoginHeadIcon(int race, int sex, int career)
    {
        string ret = "Head_" + ((Race)race).ToString() + "_" + ((Career)career).ToString();
        return ret;
    }

    public static bool SetHeadIcon(int race, int sex, int career, int headIndex, UISprite spr)
    {
        Cfgbasic_head icon = Cfgbasic_head.Get(headIndex);
        // Returns false without touching the sprite when the row or the sprite is missing.
        if (null == icon || null == spr)
            return false;

        string path = icon.GetHeadIcon(race,sex).ToString();
        UIResourPath.SetAllSprite(ResourceType.Login, spr, path);

        return true;
    }

    public static bool SetHeadIconServer(int race, int sex, int career, int headIndex, UISprite spr)
    {
        Cfgbasic_head icon = Cfgbasic_head.Get(headIndex);
        if (null == icon || null == spr)
            return false;
 
        // Same as SetHeadIcon, but the path comes from GetHeadIconServer.
        string path = icon.GetHeadIconServer(race, sex).ToString();
        UIResourPath.SetAllSprite(ResourceType.Login, spr, path);

        return true;
    }

    //取得性别对应的 Icon
    public static string GetSexIcon(int sex)
    {
        string iconName = "Button_Female";
        // Any value other than MALE gets the female icon.
        if(sex == (int)Sex.MALE)         
            iconName = "Button_Male";

        return iconName;
    }

    //取得当前职业名称
    public static string GetCareerName(int career)
    {
        //职称从数据库中读取
        Cfgplayer_desc cfg = Cfgplayer_desc.Get(career);
        if (cfg != null)
        {
            
                return cfg.name;
        }
        // Empty string when no config row exists for the career.
        return "";
    }

    //取得种族标志图片名称
    public static string GetRaceIcon(Race race)
    {
		return "Sign_"+race.ToString();		
    }
}
