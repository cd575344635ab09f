/*
 * Resolves NGUI UI resources by name: atlases, bitmap and dynamic fonts, label style templates,
 * and sprite names for careers, chat channels, targets, qualities and currencies. Every sprite
 * setter builds a name and passes it to SetAllSprite. SetAllSprite finds the owning atlas through
 * GetAtlas. GetAtlas builds a name-to-atlas map once per ResourceType from a numbered atlas series
 * loaded by InitAtlas, and caches it in the static allAtlas array. The font helpers lazily cache
 * one dynamic UIFont and one label skin per type in static fields. Most loads go through
 * ResManager.Instance.SyncLoadUIAsset.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
using Res;
using System.IO;

public class UIResourPath
{
    /// <summary>
    /// Maps sprite names to public atlases and is filled only by InitPublicAtlas; the first atlas
    /// that holds a name keeps it.
    /// </summary>
    static Dictionary<string, UIAtlas> m_publicSprites = null;
    /// <summary>
    /// Created lazily by dynamicFont and then reused, even when the font asset failed to load.
    /// </summary>
    private static UIFont s_dynamicFont = null;
    /// <summary>
    /// Folder prefix that InitAtlas puts before each atlas series name, e.g. "UI/Atlas/" +
    /// "Itemicon" + "_" + 0.
    /// </summary>
    const string loadPath = "UI/Atlas/";

    #region 资源路径常量
    /// <summary>
    /// These accessors call the loader on every read and cache nothing in this class, so callers
    /// that reuse an atlas can keep the returned reference.
    /// </summary>
    public static UIAtlas expression
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/Expression");
        }
    }

    public static UIAtlas numberAtlas
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/Number_2", AssetsUtils.m_extPrefab);
        }
    }

    public static UIAtlas public0Atlas
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/public_0", AssetsUtils.m_extPrefab);
        }
    }
    public static UIAtlas public1Atlas
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/public_1", AssetsUtils.m_extPrefab);
        }
    }
    public static UIAtlas MonsterManualAtlas
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/MonsterManual", AssetsUtils.m_extPrefab);
        }
    }
    public static UIAtlas textureFont
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/TextureFont");
        }
    }
    public static UIAtlas panelBg
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIAtlas>("UI/Atlas/PanelBg");
        }
    }
    /// <summary>
    /// Loaded on every access; normalFont does not use it and returns the dynamic font instead.
    /// </summary>
    protected static UIFont yahei24
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<UIFont>("UI/Font/yahei24");
        }
    }

    protected static UIFont dynamicFont
    {
        get
        {
            // Built once; the global load mode on the first read decides where the font comes
            // from.
            if (s_dynamicFont == null)
            {
                Font font = null;
                // In local-file mode the font comes from Resources; otherwise it comes from the
                // shared atlas-and-font bundle, and stays null if that bundle is not loaded yet.
                if (Common.Global.LoadMode == AresResources.GAMELOADMODE.GAMELOADMODE_LOCALFILE)
                {
                    font = Resources.Load("UI/Font/DynamicFont", typeof(Font)) as Font;
                }
                else
                {
                    if (UIScene.atlasAndFontBundle != null)
                        font = UIScene.atlasAndFontBundle.LoadAsset("Assets/Resources/UI/Font/DynamicFont.ttf") as Font;
                }
                // A failed load is only logged: the wrapper below is still created and cached with
                // a null dynamic font, so later reads do not load again.
                if (font == null)
                {
                    ScreenLog.Log("UIResourPath dynamicFont 加载失败：bundle=" + UIScene.atlasAndFontBundle + ",LoadMode=" + Common.Global.LoadMode);
                    ScreenLog.LogStackTrace();
                }
                // The wrapper is parented under [ProgramRoot] when that object exists, so it lives
                // as long as the root; without a root it is marked DontDestroyOnLoad so scene
                // changes keep the cached font.
                GameObject rootObj = GameObject.Find("[ProgramRoot]");
                GameObject uiFondObj = new GameObject("DynamicFont");
                if (rootObj)
                {
                    uiFondObj.transform.parent = rootObj.transform;
                }
                else
                {
                    GameObject.DontDestroyOnLoad(uiFondObj);
                }
                s_dynamicFont = uiFondObj.AddComponent<UIFont>();
                // This size is what SetNormalFont copies into each label's fontSize.
                s_dynamicFont.defaultSize = 24;
                s_dynamicFont.dynamicFont = font;
            }
            return s_dynamicFont;
        }
    }

    public static UIFont normalFont
    {
        get { return dynamicFont; }
    }

    public static UIFont GetNormalFont()
    {
        return normalFont;
    }

    #region 艺术字体

    /// <summary>
    /// Type-to-path map for bitmap fonts, built on the first GetBmpFont call.
    /// </summary>
    static Dictionary<TBoldFontType, string> s_bmpFontPath = null;

    protected static UIFont GetBmpFont(TBoldFontType type)
    {
        if (s_bmpFontPath == null)
        {
            s_bmpFontPath = new Dictionary<TBoldFontType, string>();
            s_bmpFontPath.Add(TBoldFontType.Button, "UI/Font/ButtonFont");
            s_bmpFontPath.Add(TBoldFontType.Corner, "UI/Font/CornerFont");
            s_bmpFontPath.Add(TBoldFontType.Icon, "UI/Font/IconFont");
            s_bmpFontPath.Add(TBoldFontType.Title, "UI/Font/TitleFont");
            s_bmpFontPath.Add(TBoldFontType.Yellow, "UI/Font/YellowFont");
            s_bmpFontPath.Add(TBoldFontType.Default, "Default/UI/Font/DefaultFont");
        }
        string url = "";
        // None, Num and values outside that range return null, as does a type missing from the
        // map; a valid font is requested from ResManager on every call.
        if (type > TBoldFontType.None && type < TBoldFontType.Num && s_bmpFontPath.TryGetValue(type, out url))
        {
            return ResManager.Instance.SyncLoadUIAsset<UIFont>(url);
        }
        return null;
    }

    static Dictionary<TBoldFontType, string> s_dynamicFontPath = null;

    /// <summary>
    /// One cached skin label per font type, indexed by the enum value; a slot stays null until its
    /// skin prefab loads.
    /// </summary>
    private static UILabel[] s_dynamicBoldFontSkin = new UILabel[(int)TBoldFontType.Num];

    protected static UILabel GetDynamicFontSkin(TBoldFontType type)
    {
        if (s_dynamicFontPath == null)
        {
            s_dynamicFontPath = new Dictionary<TBoldFontType, string>();
            s_dynamicFontPath.Add(TBoldFontType.Button, "UI/Skin/font/Dynamic_ButtonFont");
            s_dynamicFontPath.Add(TBoldFontType.Corner, "UI/Skin/font/Dynamic_CornerFont");
            s_dynamicFontPath.Add(TBoldFontType.Icon, "UI/Skin/font/Dynamic_IconFont");
            s_dynamicFontPath.Add(TBoldFontType.Title, "UI/Skin/font/Dynamic_TitleFont");
            s_dynamicFontPath.Add(TBoldFontType.Yellow, "UI/Skin/font/Dynamic_YellowFont");
            s_dynamicFontPath.Add(TBoldFontType.Default, "UI/Skin/font/Dynamic_DefaultFont");
        }
        string url = "";
        // The range check keeps the index inside the array sized by Num.
        if (type > TBoldFontType.None && type < TBoldFontType.Num && s_dynamicFontPath.TryGetValue(type, out url))
        {
            // A failed load leaves the slot null, so the next call for that type tries to load
            // again.
            if (s_dynamicBoldFontSkin[(int)type] == null)
            {
                GameObject skin = null;
                skin = ResManager.Instance.SyncLoadUIAsset<GameObject>(url);
                if (skin != null)
                {
                    // The prefab's label acts as a style template; SetFontSkin copies its fields
                    // onto other labels.
                    s_dynamicBoldFontSkin[(int)type] = skin.GetComponent<UILabel>();
                }
            }
            return s_dynamicBoldFontSkin[(int)type];
        }
        return null;
    }

    public static void SetFontSkin(UILabel src, TBoldFontType type)
    {
        // None means plain text: the shared normal font with a white face, a gray shadow and a
        // flat white gradient.
        if (type == TBoldFontType.None)
        {
            SetNormalFont(src);
            src.color = Color.white;
            src.effectStyle = UILabel.Effect.Shadow;
            src.effectColor = Color.gray;
            src.gradientTop = Color.white;
            src.gradientBottom = Color.white;
        }
        else
        {
            UILabel skin = GetDynamicFontSkin(type);
            // When the skin cannot be loaded or src is null, the label is left unchanged.
            if (src && skin)
            {
                // The bitmap font is cleared so the label uses the skin's true-type font rather
                // than a bitmap one.
                src.bitmapFont = null;
                src.trueTypeFont = skin.trueTypeFont;
                src.color = skin.color;
                src.fontSize = skin.fontSize;
                src.fontStyle = skin.fontStyle;
                src.spacingX = skin.spacingX;
                src.spacingY = skin.spacingY;
                src.supportEncoding = skin.supportEncoding;
                src.applyGradient = skin.applyGradient;
                src.gradientTop = skin.gradientTop;
                src.gradientBottom = skin.gradientBottom;
                src.effectStyle = skin.effectStyle;
                src.effectColor = skin.effectColor;
                src.effectDistance = skin.effectDistance;
                src.keepCrispWhenShrunk = skin.keepCrispWhenShrunk;
            }
        }
    }
    #endregion

    /// <summary>
    /// Copies the shared normal font and its default size onto a label; a null label is ignored.
    /// </summary>
    public static void SetNormalFont(UILabel lab, FontStyle fs = FontStyle.Normal)
    {
        if (lab)
        {
            UIFont font = normalFont;
            lab.fontSize = font.defaultSize;
            // A UIFont counts as dynamic when it wraps a TrueType font; if that font failed to
            // load, the else branch assigns the UIFont itself as a bitmap font.
            if (font.isDynamic)
            {
                lab.keepCrispWhenShrunk = UILabel.Crispness.Never;
                lab.trueTypeFont = font.dynamicFont;
                lab.fontStyle = fs;
            }
            else
            {
                lab.keepCrispWhenShrunk = UILabel.Crispness.OnDesktop;
                lab.bitmapFont = font;
                lab.fontStyle = fs;
            }
        }
    }

    /// <summary>
    /// Maps each decimal digit to a letter counting from 'Q', so '0' becomes 'Q' and '9' becomes
    /// 'Z'. Example: 205 gives "205", then "SQV"; 0 gives "Q".
    /// </summary>
    public static string GetNumberStr(ulong value)
    {
        string numStr = value.ToString();
        string encoded = "";
        for (int i = 0; i < numStr.Length; i++)
        {
            encoded += (char)('Q' + (numStr[i] - '0'));
        }
        return encoded;
    }


    public static void GetHeadByCareer(UISprite spr, int career)
    {
        string spriteName = null;
        // Careers 1 to 5 pick a head sprite; any other value leaves the name null, and
        // SetAllSprite then returns without changing the sprite.
        switch (career)
        {
            case 1:
                spriteName = "player_knight";
                break;
            case 2:
                spriteName = "player_wizard";
                break;
            case 3:
                spriteName = "player_ass";
                break;
            case 4:
                spriteName = "player_devil";
                break;
            case 5:
                spriteName = "player_pn";
                break;
            default:
                break;
        }
        SetAllSprite(ResourceType.Public, spr, spriteName);
    }

    /// <summary>
    /// Resolves the channel's sprite name and applies it from the public atlas.
    /// </summary>
    public static void GetChatChannel(UISprite spr, ChatChannel chatType)
    {
        SetAllSprite(ResourceType.Public, spr, GetChatChannel(chatType));
    }

    public static string GetChatChannel(ChatChannel chatType)
    {
        string spriteName = null;
        // LABA and AREALABA share one sprite; unlisted channels return null.
        switch (chatType)
        {
            case ChatChannel.ALL:
                spriteName = "player_knight";
                break;
            case ChatChannel.WORLD:
                spriteName = "Chat_World";
                break;
            case ChatChannel.PRIVATE:
                spriteName = "player_ass";
                break;
            case ChatChannel.TEAM:
                spriteName = "Chat_Team";
                break;
            case ChatChannel.CLIQUE:
                spriteName = "Chat_Guild";
                break;
            case ChatChannel.SYSTEM:
                spriteName = "Chat_System";
                break;
            case ChatChannel.LABA:
                spriteName = "Chat_Laba";
                break;
            case ChatChannel.AREALABA:
                spriteName = "Chat_Laba";
                break;
            default:
                break;
        }
        return spriteName;
    }

    public static void SetTragetHead(TargetDefine role, UISprite sprite, PelnoTra.Character character = null)
    {
        string spriteName = null;
        // The listed player classes build their head from the character's race, sex and base head
        // id, looked up in the Cfgbasic_head table; with no character the name stays null and the
        // sprite is left unchanged.
        switch (role)
        {
            case TargetDefine.Warrior:
            case TargetDefine.Guardian:
            case TargetDefine.Fighter:
            case TargetDefine.Footman:
            case TargetDefine.Swordsmen:
            case TargetDefine.Mercenary:
            case TargetDefine.Magician:
            case TargetDefine.GodSworn:
            case TargetDefine.Wizard:
            case TargetDefine.Priest:
            case TargetDefine.Warlock:
            case TargetDefine.Monk:
            case TargetDefine.Bravo:
            case TargetDefine.Traveler:
            case TargetDefine.Rogue:
            case TargetDefine.Archer:
            case TargetDefine.Thief:
            case TargetDefine.Scout:
                if (character != null)
                {
                    int race = character.props.GetBaseProp<int>(RolebaseAttribute.Race);
                    int sex = character.props.GetBaseProp<int>(RolebaseAttribute.Sex);
                    int baseHeadId = character.props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
                    Database.Cfgbasic_head baseData = Database.Cfgbasic_head.Get(baseHeadId);
                    spriteName = baseData.GetHeadIcon(race, sex).ToString();
                }
                break;
            // These two classes use the career icons for careers 4 and 5 instead of a
            // per-character head.
            case TargetDefine.SoulReaper:
                {
                    spriteName = PlayerCareer.GetCareerIcon(4, true);
                }
                break;
            case TargetDefine.Mechanic:
                {
                    spriteName = PlayerCareer.GetCareerIcon(5, true);
                }
                break;
            case TargetDefine.Pet:
                spriteName = "Target_Pet";
                break;
            case TargetDefine.Npc:
                spriteName = "Target_NPC";
                break;
            case TargetDefine.Monster:
                spriteName = "Target_Monster";
                break;
            case TargetDefine.Boss:
                spriteName = "Target_Boss";
                break;
            case TargetDefine.Atcion:
                spriteName = "Target_Atcion";
                break;
            default:
                break;
        }
        // Target heads are looked up in the Login atlas series, not the public one.
        SetAllSprite(ResourceType.Login, sprite, spriteName);
    }

    public static void GetQualityGrid(UISprite spr, int quality)
    {
        // Example: quality 3 gives "Grid_3"; a quality with no matching sprite makes SetAllSprite
        // clear the sprite name.
        string spriteName = "Grid_" + quality;
        SetAllSprite(ResourceType.Public, spr, spriteName);
    }

    public static void SetQualityBgGrid(UISprite spr, int quality)
    {
        string spriteName = "Gridbak_" + quality;
        SetAllSprite(ResourceType.Public, spr, spriteName);
    }
    public static void SetEquipBgGrid(UISprite spr, int part)
    {
        string spriteName = "equipback_" + part;
        SetAllSprite(ResourceType.Public, spr, spriteName);
    }

    /// <summary>
    /// Returns a sprite name for currency codes 100, 103 and 105, and null for any other code.
    /// </summary>
    public static string GetMoneyIcon(int type)
    {
        switch (type)
        {
            case 100:
                return "Gold";
            case 103:
                return "Diamond_lock";
            case 105:
                return "Diamond";
            default:
                return null;
        }
    }

    /// <summary>
    /// Loads the item box clone template on every read.
    /// </summary>
    public static GameObject iconBox
    {
        get
        {
            return ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/RolePackagePanel/BoxForClone");
        }
    }

    #endregion

    //初始化
    static void InitPublicAtlas()
    {
        // Built once: it scans the atlas folder on disk for prefabs whose names start with
        // "public" and registers every sprite name they contain.
        if (m_publicSprites == null)
        {
            m_publicSprites = new Dictionary<string, UIAtlas>();
            // Directory.GetFiles reads the file system, so this depends on the Resources folder
            // existing on disk under Application.dataPath.
            string[] filePath = Directory.GetFiles(Application.dataPath + "/Resources/UI/Atlas/", "public*.prefab", SearchOption.AllDirectories);
            for (int i = 0; i < filePath.Length; i++)
            {
                string path = filePath[i];
                // Turns a disk path into a loader path. For dataPath +
                // "/Resources/UI/Atlas/public_0.prefab", dropping dataPath, then "/Resources/",
                // then the 7 characters of ".prefab" leaves "UI/Atlas/public_0".
                path = path.Substring(Application.dataPath.Length);
                path = path.Substring("/Resources/".Length);
                path = path.Substring(0, path.Length - 7);
                UIAtlas atlas = ResManager.Instance.SyncLoadUIAsset<UIAtlas>(path);
                if (atlas)
                {
                    for (int k = 0; k < atlas.spriteList.Count; k++)
                    {
                        UIAtlas ats = null;
                        // A name that is already registered is only logged with both atlas names;
                        // the first atlas keeps the entry.
                        if (m_publicSprites.TryGetValue(atlas.spriteList[k].name, out ats))
                        {
                            Common.ULogFile.sharedInstance.Log(atlas.name + "->" + atlas.spriteList[k].name + "==" + ats.name + "->" + atlas.spriteList[k].name);
                        }
                        else
                        {
                            m_publicSprites[atlas.spriteList[k].name] = atlas;
                        }
                    }
                }
            }
        }
    }

    public static UISpriteData SetAllIcon(ResourceType type, UISprite spr, string icon)
    {
        // Adds a prefix for each type before the lookup, e.g. Item with "6001" looks up
        // "item_6001"; types without a case use the icon name as given.
        string spriteName = icon;
        switch (type)
        {
            case ResourceType.Item:
                spriteName = "item_" + icon;
                break;
            case ResourceType.Equip:
                spriteName = "equip_" + icon;
                break;
            case ResourceType.Skill:
                spriteName = "Skill_" + icon;
                break;
            case ResourceType.Rune:
                spriteName = "rune_" + icon;
                break;
            case ResourceType.Monster:
                spriteName = "m_" + icon;
                break;
            case ResourceType.MainMenu:
                spriteName = "MenuIcon_" + icon;
                break;
            default:
                break;
        }
        return SetAllSprite(type, spr, spriteName);
    }
    /// <summary>
    /// 根据货币类型，设置货币icon到UISprite
    /// </summary>
    /// <param name="type"></param>
    /// <param name="spr"></param>
    /// <returns></returns>
    public static UISpriteData SetMoneyIcon(WealthType type, UISprite spr)
    {
        // Several currencies share one icon id. An unlisted type leaves icon null, so SetAllIcon
        // searches for "item_", which clears the sprite name unless a sprite with exactly that
        // name exists.
        string icon = null;
        switch (type)
        {
            case WealthType.Gold:
                icon = "6001";
                break;
            case WealthType.BindGold:
                icon = "6001";
                break;
            case WealthType.Diamond:
                icon = "6004";
                break;
            case WealthType.Prestige:
                icon = "6006";
                break;
            case WealthType.Honor:
                icon = "6006";
                break;
            case WealthType.BindDiamond:
                icon = "6002";
                break;
            case WealthType.PurpleEssence:
                icon = "6008";
                break;
            case WealthType.GoldenEssence:
                icon = "6008";
                break;
            case WealthType.Exploit:
                icon = "177";
                break;
            case WealthType.GuildContribution:
                icon = "6006";
                break;
            case WealthType.MagicCrystal:
                icon = "520";
                break;
        }
        return SetAllIcon(ResourceType.Item, spr, icon);
    }
    /// <summary>
    /// 通过资源名直接设置图标，在该类型的图集中查找图片。
    /// 找不到时清空图片名。
    /// </summary>
    /// <param name="type">资源类型</param>
    /// <param name="spr">需设置的UISprite</param>
    /// <param name="sprName">图片名称</param>
    /// <returns>UISpriteData: 设置的图标数据</returns>
    public static UISpriteData SetAllSprite(ResourceType type, UISprite spr, string sprName)
    {
        // Returns without touching the sprite when either argument is missing, so the previous
        // image stays visible.
        if (spr == null || string.IsNullOrEmpty(sprName))
        {
            return null;
        }

        UIAtlas atlas = null;
        // Each type names its atlas series, but the names matter only on the first lookup for that
        // type, because GetAtlas then caches the map. Item searches the item and gem series,
        // Monster searches two series, and Rune shares Equip's series but keeps a separate map.
        switch (type)
        {
            case ResourceType.Item:
                atlas = GetAtlas(type, sprName, "Itemicon_0", "Gemicon_0");
                break;
            case ResourceType.Equip:
                atlas = GetAtlas(type, sprName, "Equipicon_0");
                break;
            case ResourceType.Skill:
                atlas = GetAtlas(type, sprName, "Skillicon_0");
                break;
            case ResourceType.Public:
                atlas = GetAtlas(type, sprName, "public_0");
                break;
            case ResourceType.Expression:
                atlas = GetAtlas(type, sprName, "Expression");
                break;
            case ResourceType.Login:
                atlas = GetAtlas(type, sprName, "LoginUI_0");
                break;
            case ResourceType.MainMenu:
                atlas = GetAtlas(type, sprName, "Menu_1");
                break;
            case ResourceType.Tittle:
                atlas = GetAtlas(type, sprName, "tittle_0");
                break;
            case ResourceType.Rune:
                atlas = GetAtlas(type, sprName, "Equipicon_0");
                break;
            case ResourceType.Guild:
                atlas = GetAtlas(type, sprName, "Guild");
                break;
            case ResourceType.Monster:
                atlas = GetAtlas(type, sprName, "Monster_0", "MonsterManual");
                break;
            case ResourceType.BubbleExpression:
                atlas = GetAtlas(type, sprName, "BubbleExpression_0");
                break;
            default:
                break;
        }

        if (atlas != null)
        {
            // Sets both the atlas and the name so the sprite renders from the atlas that actually
            // holds the name.
            spr.atlas = atlas;
            spr.spriteName = sprName;

            // When height follows width, the aspect ratio is recomputed from the new sprite's
            // padded size. Example: a 60x30 sprite with horizontal padding 2+2 and vertical
            // padding 1+1 gives 64/32 = 2.0. Title sprites have zero padding, so only their raw
            // size counts.
            if (spr.keepAspectRatio == UIWidget.AspectRatioSource.BasedOnWidth)
            {
                UISpriteData spriteData = atlas.GetSprite(sprName);
                if (spriteData != null)
                {
                    spr.aspectRatio = (float)(spriteData.width + spriteData.paddingLeft + spriteData.paddingRight) /
                        (spriteData.height + spriteData.paddingTop + spriteData.paddingBottom);

                    // The width is changed and then restored so the widget reapplies its size with
                    // the new aspect ratio; assigning the same width alone may not trigger that
                    // update.
                    int oldWidth = spr.width;
                    spr.width = oldWidth + 1;
                    spr.width = oldWidth;
                }
            }

            // Returns the sprite data so callers can read its size or padding.
            return atlas.GetSprite(sprName);
        }
        else
        {
            // No atlas in the series holds the name, so the sprite is blanked instead of keeping
            // its previous image.
            spr.spriteName = string.Empty;
            return null;
        }
    }

    
    //按资源类型记录图片名所在的图集
    static Dictionary<string, UIAtlas>[] allAtlas = new Dictionary<string, UIAtlas>[(int)ResourceType.Num];
    
    /// <summary>
    /// 在全部图集中取得某类型图片
    /// </summary>
    /// <param name="type"></param>
    /// <param name="iconName"></param>
    /// <param name="atlasName"></param>
    /// <returns></returns>
    public static UIAtlas GetAtlas(ResourceType type, string iconName, params string[] atlasName)
    {
        // Enum values at or above Num return null instead of indexing past the cache.
        int typeIndex = (int)type;
        if (typeIndex >= allAtlas.Length)
        {
            return null;
        }
        // The atlas names are read only here, on the first call for a type; later calls with
        // different names reuse the map already built.
        if (allAtlas[typeIndex] == null)
        {
            InitAtlas(typeIndex, atlasName);
        }
        UIAtlas atlas = null;
        // A name missing from every atlas in the series yields null.
        allAtlas[typeIndex].TryGetValue(iconName, out atlas);
        return atlas;
    }
    
    //初始化
    static void InitAtlas(int index, params string[] atlasName)
    {
        // Builds one type's sprite-name map from each atlas series in order; a name seen earlier,
        // in the same series or an earlier one, keeps its first atlas.
        if (allAtlas[index] == null)
        {
            Dictionary<string, UIAtlas> Atlas = new Dictionary<string, UIAtlas>();
            for (int j = 0; j < atlasName.Length; j++)
            {
                if (atlasName[j] != null)
                {
                    bool isTry = true;
                    int k = 0;
                    // The number after '_' is the first index to try: "Itemicon_0" starts at
                    // Itemicon_0 and "Menu_1" at Menu_1. "Expression" has no number and starts at
                    // Expression_0. The suffix must be an integer, because Convert.ToInt32 throws
                    // otherwise.
                    string[] name = atlasName[j].Split('_');
                    if (name.Length >= 2)
                    {
                        k = System.Convert.ToInt32(name[1]);
                    }
                    // Loads numbered atlases k, k+1 and so on until one is missing, then tries the
                    // base name once and stops. Example: Itemicon_0 and Itemicon_1 exist but
                    // Itemicon_2 does not, so Itemicon is loaded next, its sprites are added if it
                    // exists, and the loop ends.
                    do
                    {
                        UIAtlas atlas = ResManager.Instance.SyncLoadUIAsset<UIAtlas>(loadPath + name[0] + "_" + k);
                        if (!atlas)
                        {
                            atlas = ResManager.Instance.SyncLoadUIAsset<UIAtlas>(loadPath + name[0]);
                            isTry = false;
                        }
                        if(atlas)
                        {
                            for (int t = 0; t < atlas.spriteList.Count; t++)
                            {
                                UIAtlas atlasTemp = null;
                                if (!Atlas.TryGetValue(atlas.spriteList[t].name, out atlasTemp))
                                {
                                    Atlas[atlas.spriteList[t].name] = atlas;
                                    // Title sprites get their padding zeroed as they are
                                    // registered; this changes the atlas's own sprite data, which
                                    // every user of that atlas sees.
                                    if (index == (int)ResourceType.Tittle)
                                    {
                                        UISpriteData sd = (atlas.spriteList[t]);
                                        sd.paddingBottom = 0;
                                        sd.paddingTop = 0;
                                        sd.paddingRight = 0;
                                        sd.paddingLeft = 0;
                                    }
                                }
                            }
                            k++;
                        }
                        else
                        {
                            // Reached only when the base-name fallback also failed; the series
                            // ends with whatever was already registered.
                            isTry = false;
                        }
                    } while (isTry == true);
                }
            }
            // Stored even when empty, so a type whose atlases are all missing is not scanned again
            // on later lookups.
            allAtlas[index] = Atlas;
        }
    }


}
