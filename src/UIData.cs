/*
 * Turns numbers into display strings. GetAttributrInfo formats attribute values as integers,
 * decimals or percentages, and GetStrNum abbreviates large counts with localized unit text; both
 * trim trailing zeros through AdjustStr. The static curNumShowType selects the abbreviation scheme
 * for every GetStrNum call.
 */
using UnityEngine;


public class UIData
{
    public enum NumShowType
    {
        TenThousand,
        Thousand,
    }

    public static NumShowType curNumShowType = NumShowType.Thousand;

    /// <summary>How GetAttributrInfo prints a value: the numbers are its case labels.</summary>
    public enum AttriType
    {
        Integer = 0,
        TwoDecimals = 1,
        Percent = 2,
        PercentOneDecimal = 3,
    }

    public static string GetAttributrInfo(AttriType type, float value, bool calcType = false)
    {
        return GetAttributrInfo((int)type, value, calcType);
    }

    /// <param name="i">0整数1第一位小数2百分比3特殊类型 </param>
    public static string GetAttributrInfo(int i, float value, bool calcType = false)
    {
        string formatted = null;
        if (calcType == true)
        {
            // A true calcType overrides i, so the value always prints as a two-decimal percentage.
            i = 2;
        }
        switch (i)
        {
            case 0:
                return ((int)value).ToString();

            case 1:
                // Truncates to two decimals instead of rounding, with 0.001 added so a product
                // just under a whole number is not cut down a step. Example: 1.2345 → 123.451 →
                // 123 → 1.23 → "1.23".
                value = (int)(value * 100 + 0.001f) / 100.0f;
                return AdjustStr(value.ToString("0.00"));

            case 2:
                // 0.125 → 1250.001 → 1250 → 12.5 → "12.50" → "12.5%".
                value = (int)(10000 * value + 0.001f) / 100.0f;
                formatted = AdjustStr(value.ToString("0.00"));
                return formatted + "%";
            case 3:
                value = (int)(10000 * value + 0.001f) / 100.0f;
                formatted = AdjustStr(value.ToString("0.0"));
                return formatted + "%";
        }
        return null;
    }

    public static string AdjustStr(string str, int maxLength = -1)
    {
        // The cut to maxLength happens before the decimal check, so "123456.7" with a limit of 4
        // returns "1234".
        if (maxLength > 0 && str.Length > maxLength)
            str = str.Substring(0, maxLength);

        if (false == str.Contains("."))
            return str;

        string endStr;

        // Drops trailing zeros one at a time and stops at the '.', so "3.00" becomes "3.", and the
        // next check then trims it to "3".
        for (; ; )
        {
            endStr = str.Substring(str.Length - 1, 1);
            if (endStr != "0")
                break;

            str = str.Remove(str.Length - 1);
        }

        if (endStr == ".")
        {
            return str.Remove(str.Length - 1);
        }
        return str;
    }

    public static string GetStrNum(ulong num, int maxLength = 4)
    {
        string formatted = null;

        switch (curNumShowType)
        {
            case NumShowType.TenThousand:
                //亿
                if (num >= 100000000)
                {
                    double tempE = (int)(num / 100000000.0f * 10) / 10.0;
                    formatted = AdjustStr(tempE.ToString(), maxLength) + Locale.TextManager.GetText_S(Locale.TextDef.common_hundred_million);
                }
                else
                    //万
                    if (num >= 10000)
                {
                    double tempW = (int)(num / 10000.0f * 10) / 10.0;
                    formatted = AdjustStr(tempW.ToString(), 6) + Locale.TextManager.GetText_S(Locale.TextDef.common_ten_thousand);
                }
                else
                        //不足1万显示实际数
                        formatted = num.ToString();
                break;

            case NumShowType.Thousand:
                //十亿
                if (num >= 1000000000)
                {
                    // Greater than or equal, so exactly 1000000000 shows as 1 billion.
                    double tempT = (int)(num / 1000000000.0f * 10) / 10.0;
                    formatted = AdjustStr(tempT.ToString(), maxLength) + Locale.TextManager.GetText_S(Locale.TextDef.common_billion);
                }
                else
                    //百万
                    if (num >= 1000000)
                {
                    double tempM = (int)(num / 1000000.0f * 10) / 10.0;
                    formatted = AdjustStr(tempM.ToString(), maxLength) + Locale.TextManager.GetText_S(Locale.TextDef.common_million);
                }
                else
                        //千
                        if (num > 1000)
                {
                    // This tier starts above 1000, so exactly 1000 prints as "1000", while 1001 →
                    // 10.01 → 10 → 1.0 prints as "1" plus the thousand text.
                    double tempKM = (int)(num / 1000.0f * 10) / 10.0;
                    formatted = AdjustStr(tempKM.ToString(), maxLength) + Locale.TextManager.GetText_S(Locale.TextDef.common_thousand);
                }
                else
                            //不足1千显示实际数
                            formatted = num.ToString();
                break;
        }

        return formatted;
    }

    public static string FormatNum(int num, int length = 1)
    {
        // maxLength is length + 4, so the default length of 1 allows five characters before the
        // unit text.
        return GetStrNum((ulong)num, length + 4);
    }

    public static string FormatNum(ulong num, int length = 1)
    {
        return GetStrNum(num, length + 4);
    }

    public static string FormatNumber(ulong num)
    {
        return GetStrNum(num);
    }
}
