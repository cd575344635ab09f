// Stand-in for UnityEngine.Font (Unity engine): a dynamic font whose glyphs are fixed-size boxes
// (no rasteriser): each character is size*0.5 wide (full width for CJK) and size high.
using System;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public struct CharacterInfo
	{
		public int index;
		public int size;
		public FontStyle style;
		public int advance;
		public int glyphWidth;
		public int glyphHeight;
		public int minX, maxX, minY, maxY;
		public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
		public int bearing { get { return minX; } }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }

		public static event Action<Font> textureRebuilt;

		public Material material { get; set; }
		public bool dynamic { get { return true; } }
		public int fontSize { get; set; } = 16;
		public int ascent { get { return fontSize; } }
		public int lineHeight { get { return fontSize; } }
		public string[] fontNames { get; set; } = new string[0];

		public static Font CreateDynamicFontFromOSFont(string fontname, int size) { Font f = new Font(fontname); f.fontSize = size; return f; }

		public bool HasCharacter(char c) { return true; }

		public void RequestCharactersInTexture(string characters) { RequestCharactersInTexture(characters, 0, FontStyle.Normal); }
		public void RequestCharactersInTexture(string characters, int size) { RequestCharactersInTexture(characters, size, FontStyle.Normal); }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			if (size <= 0) size = fontSize;
			int w = ch >= 0x2E80 ? size : size / 2;
			info = new CharacterInfo
			{
				index = ch, size = size, style = style, advance = w, glyphWidth = w, glyphHeight = size,
				minX = 0, maxX = w, minY = -size / 5, maxY = size - size / 5,
				uvBottomLeft = Vector2.zero, uvBottomRight = new Vector2(1f, 0f), uvTopLeft = new Vector2(0f, 1f), uvTopRight = Vector2.one
			};
			return true;
		}

		internal static void RaiseRebuilt(Font f) { if (textureRebuilt != null) textureRebuilt(f); }
	}
}
