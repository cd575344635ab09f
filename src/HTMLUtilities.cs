/*
 * Turns chat message strings into lists of ChatNode and lays those nodes out as NGUI labels and
 * sprites under a parent transform. ParseContent cuts a string at "<t=TYPE>p3,p2,p1</t>" tags and
 * wraps loose text as type 0 nodes. ParseFaceInTextNode splits Text nodes wherever a face code
 * from the expression atlas appears. Draw walks a node list left to right, wraps rows at maxWidth,
 * and returns the y offset below the last row. Label skins load from prefabs on first use, and the
 * face tables are built once from the expression atlas's sprite names; both live in static fields
 * shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using UnityEngine;

/// <summary>
/// Every member is static. The static constructor fills only fixed tables, while skin prefabs and
/// the expression atlas are read lazily on first use.
/// </summary>
public class HTMLUtilities
{
    /// <summary>
    /// Kinds of face, chosen by the first character of an expression sprite name through
    /// s_prefixFlag: '#' gives Frame, '&amp;' gives LoopFrames and '^' gives Frames. That table
    /// never produces None or End.
    /// </summary>
    public enum TFaceType
    {
        None = -1,
        Frame = 0,
        LoopFrames,
        Frames,
        End
    }

    /// <summary>
    /// One face entry in s_supportedFace, keyed by its prefix. InitSupportedFace sets fps and loop
    /// from the type, and ParseFaceInTextNode copies loop into the face node's m_param3, which
    /// DrawImgae parses as the animation loop value.
    /// </summary>
    public class TFace
    {
        public TFaceType m_type;
        public string m_prefix;
        public int m_fps;
        protected int m_loop;
        /// <summary>
        /// For Frames faces, each read returns a fresh string "-N" with N from 0 to 19, so two
        /// reads of the same face can differ, and "-0" parses back to 0. Other types return the
        /// stored m_loop as text.
        /// </summary>
        public string loop
        {
            get {
                if (m_type == TFaceType.Frames)
                    return "-" + s_rand.Next(0, 20).ToString();
                return m_loop.ToString();
            }
        }
        /// <summary>
        /// One generator is shared by every TFace, so all Frames values come from a single random
        /// sequence.
        /// </summary>
        static System.Random s_rand = new System.Random();
        public TFace(TFaceType type, string prefix, int fps, int loop)
        {
            m_type = type;
            m_prefix = prefix;
            m_fps = fps;
            m_loop = loop;
        }
    }

    /// <summary>
    /// A face code marker and the number of characters taken from its position as the lookup key.
    /// With "#" and length 3, the text "ab#12c" yields the key "#12".
    /// </summary>
    public class TFacePrefix
    {
        public string m_prefix;
        public int m_blockLen;
        public TFacePrefix(string prefix, int len)
        {
            m_prefix = prefix;
            m_blockLen = len;
        }
    }

    public class KeyWordPair
    {
        public string key;
        public string val;
        public KeyWordPair(string k, string v)
        {
            key = k;
            val = v;
        }
    }

    /// <summary>
    /// Indexes s_labelSkin and s_skinColor. Values below End map one to one onto LabelSkinPrefab
    /// entries. Position and Laba sit after End, are never loaded themselves, and receive copies of
    /// the Guild and World skins.
    /// </summary>
    public enum TLabelType
    {
        Content = 0,
        Player,
        World,
        Private,
        Team,
        Guild,
        System,
        Console,
        Audio,
        QuickTeam,
        PlayerEx,
        ContentEx,
        End,
        Position,
        Laba,
        EndID
    }

    /// <summary>
    /// Sized to EndID and filled by InitUILabelSkin. An entry stays null when its prefab fails to
    /// load, and s_skinColor itself stays null until the first skin lookup.
    /// </summary>
    static UILabel[] s_labelSkin = null;
    static string[] s_skinColor = null;
    static string[] s_channelText = null;

    static StringBuilder s_strBuilder = null;
    static List<KeyWordPair> s_keywords = null;

    public const int KLoopFramesRepeatPerSecond = 5;
    public const int KLoopFramesOncePerSecond = 5;
    static GameObject s_lableGameObject = null;

    /// <summary>
    /// Enum names indexed by TLabelType value, built once in the static constructor.
    /// </summary>
    static string[] s_TLabelTypeName = new string[(int)TLabelType.EndID];

    /// <summary>
    /// Has KMaxPrefixNr slots, but only three are filled; ParseFaceInTextNode skips null slots.
    /// </summary>
    static TFacePrefix[] s_facesPrefix = null;
    static string[] LabelSkinPrefab = null;
    static int KMaxPrefixNr = 5;
    /// <summary>
    /// Maps an animated face prefix to its frame sprite names in atlas order, filled only for
    /// '&amp;' and '^' sprites. DrawImgae hands one of these lists to UISpriteAnimation.SetSprites.
    /// </summary>
    static Dictionary<string, List<string>> s_prefixSprs = null;
    /// <summary>
    /// Every sprite name in the expression atlas. ParseFaceInTextNode checks it to decide whether
    /// the two characters after a face code belong to the code.
    /// </summary>
    static List<string> s_expresionSprs = new List<string>();

    /// <summary>
    /// Maps a face prefix to its TFace. The first sprite seen for a prefix decides its type, fps
    /// and loop.
    /// </summary>
    static Dictionary<string, TFace> s_supportedFace = null;
    static Dictionary<char, TFaceType> s_prefixFlag = null;

    /// <summary>
    /// Maps an expression name to its required VIP level; built on the first read of expressionVip.
    /// </summary>
    static Dictionary<string, int> s_expressionVip = null;

    /// <summary>
    /// Fills only in-memory tables. Asset loading waits for InitUILabelSkin and InitSupportedFace.
    /// </summary>
    static HTMLUtilities()
    {
        for (TLabelType i = TLabelType.Content; i < TLabelType.EndID; i++)
        {
            s_TLabelTypeName[(int)i] = i.ToString();
        }

        // Each marker takes three characters, itself plus the next two, as the face key.
        s_facesPrefix = new TFacePrefix[KMaxPrefixNr];
        s_facesPrefix[0] = new TFacePrefix("#", 3);
        s_facesPrefix[1] = new TFacePrefix("&", 3);
        s_facesPrefix[2] = new TFacePrefix("^", 3);

        // One prefab path per TLabelType below End, in enum order from Content to ContentEx.
        // InitUILabelSkin reads index i for every i below End, so a new label type needs its path
        // at the matching position.
        LabelSkinPrefab = new string[] { 
            "UI/Skin/font/24_n_3", 
            "UI/Skin/font/24_g_1",
            "UI/Skin/font/24_n_4",
            "UI/Skin/font/24_n_8",
            "UI/Skin/font/24_n_6",
            "UI/Skin/font/24_n_7",
            "UI/Skin/font/24_n_9",
            "UI/Skin/font/24_n_5",
            "UI/Skin/font/24_n_7",
            "UI/Skin/font/24_n_7",
            "UI/Skin/font/24_g_1",
            "UI/Skin/font/24_n_3" 
        };

        // Maps the first character of a sprite name to its face type. InitSupportedFace uses it,
        // and prefixFlag exposes the same dictionary.
        s_prefixFlag = new Dictionary<char, TFaceType>();
        s_prefixFlag['#'] = TFaceType.Frame;
        s_prefixFlag['&'] = TFaceType.LoopFrames;
        s_prefixFlag['^'] = TFaceType.Frames;
    }

    /// <summary>
    /// Does its work only while s_labelSkin is null. For each type below End it loads the prefab
    /// synchronously, keeps the prefab's UILabel, switches it to the normal font and records its
    /// color as "#RRGGBB". A missing prefab leaves both entries null.
    /// </summary>
    private static void InitUILabelSkin()
    {
        if (s_labelSkin == null)
        {
            s_labelSkin = new UILabel[(int)TLabelType.EndID];
            s_skinColor = new string[(int)TLabelType.EndID];
            for (int i = 0; i < (int)TLabelType.End; i++)
            {
                var prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>(LabelSkinPrefab[i], null);
                s_labelSkin[i] = prefab == null ? null : prefab.GetComponent<UILabel>();
                if (s_labelSkin[i] != null)
                {
                    // The prefab's fontSize is saved before SetNormalFont and written back after
                    // it, so the skin keeps its authored size whatever the font call does.
                    int size = s_labelSkin[i].fontSize;
                    UIResourPath.SetNormalFont(s_labelSkin[i], FontStyle.Normal);
                    s_labelSkin[i].fontSize = size;


                    // Channels are scaled from 0..1 to 0..255 and truncated: r = 0.5 gives 127,
                    // written "7F", and r = 1.0 gives "FF".
                    ushort r = (ushort)(s_labelSkin[i].color.r * 255);
                    ushort g = (ushort)(s_labelSkin[i].color.g * 255);
                    ushort b = (ushort)(s_labelSkin[i].color.b * 255);

                    s_skinColor[i] = string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);

                    // The loop never reaches Position and Laba because they lie beyond End; they
                    // take the Guild and World entries when those load. If Guild or World fails to
                    // load, Position or Laba stays null as well.
                    if (i == (int)TLabelType.Guild)
                    {
                        s_skinColor[(int)TLabelType.Position] = s_skinColor[i];
                        s_labelSkin[(int)TLabelType.Position] = s_labelSkin[i];
                    }
                    else if (i == (int)TLabelType.World)
                    { //HTMLUtilities.TLabelType.World的颜色给HTMLUtilities.TLabelType.Laba
                        s_skinColor[(int)TLabelType.Laba] = s_skinColor[i];
                        s_labelSkin[(int)TLabelType.Laba] = s_labelSkin[i];
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds s_supportedFace, s_prefixSprs and s_expresionSprs from the expression atlas's sprite
    /// names, once. The dictionaries are created before the atlas check, so a missing atlas leaves
    /// them empty but non-null, and the build is not retried.
    /// </summary>
    private static void InitSupportedFace()
    {
        if (s_supportedFace != null)
        {
            return;
        }
        s_prefixSprs = new Dictionary<string, List<string>>();
        s_supportedFace = new Dictionary<string, TFace>();
        var atlas = UIResourPath.expression;
        if (atlas != null)
        {
            List<UISpriteData> spriteList = atlas.spriteList;
            for (int i = 0; i < spriteList.Count; ++i)
            {
                // Example: sprites "&12_1" and "&12_2" both give prefix "&12" and flag '&'. One
                // LoopFrames face "&12" is added, and s_prefixSprs["&12"] becomes ["&12_1",
                // "&12_2"].
                string temp = spriteList[i].name;
                string prefix = Prefix(ref temp);
                char faceFlag = temp[0];

                // A miss leaves ft at its default, Frame. Only the three known flags reach a case
                // below, so sprites with any other first character add no face entry, though they
                // still go into s_expresionSprs.
                TFaceType ft = TFaceType.End;
                s_prefixFlag.TryGetValue(faceFlag, out ft);

                // '#' faces are static (fps 0). '&' faces animate at 5 fps with loop 1. '^' faces
                // animate at 5 fps with a loop that TFace.loop randomizes on each read.
                switch (faceFlag)
                {
                    case '#':
                        if (!s_supportedFace.ContainsKey(prefix))
                        {
                            s_supportedFace.Add(prefix, new TFace(ft, prefix, 0, 0));
                        }
                        break;
                    case '&':
                        if (!s_supportedFace.ContainsKey(prefix))
                        {
                            s_supportedFace.Add(prefix, new TFace(ft, prefix, 5, 1));
                        }
                        break;
                    case '^':
                        if (!s_supportedFace.ContainsKey(prefix))
                        {
                            s_supportedFace.Add(prefix, new TFace(ft, prefix, 5, 0));
                        }
                        break;
                }

                // Frames are appended in atlas order, and that becomes the animation order. A
                // static '#' face keeps no frame list.
                if (faceFlag == '&' || faceFlag == '^')
                {
                    List<string> spriteNames = null;
                    if (!s_prefixSprs.TryGetValue(prefix, out spriteNames))
                    {
                        spriteNames = new List<string>();
                        s_prefixSprs.Add(prefix, spriteNames);
                    }
                    spriteNames.Add(temp);
                }

                s_expresionSprs.Add(temp);
            }
        }
    }
    //based on skin and type, pick which of the existing UILabel objects to apply as skin.
    private static UILabel GetSkin(TLabelType skin)
    {
        // Loads every skin on first use.
        if (s_labelSkin == null)
        {
            InitUILabelSkin();
        }
        // Types below End index the array directly. Position and Laba redirect to their source
        // skins, and None or any other value gives null.
        if ((int)skin >= 0 && (int)skin < (int)TLabelType.End)
        {
            return s_labelSkin[(int)skin];
        }
        if (skin == TLabelType.Position)
        {
            return GetSkin(TLabelType.Guild);
        }
        else if (skin == TLabelType.Laba)
        {
            return GetSkin(TLabelType.World);
        }
        return null;
    }

    /// <summary>
    /// Maps a node type to a skin and applies it through the TLabelType overload. Types not listed
    /// keep Content, as does a ChannelEx whose channel is not listed. For ChannelEx, ex is the
    /// channel id parsed from the node's m_param1.
    /// </summary>
    private static bool UseSkin(UILabel destLab, TNodeType type, int ex = 0)
    {
        TLabelType skin = TLabelType.Content;

        switch (type)
        {
            case TNodeType.Text:
                skin = TLabelType.Content;
                break;
            case TNodeType.Player:
                skin = TLabelType.Player;
                break;
            case TNodeType.Item:
                skin = TLabelType.Content;
                break;
            case TNodeType.Rune:
                skin = TLabelType.Content;
                break;
            case TNodeType.Image:
                skin = TLabelType.Content;
                break;
            case TNodeType.Position:
                skin = TLabelType.Position;
                break;
            case TNodeType.Equipment:
                skin = TLabelType.Content;
                break;
            case TNodeType.Private:
                skin = TLabelType.Content;
                break;
            case TNodeType.Team://暂时用一样
                skin = TLabelType.QuickTeam;
                break;
            case TNodeType.TeamS://暂时用一样
                skin = TLabelType.QuickTeam;
                break;
            case TNodeType.PlayerEx:
                skin = TLabelType.PlayerEx;
                break;
            case TNodeType.TextEx:
                skin = TLabelType.ContentEx;
                break;
            case TNodeType.Guild:
                skin = TLabelType.Content;
                break;
            case TNodeType.Audio:
                skin = TLabelType.Private;
                break;
            case TNodeType.LoopTaskDonate:
                skin = TLabelType.Content;
                break;
            case TNodeType.MapInfo:
                skin = TLabelType.QuickTeam;
                break;
            case TNodeType.ChannelEx:
                switch ((ChatChannel)ex)
                {
                    case ChatChannel.WORLD: skin = TLabelType.World; break;
                    case ChatChannel.PRIVATE: skin = TLabelType.Private; break;
                    case ChatChannel.SYSTEM: skin = TLabelType.System; break;
                    case ChatChannel.CLIQUE: skin = TLabelType.Guild; break;
                    // ChatChannel.END maps to the Console skin.
                    case ChatChannel.END: skin = TLabelType.Console; break;
                    case ChatChannel.LABA: skin = TLabelType.Laba; break;
                    case ChatChannel.TEAM: skin = TLabelType.Team; break;
                }
                break;
        }
        return UseSkin(destLab, skin);
    }
    //based on skin and type, pick which of the existing UILabel objects to apply as skin.
    private static bool UseSkin(UILabel destLab, TLabelType skin)
    {
        UILabel srcLab = GetSkin(skin);
        // Returns false without touching destLab when either label is missing, such as when the
        // skin prefab failed to load. The label then keeps whatever font and color the caller set
        // before.
        if (destLab != null && srcLab != null)
        {
            // A skin with a dynamic font copies only trueTypeFont, and any other skin copies only
            // bitmapFont; the other font field on destLab keeps its earlier value.
            if (srcLab.trueTypeFont != null)
            {
                destLab.trueTypeFont = srcLab.trueTypeFont;
            }
            else
            {
                destLab.bitmapFont = srcLab.bitmapFont;
            }
            destLab.color = srcLab.color;
            destLab.fontSize = srcLab.fontSize;
            destLab.fontStyle = srcLab.fontStyle;
            destLab.overflowMethod = srcLab.overflowMethod;
            destLab.spacingX = srcLab.spacingX;
            destLab.spacingY = srcLab.spacingY;
            destLab.supportEncoding = srcLab.supportEncoding;
            destLab.applyGradient = srcLab.applyGradient;
            destLab.gradientTop = srcLab.gradientTop;
            destLab.gradientBottom = srcLab.gradientBottom;
            destLab.effectStyle = srcLab.effectStyle;
            destLab.effectColor = srcLab.effectColor;
            destLab.effectDistance = srcLab.effectDistance;
            destLab.keepCrispWhenShrunk = srcLab.keepCrispWhenShrunk;
            if (skin == TLabelType.ContentEx)
            {
                // ContentEx text is dimmed after the copy. Each channel moves 70% of the way
                // toward Color.gray (0.5), so white becomes 1 + (0.5 - 1) × 0.7 = 0.65.
                destLab.color = Color.Lerp(destLab.color, Color.gray, 0.7f);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Parses one tag of the form "&lt;t=TYPE&gt;p3,p2,p1&lt;/t&gt;" into node; only two commas are
    /// split, so m_param1 keeps any later commas. Trace for "&lt;t=3&gt;a,b,c&lt;/t&gt;": '&gt;' is
    /// at 4, so the type is "3". The commas at 6 and 8 give m_param3 "a" and m_param2 "b", and the
    /// text before "&lt;/t&gt;" gives m_param1 "c".
    /// </summary>
    private static void ParseNode(ref string tmp, string flag_s, string flag_e, ref ChatNode node)
    {
        if (node != null && tmp.Length > 0)
        {
            int nlen = 0;
            // The search starts after flag_s. With no '>' or an empty type such as "<t=>", m_type
            // is left unchanged. A non-numeric type makes Convert.ToInt32 throw, and ParseContent
            // catches that.
            int type_s = tmp.IndexOf(">", flag_s.Length);
            if (type_s > flag_s.Length && type_s < tmp.Length)
            {
                nlen = type_s - flag_s.Length;
                if (nlen >= 0)
                {
                    string s = tmp.Substring(flag_s.Length, nlen);
                    node.m_type = System.Convert.ToInt32(s);
                }
                else
                {
                    node.m_type = 0;
                }
            }
            // A missing comma gives -1, which still passes the length test. nlen is then negative
            // and the field is set to "".
            int param3_s = tmp.IndexOf(",", type_s + 1);
            if (param3_s < tmp.Length)
            {
                nlen = param3_s - type_s - 1;
                string s = nlen > 0 ? tmp.Substring(type_s + 1, nlen) : "";
                node.m_param3 = s;
            }

            int param2_s = tmp.IndexOf(",", param3_s + 1);
            if (param2_s < tmp.Length)
            {
                nlen = param2_s - param3_s - 1;
                string s = nlen > 0 ? tmp.Substring(param3_s + 1, nlen) : "";
                node.m_param2 = s;
            }

            // m_param1 runs from just after the second comma to just before the closing flag; an
            // empty span gives "".
            nlen = tmp.Length - flag_e.Length - (param2_s + 1);
            string s1 = nlen > 0 ? tmp.Substring(param2_s + 1, nlen) : "";
            node.m_param1 = s1;
        }
    }

    /// <summary>
    /// A piece counts as a plain word when it has at most 20 characters and no entity,
    /// "&lt;br&gt;", carriage return or Chinese text. The check includes the trailing space
    /// ProcessWord appends, so the word itself can have at most 19 characters.
    /// </summary>
    static bool IsWord(ref string str)
    {
        if (str.Length <= 20 && !(str.Contains("&nbsp;")
            || str.Contains("&gt;") || str.Contains("&lt;")
            || str.Contains("<br>") || str.Contains("\r")
            || Common.StringUtils.HasChinese(ref str)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Splits every Text and TextEx node at spaces. The first piece stays in the node, and each
    /// further piece becomes a new node right after it, in order. Each piece gets a trailing space
    /// and is retyped Word or Text by IsWord, so a TextEx node does not stay TextEx. Example: "go
    /// to town" gives "go ", "to " and "town ".
    /// </summary>
    private static void ProcessWord(List<ChatNode> msg)
    {
        if (msg != null)
        {
            for (int i = 0; i < msg.Count; i++)
            {
                ChatNode node = msg[i];
                if (node.m_type == (int)TNodeType.Text || node.m_type == (int)TNodeType.TextEx)
                {
                    string[] words = node.m_param1.Split(new char[] { ' ' });
                    if (words.Length > 0)
                    {
                        node.m_param1 = words[0] + ' ';
                        node.m_type = IsWord(ref node.m_param1) ? (int)TNodeType.Word : (int)TNodeType.Text;
                        for (int j = 1; j < words.Length; j++)
                        {
                            var nodeNew = Singleton<ChatManager>.Instance.GetEmptyNode();
                            nodeNew.m_param1 = words[j] + ' ';
                            nodeNew.m_type = IsWord(ref nodeNew.m_param1) ? (int)TNodeType.Word : (int)TNodeType.Text;
                            msg.Insert(i + 1, nodeNew);
                            // Steps past the inserted node so the outer loop does not split it
                            // again.
                            ++i;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fills trunk with a UISprite of the node's display size and places it in the current row of
    /// line, centred at curWidth + width/2 and offy - height/2. Draw passes its x cursor as
    /// curWidth and its row height as maxHeight, which this raises to the sprite height when the
    /// sprite is taller.
    /// </summary>
    private static GameObject DrawImgae(GameObject line, GameObject trunk, ChatNode curNode, UIAtlas atlas, UIEventListener.VoidDelegate event_call, string sprName, float curWidth, float offy, float oldmaxHeight, ref float maxHeight)
    {
        UISprite sprite = NGUITools.AddMissingComponent<UISprite>(trunk);
        sprite.enabled = true;
        sprite.atlas = atlas;
        sprite.width = curNode.displayWidth;
        sprite.height = curNode.displayHeight;
        sprite.type = UIBasicSprite.Type.Sliced;

        if (curNode.m_type != (int)TNodeType.ImageEx && curNode.m_type != (int)TNodeType.ChannelEx)
        {
            // For faces, m_param2 carries frames per second and m_param3 the loop value; an
            // unparsable value reads as 0. With fps above 0, the frames come from prefixSprs under
            // sprName, the face prefix. Otherwise sprName is shown as a single image. Audio passes
            // through this branch too, so its sprite name is set here even without a callback.
            int loopPersecond; int.TryParse(curNode.m_param2, out loopPersecond);
            int loopPersecondLoopType; int.TryParse(curNode.m_param3, out loopPersecondLoopType);
            if (loopPersecond > 0)
            {
                UISpriteAnimation tUISpriteAnimation = NGUITools.AddMissingComponent<UISpriteAnimation>(trunk);
                tUISpriteAnimation.enabled = true;
                tUISpriteAnimation.framesPerSecond = loopPersecond;
                tUISpriteAnimation.loop = loopPersecondLoopType;
                List<string> outNames = null;
                if (prefixSprs.TryGetValue(sprName, out outNames))
                {
                    tUISpriteAnimation.SetSprites(outNames);
                }
            }
            else
            {
                sprite.spriteName = sprName;
            }
        }

        // ImageEx and Audio (the voice speaker) are clickable only when a callback is given, and
        // without one an ImageEx's sprite name is never set. ChannelEx always gets a collider and
        // a listener, but no onClick handler here.
        if (curNode.m_type == (int)TNodeType.ImageEx || curNode.m_type == (int)TNodeType.Audio)
        {
            if (event_call != null)
            {
                sprite.spriteName = sprName;
                BoxCollider boxCollider = NGUITools.AddMissingComponent<BoxCollider>(trunk);
                boxCollider.enabled = true;
                boxCollider.center = new Vector3(0, 0, 0);
                boxCollider.size = new Vector3(curNode.displayWidth, curNode.displayHeight, 1);
                UIEventListener listener = UIEventListener.Get(trunk);
                listener.parameter = curNode;
                listener.onClick = event_call;
                curNode.Retain();

                UIButtonColor btnColor = NGUITools.AddMissingComponent<UIButtonColor>(trunk);
                btnColor.enabled = true;
                btnColor.tweenTarget = trunk;
                btnColor.hover = Color.red;
                // The pressed tint is 60% of the sprite color with alpha kept, so white becomes
                // (0.6, 0.6, 0.6).
                btnColor.pressed = new Color(sprite.color.r * 0.6f, sprite.color.g * 0.6f, sprite.color.b * 0.6f, sprite.color.a);
                btnColor.duration = 0;
            }

        }
        else if (curNode.m_type == (int)TNodeType.ChannelEx)
        {
            sprite.spriteName = sprName;
            BoxCollider boxCollider = NGUITools.AddMissingComponent<BoxCollider>(trunk);
            boxCollider.enabled = true;
            boxCollider.center = new Vector3(0, 0, 0);
            boxCollider.size = new Vector3(curNode.displayWidth, curNode.displayHeight, 1);
            UIEventListener listener = UIEventListener.Get(trunk);
            listener.parameter = curNode;
            curNode.Retain();

            UIButtonColor btnColor = NGUITools.AddMissingComponent<UIButtonColor>(trunk);
            btnColor.enabled = true;
            btnColor.tweenTarget = trunk;
            btnColor.duration = 0;
        }

        if (maxHeight < sprite.height)
        {
            maxHeight = sprite.height;
        }


        trunk.layer = line.layer;
        // The parent is set before the local position, so the position is measured inside the
        // line.
        trunk.transform.parent = line.transform;
        trunk.transform.localPosition = new Vector3(curWidth + curNode.displayWidth / 2, offy - curNode.displayHeight / 2, -1);
        trunk.transform.localScale = Vector3.one;
        trunk.transform.localRotation = Quaternion.identity;

        return trunk;
    }
    /// <summary>
    /// Builds a label for a link-style node, such as a player, item, equipment or rune, in the
    /// current row. It applies the default font, then the node type's skin, then a quality color
    /// for goods, and adds a click collider when event_call is given. It raises maxHeight to the
    /// node's display height.
    /// </summary>
    private static GameObject DrawLableLinked(GameObject line, GameObject trunk, ChatNode curNode, UIEventListener.VoidDelegate event_call, float curWidth, float offy, ref float maxHeight)
    {
        var bitmapFont = UIResourPath.normalFont;
        trunk.transform.parent = line.transform;
        trunk.transform.localRotation = Quaternion.identity;
        trunk.transform.localScale = Vector3.one;
        trunk.layer = line.layer;
        UILabel label = NGUITools.AddMissingComponent<UILabel>(trunk);
        label.pivot = UIWidget.Pivot.Center;
        label.supportEncoding = false;
        label.applyGradient = false;
        label.depth = (int)TenginDepth.BOTTOM_WORD;
        label.color = Color.white;
        // The normal font goes in as trueTypeFont when dynamic and as bitmapFont otherwise;
        // UseSkin below may replace it.
        if (bitmapFont != null && bitmapFont.isDynamic) { label.trueTypeFont = bitmapFont.dynamicFont; }
        else { label.bitmapFont = bitmapFont; }
        
        {
            // ChannelEx nodes keep the channel id in m_param1, and every other type passes 0.
            int ex = 0;
            if (curNode.m_type == (int)TNodeType.ChannelEx)
            {
                int.TryParse(curNode.m_param1, out ex);
            }
            UseSkin(label, (TNodeType)curNode.m_type, ex);
        }
        
        // Goods names get the color that GoodsValue.GetColor gives for their quality, replacing
        // the skin color.
        if(curNode.m_type == (int)TNodeType.Equipment || curNode.m_type == (int)TNodeType.Item || curNode.m_type == (int)TNodeType.Rune)
        {
            //区分装备名字
            int quality = 0;
            if(curNode.m_type == (int)TNodeType.Item)
            {
                // Item quality comes straight from m_param3. A non-numeric value throws, and
                // Draw's catch then stops the rest of the layout.
                quality = System.Convert.ToInt32(curNode.m_param3);
            }
            else if(curNode.m_type == (int)TNodeType.Equipment)
            {
                int itemId = 0;
                int.TryParse(curNode.m_param2, out itemId);
                // The id comes from m_param2, falling back to m_param1 when that is missing or 0.
                // Ids below 30000 are looked up in the item table and all others in the equipment
                // table, so 12000 reads Cfgitem and 40000 reads Cfgequipment; an unknown id gives
                // quality 0.
                if (0 == itemId)
                {
                    int.TryParse(curNode.m_param1, out itemId);
                }
                if(itemId < 30000)
                {
                    Database.Cfgitem item = Database.Cfgitem.GetFromDict(itemId);
                    quality = (item == null) ? 0 : item.quality;
                }
                else
                {
                    Database.Cfgequipment equip = Database.Cfgequipment.Get(itemId);
                    quality = (equip == null) ? 0 : equip.QualityType;
                }
            }
            else if (curNode.m_type == (int)TNodeType.Rune)
            {
                int itemId = 0;
                int.TryParse(curNode.m_param1, out itemId);
                Database.Cfgrune rune = Database.Cfgrune.Get(itemId);
                quality = (rune == null) ? 0 : rune.quality;
            }
            Color color = Goods.GoodsValue.GetColor(quality);
            label.color = color;
        }

        // The x centre uses the measured text width from GetDisplayTextWidth, while the y centre
        // uses the node's display height.
        trunk.transform.localPosition = new Vector3(curWidth + curNode.GetDisplayTextWidth(label) / 2, offy - curNode.displayHeight / 2, -1);

        if (event_call != null)
        {
            BoxCollider boxCollider = NGUITools.AddMissingComponent<BoxCollider>(trunk);
            boxCollider.enabled = true;
            boxCollider.center = new Vector3(0, 0, -0.25f);//前后去交叉区
            // The collider matches the label's size, so the whole text is clickable.
            boxCollider.size = new Vector3(label.width, label.height, 1);
            UIButtonColor btnColor = NGUITools.AddMissingComponent<UIButtonColor>(trunk);
            btnColor.enabled = true;
            btnColor.tweenTarget = trunk;
            btnColor.hover = Color.red;
            btnColor.pressed = new Color(label.color.r * 0.6f, label.color.g * 0.6f, label.color.b * 0.6f, label.color.a);
            // defaultColor is the final quality color, so the button returns to it after hover or
            // press rather than to the skin color.
            btnColor.defaultColor = label.color;
            btnColor.duration = 0;
            UIEventListener listener = UIEventListener.Get(trunk);
            listener.parameter = curNode;
            listener.onClick = event_call;
            curNode.Retain();
        }

        if (maxHeight < curNode.displayHeight)
        {
            maxHeight = curNode.displayHeight;
        }

        return trunk;
    }

    public static Dictionary<string, int> expressionVip
    {
        get
        {
            // Built on the first read from CfgVIP_expression. A repeated expression is logged, and
            // the first level is kept.
            if(s_expressionVip == null)
            {
                s_expressionVip = new Dictionary<string, int>();
                foreach (var rec in Database.CfgVIP_expression.GetAll())
                {
                    if (!s_expressionVip.ContainsKey(rec.expression))
                    {
                        s_expressionVip.Add(rec.expression, rec.VIP_LEVEL);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Repeat expression config:" + rec.expression);
                    }
                }
            }
            return s_expressionVip;
        }
    }
    public static Dictionary<string, TFace> supportedFace
    {
        get
        {
            // Builds the face tables on first read.
            if (s_supportedFace == null)
            {
                InitSupportedFace();
            }
            return s_supportedFace;
        }
    }
    public static string GetColorByRRGGBB(TLabelType skin)
    {
        // Player always gives "#FFD700". Other types read s_skinColor, which is null until a skin
        // lookup has run InitUILabelSkin. An entry is null when its prefab failed to load, and
        // Position and Laba share Guild's and World's colors.
        if (skin == TLabelType.Player)
            return "#FFD700";
        return s_skinColor[(int)skin];
    }
    public static Dictionary<string, List<string>> prefixSprs
    {
        get
        {
            // Builds the face tables if needed, because all of them are filled together.
            if (s_prefixSprs == null)
            {
                InitSupportedFace();
            }
            return s_prefixSprs;
        }
    }
    public static Dictionary<char, TFaceType> prefixFlag
    {
        get
        {
            // Not lazy; the static constructor fills this table.
            return s_prefixFlag;
        }
    }
    /// <summary>
    /// Removes NGUI color tags "[RRGGBB]" and "[-]" from ori in place and returns one range per
    /// opening tag. from and to are indexes into the stripped text. Example: "[FF0000]ab[-]cd"
    /// becomes "abcd" with one range from 0 to 2 whose color is "[FF0000]".
    /// </summary>
    public static List<UILableColorRange> ParseColor(ref string ori)
    {
        var returnObj = new List<UILableColorRange>();
        UILableColorRange lastObj = null;
        int nMax = 0;
        int j = 0;
        if (!string.IsNullOrEmpty(ori))
        {
            int i = 0;
            while (i < ori.Length)
            {
                // A bracketed six-character run counts as a color only when ParseColor24 followed
                // by EncodeColor24 gives back the same uppercase text. Other bracketed text stays
                // in the string.
                if (i + 7 < ori.Length && ori[i] == '[' && ori[i + 7] == ']')
                {
                    Color tempColor = NGUIText.ParseColor24(ori, i + 1);
                    string temp = ori.Substring(i + 1, 6).ToUpper();
                    if (NGUIText.EncodeColor24(tempColor) == temp)
                    {
                        UILableColorRange color = new UILableColorRange();
                        color.color = ori.Substring(i, 8);
                        color.from = i;
                        returnObj.Add(color);
                        lastObj = color;
                        // After a removal i stays put, so the character that slid into position i
                        // is checked next.
                        ori = ori.Remove(i, 8);
                        continue;
                    }
                }
                if (i + 2 < ori.Length && ori[i] == '[' && ori[i + 1] == '-' && ori[i + 2] == ']')
                {
                    ori = ori.Remove(i, 3);
                    // A range is open while to <= from. A closing tag first closes the latest
                    // range if that range is still open.
                    if (lastObj != null && lastObj.to <= lastObj.from)
                    {
                        lastObj.to = i;
                    }
                    else//嵌套, [-]
                    {
                        // Otherwise the code walks back to the most recent open range and closes
                        // it. Its end gets 11 added for each range opened after it: one
                        // 8-character opening tag plus one 3-character closing tag.
                        nMax = returnObj.Count;
                        j = nMax - 1;
                        for (; j >= 0; j--)
                        {
                            if (returnObj[j].to <= returnObj[j].from)
                            {
                                returnObj[j].to = i + (nMax - j - 1) * 11;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    ++i;
                }
            }
            // A last range still open runs to the end of the stripped text.
            if (lastObj != null && lastObj.to <= lastObj.from)
            {
                lastObj.to = ori.Length;
            }
        }
        return returnObj;
    }

    /// <summary>
    /// Splits content into nodes. Loose text before a tag, or text with no tag at all, is wrapped
    /// as "&lt;t=0&gt;,,text&lt;/t&gt;", so it becomes a type 0 node with the text in m_param1. A
    /// tag runs through its "&lt;/t&gt;", or to the end of the string when unclosed. Example: "hi
    /// &lt;t=1&gt;x,y,z&lt;/t&gt;" gives a type 0 node "hi " and a type 1 node with m_param3 "x",
    /// m_param2 "y" and m_param1 "z". An empty string gives an empty list.
    /// </summary>
    public static List<ChatNode> ParseContent(string content)
    {
        List<ChatNode> msg = new List<ChatNode>();
        try
        {
            string src = content;
            string word = "";
            int flag_s = 0;
            int flag_e = 0;
            while (src.Length > 0)
            {
                flag_s = src.IndexOf("<t=", 0);
                if (flag_s > 0)
                {
                    word = src.Substring(0, flag_s);
                    word = "<t=0>,," + word + "</t>";
                    src = src.Remove(0, flag_s);
                }
                else if (flag_s < 0)
                {
                    word = "<t=0>,," + src + "</t>";
                    src = "";
                }
                else
                {
                    flag_e = src.IndexOf("</t>", flag_s);
                    if (flag_e > 0)
                    {
                        // Cuts the whole tag, including "</t>", and removes it from src, so the
                        // next pass starts after it.
                        word = src.Substring(flag_s, flag_e - flag_s + "</t>".Length);
                        src = src.Remove(flag_s, flag_e - flag_s + "</t>".Length);
                    }
                    else
                    {
                        // An unclosed tag takes the rest of the string and gets a closing flag
                        // appended, so ParseNode can trim it the same way.
                        word = src + "</t>";
                        src = "";
                    }
                }
                {
                    var node = Singleton<ChatManager>.Instance.GetEmptyNode();
                    ParseNode(ref word, "<t=", "</t>", ref node);
                    msg.Add(node);
                }
            }
        }
        catch (Exception)
        {
            // Any exception, such as a non-numeric type, drops the nodes parsed so far and returns
            // a single text node holding the whole content.
            var node = Singleton<ChatManager>.Instance.GetTextNode(content);
            msg.Add(node);
        }
        return msg;
    }
    /// <summary>
    /// Splits Text nodes wherever a known face code appears and inserts face nodes from
    /// GetFramesImage in their place. The list is changed in place and also returned. After each
    /// split, the for loop moves on to the node that holds the remaining text, so the faces in one
    /// node are found one at a time.
    /// </summary>
    public static List<ChatNode> ParseFaceInTextNode(List<ChatNode> msg)
    {
        if (s_supportedFace == null)
        {
            InitSupportedFace();
        }
        for (int index = 0; index < msg.Count; ++index)
        {
            if (msg[index].m_type == (int)TNodeType.Text)
            {
                int srcLen = msg[index].m_param1.Length;
                TFace value = null;
                int pos = 0;
                int absPos = -1;
                int blockLen = 0;
                // Each pass finds the earliest position at or after pos where any marker occurs
                // with room for its whole block. If none occurs, absPos stays at srcLen and the
                // loop ends.
                while (pos >= 0 && pos < srcLen)
                {
                    blockLen = -1;
                    int newPos = -1;
                    absPos = srcLen;
                    for (int prefixIndex = 0; prefixIndex < KMaxPrefixNr; ++prefixIndex)
                    {
                        if (s_facesPrefix[prefixIndex] != null)
                        {
                            newPos = msg[index].m_param1.IndexOf(s_facesPrefix[prefixIndex].m_prefix, pos);
                            if (newPos >= 0 && newPos + s_facesPrefix[prefixIndex].m_blockLen <= srcLen && newPos < absPos)
                            {
                                absPos = newPos;
                                blockLen = s_facesPrefix[prefixIndex].m_blockLen;
                            }
                        }
                    }
                    pos = absPos;
                    // The block, such as "&12", must be a key of s_supportedFace. An unknown block
                    // moves pos on by one character and the search repeats.
                    if (pos >= 0 && blockLen > 0 && s_supportedFace.TryGetValue(msg[index].m_param1.Substring(pos, blockLen), out value) && value != null)
                    {
                        // For a face at the start of the text, the face node goes before the text
                        // node and the code is cut from the text. The text node is dropped when
                        // nothing is left.
                        if (pos == 0)
                        {
                            var node = Singleton<ChatManager>.Instance.GetFramesImage(value);
                            node.m_param1 = msg[index].m_param1.Substring(pos, blockLen);
                            node.m_param3 = value.loop;
                            msg.Insert(index, node);
                            int idx = index + 1;
                            int removeLen = blockLen;
                            // If the code plus the next two characters is itself a sprite name,
                            // such as "&12_1", those two characters are removed along with the
                            // code.
                            if (pos + blockLen + 2 <= msg[idx].m_param1.Length && s_expresionSprs.Exists(o => o.Equals(msg[idx].m_param1.Substring(pos, blockLen + 2))))
                            {
                                removeLen += 2;
                            }
                            msg[idx].m_param1 = msg[idx].m_param1.Remove(pos, removeLen);
                            if (msg[idx].m_param1.Length == 0)
                            {
                                msg.RemoveAt(idx);
                            }
                            break;
                        }
                        // For a face at the end, the face node goes after the text node, and index
                        // skips over it.
                        if (pos + blockLen == srcLen)
                        {
                            var node = Singleton<ChatManager>.Instance.GetFramesImage(value);
                            node.m_param1 = msg[index].m_param1.Substring(pos, blockLen);
                            node.m_param3 = value.loop;
                            msg.Insert(index + 1, node);
                            msg[index].m_param1 = msg[index].m_param1.Remove(pos, blockLen);
                            ++index;
                            break;
                        }
                        // For a face in the middle, the text before it becomes a new node followed
                        // by the face node. The original node keeps only the text after the code.
                        var textNode = Singleton<ChatManager>.Instance.GetTextNode(msg[index].m_param1.Substring(0, pos));
                        msg.Insert(index, textNode);
                        ++index;
                        var faceNode = Singleton<ChatManager>.Instance.GetFramesImage(value);
                        faceNode.m_param1 = msg[index].m_param1.Substring(pos, blockLen);
                        faceNode.m_param3 = value.loop;
                        msg.Insert(index, faceNode);
                        int idx1 = index + 1;
                        int removeLen1 = blockLen;
                        if (pos + blockLen + 2 <= msg[idx1].m_param1.Length && s_expresionSprs.Exists(o => o.Equals(msg[idx1].m_param1.Substring(pos, blockLen + 2))))
                        {
                            removeLen1 += 2;
                        }
                        // Removing from 0 drops the leading text, which textNode now holds,
                        // together with the code.
                        msg[idx1].m_param1 = msg[idx1].m_param1.Remove(0, pos + removeLen1);
                        if (msg[idx1].m_param1.Length == 0)
                        {
                            msg.RemoveAt(idx1);
                        }
                        break;
                    }
                    if (pos < 0)
                        break;
                    ++pos;
                }
            }
        }
        return msg;
    }
    /// <summary>
    /// Returns the part of a sprite name before the first '_', or the whole name when there is
    /// none: "&amp;12_3" gives "&amp;12". spr is not changed.
    /// </summary>
    public static string Prefix(ref string spr)
    {
        int pos = spr.IndexOf('_');
        if (pos < 0)
        {
            return spr;
        }
        return spr.Substring(0, pos);
    }
    /// <summary>
    /// Lays out content under parent and returns the new y offset, below the last row drawn. All
    /// rows share one child object, line, placed at the incoming offy. maxHeight holds the x cursor
    /// in the current row, lineHeightMax the row's tallest item, and fOffy the row's y relative to
    /// line. objlist holds the current row's items so UpdatePos can align them. A null content or
    /// parent returns offy unchanged.
    /// </summary>
    public static float Draw(Transform parent, List<ChatNode> content, int maxWidth, float offy = 0.0f, UIEventListener.VoidDelegate event_call = null, bool isCheckBoxVisible = false, bool isBoxDisable = false, string textColor = null, bool labelNoEffect = false)
    {
        if (content == null || parent == null)
        {
            return offy;
        }
        try
        {
            // y轴偏移
            float fOffy = 0;

            // Holds the height of the row just finished and is passed on to DrawImgae.
            float originaloffy = 0;

            // 每行高度
            float lineHeightMax = 0;
            float maxHeight = 0;
            List<GameObject> objlist = new List<GameObject>();
            // pannel
            UIPanel panel = isCheckBoxVisible ? NGUIMonoBehaviour.GetComponentInParent<UIPanel>(parent) : null;

            GameObject line = null;
            for (int i = 0; i < content.Count; ++i)
            {
                // LoopTaskDonate nodes are skipped and draw nothing.
                if (content[i].m_type != (int)TNodeType.LoopTaskDonate)
                {
                    if (line == null)
                    {
                        line = new GameObject();
                        line.transform.parent = parent;
                        NGUITools.SetLayer(line, parent.gameObject.layer);
                        line.transform.localPosition = new Vector3(0, offy);
                        line.transform.localScale = Vector3.one;
                        line.transform.localRotation = Quaternion.identity;
                    }
                    GameObject trunk = null;
                    ChatNode node = content[i];
                    switch ((TNodeType)node.m_type)
                    {
                        case TNodeType.Image://图片加限制, 如果放不下单个的表情
                        case TNodeType.Audio:
                        case TNodeType.ImageEx:
                        case TNodeType.ChannelEx:
                            // An image that does not fit ends the row, and --i makes the loop try
                            // it again at the start of the next row.
                            if (maxHeight + node.displayWidth > maxWidth)
                            {
                                maxHeight = 0;
                                trunk = null;
                                offy -= lineHeightMax;
                                fOffy -= lineHeightMax;
                                originaloffy = lineHeightMax;
                                lineHeightMax = 0;
                                --i;
                                objlist.Clear();
                                continue;
                            }
                            UIAtlas atlas = null;
                            string name = node.m_param1;
                            switch ((TNodeType)node.m_type)
                            {
                                case TNodeType.Image:
                                    name = node.m_param1;
                                    atlas = UIResourPath.expression;
                                    break;
                                case TNodeType.ImageEx:
                                    name = "photo_mini";
                                    atlas = UIResourPath.public1Atlas;
                                    break;
                                case TNodeType.Audio:
                                    name = "speak_green";
                                    atlas = UIResourPath.public1Atlas;
                                    break;
                                // A ChannelEx node shows a channel badge; m_param1 is the channel
                                // id, which is mapped to a sprite name and its atlas.
                                case TNodeType.ChannelEx:
                                    int ex = 0;
                                    if (node.m_type == (int)TNodeType.ChannelEx)
                                    {
                                        int.TryParse(node.m_param1, out ex);
                                    }
                                    name = UIResourPath.GetChatChannel((ChatChannel)ex);
                                    atlas = UIResourPath.GetAtlas(ResourceType.Public, name, "public_1"); 
                                    break;
                            }
                            // Each trunk is named after its node type, and UpdatePos relies on the
                            // names "Image", "ImageEx" and "ChannelEx".
                            trunk = new GameObject(((TNodeType)node.m_type).ToString(), typeof(UISprite));
                            DrawImgae(line, trunk, node, atlas, event_call, name, maxHeight, fOffy, originaloffy, ref lineHeightMax);
                            trunk.GetComponent<UISprite>().depth = (int)TenginDepth.BOTTOM_WORD;
                            objlist.Add(trunk);
                            maxHeight += node.displayWidth;
                            break;
                        case TNodeType.Text:
                        case TNodeType.MapInfo:
                        case TNodeType.TextEx:
                            // Entities and line breaks are turned back into characters before
                            // measuring, so "<br>" and "\r" both become line breaks.
                            string fillText = node.m_param1.Replace("&nbsp;", " ").Replace("&gt;", ">").Replace("&lt;", "<").Replace("<br>", "\n").Replace("\r", "\n");
                            // Text that is empty or holds only line breaks moves down one display
                            // height, starts a new row and draws nothing.
                            if (fillText.Replace("\n", "").Length == 0)
                            {
                                maxHeight = 0;
                                trunk = null;
                                offy -= node.displayHeight;
                                fOffy -= node.displayHeight;
                                originaloffy = lineHeightMax;
                                lineHeightMax = 0;
                                objlist.Clear();
                                continue;
                            }
                            // textColor wraps the whole text in a color tag; ParseColor strips
                            // that tag again below and records it as a range.
                            if (!string.IsNullOrEmpty(textColor) && node.m_type != (int)TNodeType.World)
                            {
                                fillText = string.Format("[{0}]{1}[-]", textColor, fillText);
                            }
                            // From here on fillText holds no color tags, and colorRanges records
                            // where they were.
                            List<UILableColorRange> colorRanges = ParseColor(ref fillText);
                            // a and b bound the substring tried for the current label, with b
                            // exclusive. from is the fillText index where the current row's text
                            // began, and color offsets are measured from it.
                            int a = 0, b = 1;
                            int from = 0;
                            float labelWidth = 0;

                            while (a < fillText.Length)
                            {
                                labelWidth = 0;
                                trunk = new GameObject(((TNodeType)node.m_type).ToString(), typeof(UILabel));
                                UILabel label = trunk.GetComponent<UILabel>();
                                trunk.layer = line.layer;
                                trunk.transform.parent = line.transform;
                                trunk.transform.localScale = Vector3.one;
                                trunk.transform.localRotation = Quaternion.identity;
                                trunk.GetComponent<UILabel>().depth = (int)TenginDepth.BOTTOM_WORD;
                                objlist.Add(trunk);
                                UseSkin(label, (TNodeType)node.m_type);
                                string str = "";
                                int index = 0;
                                // b grows by one character while the label still fits. The test
                                // adds fontSize to the measured width: in a 300-wide row with the
                                // cursor at 0, it stops once the text is wider than 300 minus
                                // fontSize, and the character that tripped the test stays in this
                                // label.
                                while (b <= fillText.Length)
                                {
                                    str = fillText.Substring(a, b - a);
                                    index = str.Length - 1;
                                    // A line break ends the label before it. At the start of an
                                    // empty row, the break is skipped and the search goes on.
                                    if (str[index] == '\n')//"\n" is first// start or end
                                    {
                                        str = str.Replace("\n", "");
                                        if (maxHeight > 0 || str.Length > 0)
                                        {
                                            label.text = str;
                                            labelWidth = str.Length == 0 ? 0 : label.width;
                                            break;
                                        }
                                        ++b;
                                        continue;
                                    }
                                    str = str.Replace("\n", "");
                                    label.text = str;
                                    labelWidth = label.width;
                                    if (maxHeight + labelWidth + label.fontSize <= maxWidth)
                                    {
                                        ++b;
                                        continue;
                                    }
                                    // When the text has no visible characters, the start moves
                                    // past them.
                                    if (str.Length == 0)
                                    {
                                        a = b++;
                                        continue;
                                    }
                                    // When the whole text overflows the space left in the row, the
                                    // row is ended first and the label goes on a new row.
                                    if (str.Length == fillText.Length)
                                    {// start, first
                                        maxHeight = 0;
                                        offy -= lineHeightMax;
                                        fOffy -= lineHeightMax;
                                        originaloffy = lineHeightMax;
                                        lineHeightMax = 0;
                                        UpdatePos(ref objlist);
                                        objlist.Clear();
                                        break;
                                    }
                                    break;
                                }
                                int left = a, right = b;
                                string labelStr = label.text;
                                // Writes the color tags back into this label's text. Ranges are
                                // walked from last to first, so tags for later text go in before
                                // tags for earlier text and do not move their offsets. A range
                                // that starts inside the label opens there, a range that only ends
                                // inside it opens at 0, and one spanning the label opens at 0 with
                                // no close.
                                for (int j = colorRanges.Count - 1; j >= 0; --j)
                                {
                                    int start = colorRanges[j].from;
                                    int end = colorRanges[j].to;
                                    if (start >= left && start < right)
                                    {
                                        if (end >= left && end < right && end > 0)
                                        {
                                            labelStr = labelStr.Insert(end - from, "[-]");
                                            right += 3;
                                        }
                                        labelStr = labelStr.Insert(start - from, colorRanges[j].color);
                                        right += 8;
                                        
                                    }
                                    else if (end >= left && end < right)
                                    {
                                        if (end > 0)
                                        {
                                            labelStr = labelStr.Insert(end - from, "[-]");
                                            right += 3;
                                        }
                                        labelStr = labelStr.Insert(0, colorRanges[j].color);
                                        right += 8;
                                    }
                                    else if (start <= left && end >= right)
                                    {
                                        labelStr = labelStr.Insert(0, colorRanges[j].color);
                                        right += 8;
                                    }
                                }
                                if (labelNoEffect)
                                {
                                    label.effectStyle = UILabel.Effect.None;
                                }
                                label.text = labelStr;
                                // Centres the label at the x cursor plus half its width, with the
                                // y centre taken from the node's display height.
                                trunk.transform.localPosition = new Vector3(maxHeight + labelWidth / 2.0f, fOffy - node.displayHeight / 2, -1);
                                UpdatePos(ref objlist);
                                a = b++;
                                if (lineHeightMax < node.displayHeight)
                                {
                                    lineHeightMax = node.displayHeight;
                                }
                                maxHeight += labelWidth;
                                // A new row starts when text remains, or when the consumed span is
                                // longer than the label text. The second case means a trailing
                                // line break was dropped, so the next node begins on a new row.
                                if (a < fillText.Length || (a == fillText.Length && a > from + str.Length))
                                {// start next line
                                    trunk = null;
                                    maxHeight = 0;
                                    offy -= lineHeightMax;
                                    fOffy -= lineHeightMax;
                                    originaloffy = lineHeightMax;
                                    lineHeightMax = 0;
                                    from = a;
                                    objlist.Clear();
                                }
                            }
                            break;
                        default:
                            // Word nodes are plain labels that take no clicks. Other link nodes
                            // get collider, button color, tween and listener components when they
                            // are created.
                            bool isclickable = true;
                            if (node.m_type == (int)TNodeType.Word)
                            {
                                isclickable = false;
                                trunk = new GameObject(((TNodeType)node.m_type).ToString(), typeof(UILabel));
                            }
                            else
                            { 
                                trunk = new GameObject(((TNodeType)node.m_type).ToString(), typeof(UILabel), typeof(BoxCollider), typeof(UIButtonColor), typeof(TweenColor), typeof(UIEventListener));
                            }
                            objlist.Add(trunk);
                            UILabel labelObj = trunk.GetComponent<UILabel>();
                            UseSkin(labelObj, (TNodeType)node.m_type);
                            int trunkwidth = node.GetDisplayTextWidth(labelObj);
                            // A link that does not fit starts a new row and is placed there whole;
                            // it is never split.
                            if (maxHeight + trunkwidth > maxWidth)
                            {
                                maxHeight = 0;
                                offy -= lineHeightMax;
                                fOffy -= lineHeightMax;
                                originaloffy = lineHeightMax;
                                lineHeightMax = 0;
                                objlist.Clear();
                            }
                            trunk = DrawLableLinked(line, trunk, node, isclickable ? event_call : null, maxHeight, fOffy, ref lineHeightMax);
                            maxHeight += trunkwidth;
                            objlist.Add(trunk);
                            // textColor is applied to Word text after DrawLableLinked has measured
                            // and positioned it.
                            if (node.m_type == (int)TNodeType.Word && !string.IsNullOrEmpty(textColor))
                            {
                                labelObj.text = string.Format("[{0}]{1}[-]", textColor, labelObj.text);
                            }
                            if (labelNoEffect)
                            {
                                labelObj.effectStyle = UILabel.Effect.None;
                            }
                            break;
                    }
                    if (trunk)
                    {
                        // With isCheckBoxVisible set, the trunk's collider is turned off when
                        // isBoxDisable is set. Otherwise it is enabled only while the panel
                        // reports the widget visible.
                        if (isCheckBoxVisible && panel != null)
                        {
                            BoxCollider box = trunk.GetComponent<BoxCollider>();
                            UIWidget widget = trunk.GetComponent<UIWidget>();
                            if (box)
                            {
                                if (isBoxDisable)
                                {
                                    box.enabled = false;
                                }
                                else if (panel)
                                {

                                    box.enabled = panel.IsVisible(widget);
                                }
                            }
                        }
                    }
                    // Row items are re-aligned after every node, because a taller image can arrive
                    // later in the row.
                    UpdatePos(ref objlist);
                }
            }
            // Adds the last row's height so the returned offset lies below it.
            offy -= lineHeightMax;
        }
        catch (System.Exception)
        {
           
        }
        // Any exception inside the layout is swallowed, and the offset is returned as it stood,
        // without the last row's height.
        return offy; 
    }
    /// <summary>
    /// Aligns the current row to its tallest Image or ImageEx. Taking positions as centres, every
    /// other item is moved so its bottom edge lines up with that picture's, and ChannelEx badges
    /// sit 8 units lower still. Example: for a picture 40 high at y 0, a label 24 high gets y = 0 -
    /// (40 - 24)/2 = -8. Items with the same name as the picture, such as other "Image" objects,
    /// are not moved, and a row with no picture is left alone.
    /// </summary>
    private static void UpdatePos(ref List<GameObject> objlist)
    {
        Transform pic = null;
        float picht = 0;
        for (int i = 0; i < objlist.Count; ++i)
        {
            if (objlist[i].name == "Image" || objlist[i].name == "ImageEx")
            {
                if (picht < objlist[i].GetComponent<UIWidget>().height)
                {
                    pic = objlist[i].transform;
                    picht = objlist[i].GetComponent<UIWidget>().height;
                }
            }

        }
        if (pic != null)
        {
            for (int j = 0; j < objlist.Count; ++j)
            {
                if (objlist[j].name != pic.name && objlist[j].name != "ChannelEx")
                {
                    objlist[j].transform.localPosition = new Vector3(objlist[j].transform.localPosition.x, pic.transform.localPosition.y - (picht - objlist[j].GetComponent<UIWidget>().height) / 2, objlist[j].transform.localPosition.z);
                }
                else if(objlist[j].name == "ChannelEx")
                {
                    objlist[j].transform.localPosition = new Vector3(objlist[j].transform.localPosition.x, pic.transform.localPosition.y - (picht - objlist[j].GetComponent<UIWidget>().height) / 2 - 8, objlist[j].transform.localPosition.z);
                }

            }
        }
    }
}
