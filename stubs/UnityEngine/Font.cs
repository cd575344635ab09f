// Stand-in for UnityEngine.Font and FontStyle (Unity engine): a font asset; no glyphs are drawn here.
namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
