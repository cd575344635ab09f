// Stand-in for NGUI's NGUIText: colour codes in label text ([rrggbb], [-], [b], [url=...]) and a
// plain measure of printed text (no font rendering here: a glyph is half the font size wide,
// a CJK glyph a full one).
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	public enum SymbolStyle { None, Normal, Colored }

	public static int HexToDecimal(char ch)
	{
		if (ch >= '0' && ch <= '9') return ch - '0';
		if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
		return 0xF;
	}

	public static char DecimalToHexChar(int num)
	{
		if (num > 15) return 'F';
		if (num < 10) return (char)('0' + num);
		return (char)('A' + num - 10);
	}

	public static string EncodeColor24(Color c)
	{
		int i = 0xFFFFFF & (NGUIMath.ColorToInt(c) >> 8);
		return i.ToString("X6");
	}

	public static string EncodeColor32(Color c)
	{
		int i = NGUIMath.ColorToInt(c);
		return i.ToString("X8");
	}

	/// <summary>The colour as the 6 hex digits of a [rrggbb] code.</summary>
	public static string EncodeColor(Color c) { return EncodeColor24(c); }

	/// <summary>The text wrapped in the colour code: "[rrggbb]text[-]".</summary>
	public static string EncodeColor(string text, Color c)
	{
		return "[c][" + EncodeColor24(c) + "]" + text + "[-][/c]";
	}

	public static Color ParseColor(string text, int offset) { return ParseColor24(text, offset); }

	public static Color ParseColor24(string text, int offset)
	{
		int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
		int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
		int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
		float f = 1f / 255f;
		return new Color(f * r, f * g, f * b);
	}

	public static Color ParseColor32(string text, int offset)
	{
		int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
		int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
		int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
		int a = (HexToDecimal(text[offset + 6]) << 4) | HexToDecimal(text[offset + 7]);
		float f = 1f / 255f;
		return new Color(f * r, f * g, f * b, f * a);
	}

	static bool IsHex(char ch)
	{
		return (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
	}

	/// <summary>The length of the markup code at index ("[b]", "[-]", "[ff0000]", "[url=...]"), 0 if none.</summary>
	public static int ParseSymbol(string text, int index)
	{
		int length = text.Length;
		if (index + 2 >= length || text[index] != '[') return 0;
		if (text[index + 2] == ']')
		{
			char c = text[index + 1];
			if (c == '-' || c == 'b' || c == 'i' || c == 'u' || c == 's' || c == 'c' || c == 't') return 3;
			return 0;
		}
		if (index + 3 < length && text[index + 3] == ']')
		{
			string s = text.Substring(index + 1, 2);
			if (s == "/b" || s == "/i" || s == "/u" || s == "/s" || s == "/c" || s == "/t" || s == "ss") return 4;
			if (IsHex(s[0]) && IsHex(s[1])) return 4;
		}
		if (index + 4 < length && text[index + 4] == ']')
		{
			string s = text.Substring(index + 1, 3);
			if (s == "sub" || s == "sup" || s == "/ss") return 5;
		}
		if (index + 5 < length && text[index + 5] == ']')
		{
			string s = text.Substring(index + 1, 4);
			if (s == "/sub" || s == "/sup" || s == "/url") return 6;
		}
		if (index + 7 < length && text[index + 7] == ']')
		{
			bool hex = true;
			for (int i = 1; i <= 6; ++i) hex &= IsHex(text[index + i]);
			if (hex) return 8;
		}
		if (index + 9 < length && text[index + 9] == ']')
		{
			bool hex = true;
			for (int i = 1; i <= 8; ++i) hex &= IsHex(text[index + i]);
			if (hex) return 10;
		}
		if (index + 5 < length && text.Substring(index + 1, 4) == "url=")
		{
			int closing = text.IndexOf(']', index + 4);
			if (closing != -1) return closing - index + 1;
		}
		return 0;
	}

	/// <summary>The text without its markup codes.</summary>
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = null;
		for (int i = 0; i < text.Length; )
		{
			int len = text[i] == '[' ? ParseSymbol(text, i) : 0;
			if (len > 0)
			{
				if (sb == null) sb = new StringBuilder(text, 0, i, text.Length);
				i += len;
			}
			else
			{
				if (sb != null) sb.Append(text[i]);
				++i;
			}
		}
		return sb != null ? sb.ToString() : text;
	}

	static float GlyphWidth(char ch, int fontSize, float spacingX)
	{
		if (ch < 0x2E80) return fontSize * 0.5f + spacingX;
		return fontSize + spacingX;
	}

	/// <summary>
	/// Measures the text (markup excluded): lines are wrapped at maxWidth when it is above zero.
	/// Returns the width of the longest line and the height of all lines.
	/// </summary>
	public static Vector2 CalculatePrintedSize(string text, int fontSize, float spacingX, float spacingY, int maxWidth, out int lineCount)
	{
		lineCount = 0;
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		string plain = StripSymbols(text);
		float maxLine = 0f;
		float line = 0f;
		lineCount = 1;
		for (int i = 0; i < plain.Length; ++i)
		{
			char ch = plain[i];
			if (ch == '\n')
			{
				maxLine = Mathf.Max(maxLine, line);
				line = 0f;
				++lineCount;
				continue;
			}
			float w = GlyphWidth(ch, fontSize, spacingX);
			if (maxWidth > 0 && line > 0f && line + w > maxWidth)
			{
				maxLine = Mathf.Max(maxLine, line);
				line = 0f;
				++lineCount;
			}
			line += w;
		}
		maxLine = Mathf.Max(maxLine, line);
		float height = lineCount * fontSize + (lineCount - 1) * spacingY;
		return new Vector2(Mathf.Ceil(maxLine), Mathf.Ceil(height));
	}
}
