/*
 * Represents one segment of a chat message, whose type in m_type decides how the three string
 * parameters are read. It builds the segment's display text, mostly bracketed names looked up from
 * config tables or localized text. It gives width and height for layout, either fixed per type,
 * measured through an NGUI label, or estimated from byte length. GetTransferText serializes the
 * node as a tagged string. Retain and Release count references and hand the node to
 * ChatManager.Recycle once the count falls to zero.
 */
using FunctionSwitch;
using System;
using System.Text;
using Common;
using Database;
using Util;
using Proto;
using Locale;
using UI;
public class ChatNode
{
    /// <summary>Node type values of m_type, as ints, for comparisons (TNodeType).</summary>
    public static class Type
    {
        /// <summary>
        /// Lets callers compare m_type against an int constant without casting.
        /// </summary>
        public const int TEXT = (int)TNodeType.Text;
    }

    /// <summary>
    /// Incremented by Retain and decremented by Release; when it reaches zero or below, the node is
    /// recycled.
    /// </summary>
    protected int m_reference = 0;
    public int m_type = 0;

    //根据NodeType放置的数据，需要根据类型解析
    public string m_param1 = "";
    public string m_param2 = "";
    public string m_param3 = "";

    public UInt64 m_ownerCode;

    /// <summary>
    /// A new node is Text with empty parameters.
    /// </summary>
    public ChatNode()
    {
        m_type = (int)TNodeType.Text;
        m_param1 = "";
        m_param2 = "";
        m_param3 = "";
    }
    /// <summary>
    /// Measures without a label, so text types use the byte-length estimate, not a rendered width.
    /// </summary>
    public int displayWidth
    {
        get { return GetDisplayTextWidth(null); }
    }

    /// <summary>
    /// Each type has a fixed height plus a 2-pixel margin: Image and ImageEx give 62, ChannelEx
    /// gives 34, and every other type gives 30.
    /// </summary>
    public int displayHeight
    {
        get
        {
            switch ((TNodeType)m_type)
            {
                case TNodeType.Image:
                    return s_imgHeight + 2;
                case TNodeType.ImageEx:
                    return s_imgPhotoHeight + 2;
                case TNodeType.ChannelEx:
                    return s_imgChannelHeight + 2;
                default:
                    return s_labelHeight + 2;
            }
        }
    }

    /// <summary>
    /// Indexed by the channel number in a ChannelEx node, with nine entries for indices 0 to 8. As
    /// a static initializer it reads the localized text once, when the class is first used.
    /// </summary>
    private static string[] s_channelText = new string[]{
        Singleton<TextManager>.Instance.GetText(TextDef.O_5),
        Singleton<TextManager>.Instance.GetText(TextDef.B_5),
        Singleton<TextManager>.Instance.GetText(TextDef.E_5),
        Singleton<TextManager>.Instance.GetText(TextDef.A_10),
        Singleton<TextManager>.Instance.GetText(TextDef.C_5),
        Singleton<TextManager>.Instance.GetText(TextDef.F_5),
        Singleton<TextManager>.Instance.GetText(TextDef.CnTextLuckyCoinSystem),
        "",
        "Console",
    };
    /// <summary>
    /// A single space, used to measure how wide a space is in the label's font.
    /// </summary>
    private const string s_nameTest = " ";

    /// <summary>
    /// Copies the type and parameters only; m_ownerCode and the reference count are kept.
    /// </summary>
    public void Set(ChatNode nd)
    {
        m_type = nd.m_type;
        m_param1 = nd.m_param1;
        m_param2 = nd.m_param2;
        m_param3 = nd.m_param3;
    }
    /// <summary>
    /// Maps the type to its shown string; any type not listed returns an empty string.
    /// </summary>
    public string GetDisplayText()
    {
        switch ((TNodeType)m_type)
        {
            case TNodeType.Text:
            case TNodeType.TextEx:
            case TNodeType.Word:
                {
                    return m_param1;
                }
            case TNodeType.PlayerEx:
                {
                    return string.Format("[{0}]", m_param1);
                }
            case TNodeType.Player:
                {
                    return string.Format("[{0}]:", m_param1);
                }
            case TNodeType.Image:
            case TNodeType.ImageEx:
                {
                    return m_param1;
                }
            case TNodeType.Position:
                {
                    // Convert.ToInt32 throws a FormatException for a non-numeric m_param2.
                    return "[" + WorldMap.GetMapNameByID(Convert.ToInt32(m_param2)) + "]";
                }
            case TNodeType.Private:
                {
                    return "[" + Singleton<TextManager>.Instance.GetText(TextDef.H_5) + "]" + m_param1 + ":";
                }
            case TNodeType.Equipment:
                //该id现变为配置id
                {
                    int equipId = 0;
                    // If the id does not parse or has no config entry, the raw m_param1 is shown
                    // in brackets.
                    Cfgequipment equip = int.TryParse(m_param1, out equipId) ? Cfgequipment.GetFromDict(equipId) : null;
                    if (equip != null)
                    {
                        return string.Format("[{0}]", equip.Name);
                    }
                }
                return string.Format("[{0}]", m_param1);
            case TNodeType.Item:
                //该id现变为配置id;道具30000以下，装备30000以上
                {
                    int equipId = 0;
                    // A failed parse leaves 0, which takes the item branch. For example, "25000"
                    // is looked up as an item and "30000" as equipment, and a missing entry falls
                    // back to the raw text.
                    int.TryParse(m_param1, out equipId);
                    Cfgitem item = null;
                    Cfgequipment equip = null;
                    if (equipId < 30000)
                    {
                        item = Cfgitem.GetFromDict(equipId);
                    }
                    else
                    {
                        equip = Cfgequipment.Get(equipId);
                    }
                    if (item != null)
                    {
                        return string.Format("[{0}]", item.name);
                    }
                    if (equip != null)
                    {
                        return string.Format("[{0}]", equip.Name);
                    }
                }
                return string.Format("[{0}]", m_param1);
            case TNodeType.Rune:
                //该id现变为配置id
                {
                    int equipId = 0;
                    Cfgrune rune = int.TryParse(m_param1, out equipId) ? Cfgrune.Get(equipId) : null;
                    if (rune != null)
                    {
                        return string.Format("[{0}]", rune.Name);
                    }
                }
                return string.Format("[{0}]", m_param1);
            case TNodeType.Team:
            case TNodeType.TeamS:
                {
                    return "[" + Locale.TextManager.GetText_S(TextDef.option_apply_in_team) + "]";
                }
            case TNodeType.Audio:
                // For example, m_param2 "5" gives "[Audio]5'".
                return "[Audio]" + m_param2 + "'";
            case TNodeType.ChannelEx:
                // An unparsable or out-of-range channel falls back to index 6; a failed parse is
                // checked together with the range.
                int chatType = 6;
                // For example, "2" shows s_channelText[2], while "9" or "x" show index 6.
                if (!int.TryParse(m_param1, out chatType) || chatType < 0 || chatType >= s_channelText.Length)
                {
                    chatType = 6;
                }
                return "[" + s_channelText[chatType] + "]";
            case TNodeType.Guild:
                return "[" + m_param2 + "]";
            case TNodeType.LoopTaskDonate:
                return Locale.TextManager.GetText_S(TextDef.guild_donation_string6);
        }
        return "";
    }

    /// <summary>
    /// Image types return fixed widths and audio scales with duration. Other types are measured by
    /// setting the label's text and reading its width, which leaves that text on the label. Without
    /// a label, the width is estimated.
    /// </summary>
    public int GetDisplayTextWidth(UILabel lab)
    {
        switch ((TNodeType)m_type)
        {
            case TNodeType.Image:
                {
                    return s_imgWidth;
                }
            case TNodeType.ImageEx:
                {
                    return s_imgPhotoWidth;
                }
            case TNodeType.ChannelEx:
                {
                    return s_imgChannelWidth;
                }
            case TNodeType.Audio:
                {
                    float playTime = 12f;
                    // TryParse sets 0 on failure, replacing the 12 default. For example, "6" gives
                    // 30 + 70 * 6 / 12 = 65, "12" gives 100, and text that does not parse gives
                    // 30.
                    float.TryParse(m_param2, out playTime);
                    return (int)(30f + 70f * playTime / 12f);
                }
            case TNodeType.Player:
            case TNodeType.PlayerEx:
                {
                    if (lab != null)
                    {
                        string value = GetDisplayText();

                        // Measures the bracketed name, a single space, and the name with a
                        // trailing space inside the brackets. If the padded width differs from
                        // name plus space, the label keeps the padded text; otherwise it keeps the
                        // plain text. The label's resulting width is returned.
                        lab.text = value;
                        int valueWidth = lab.width;

                        lab.text = s_nameTest;
                        int spWidth = lab.width;

                        string spVal;

                        if ((TNodeType)m_type == TNodeType.PlayerEx)
                        {
                            spVal = string.Format("[{0}{1}]", m_param1, s_nameTest);
                        }
                        else
                        {
                            spVal = string.Format("[{0}{1}]:", m_param1, s_nameTest);
                        }
                        lab.text = spVal;
                        int spValWidth = lab.width;
                        if (spValWidth != valueWidth + spWidth)
                        {
                            lab.text = spVal;
                        }
                        else
                        {
                            lab.text = value;
                        }
                        return lab.width;
                    }
                    else
                    {
                        string value = GetDisplayText();
                        // The estimate is ByteLength times 24 pixels; for example, a ByteLength of
                        // 10 gives 240.
                        return Common.StringUtils.ByteLength(value) * s_defaultFontSize;
                    }
                }
            default:
                {
                    if (lab != null)
                    {
                        lab.text = GetDisplayText();
                        return lab.width;
                    }
                    else
                    {
                        string value = GetDisplayText();
                        return Common.StringUtils.ByteLength(value) * s_defaultFontSize;
                    }
                }
        }
    }

    public string GetTransferText()
    {
        // Parameters are written in reverse order; for example, type 5 with params "a", "b", "c"
        // gives "<t=5>c,b,a</t>".
        return string.Format("<t={0}>{1},{2},{3}</t>", m_type, m_param3, m_param2, m_param1);
    }

    public void Retain()
    {
        m_reference++;
    }

    /// <summary>
    /// Logs when the count is already zero or less, but still decrements. A node retained twice
    /// goes to 1 on the first release and is recycled on the second.
    /// </summary>
    public void Release()
    {
        if (m_reference <= 0)
        {
            UnityEngine.Debug.LogError("Error pair");
        }

        if (--m_reference <= 0)
        {
            Singleton<ChatManager>.Instance.Recycle(this);
        }
    }

    /// <summary>
    /// Pixel sizes used by displayHeight and GetDisplayTextWidth.
    /// </summary>
    static int s_imgWidth = 60;
    static int s_imgHeight = 60;

    static int s_imgPhotoWidth = 60;
    static int s_imgPhotoHeight = 60;

    static int s_imgChannelWidth = 60;
    static int s_imgChannelHeight = 32;

    static int s_labelHeight = 28;
    static int s_defaultFontSize = 24;
}
