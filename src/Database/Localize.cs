namespace Database
{
	/// <summary>
	/// The language of the config data; settings keyed per language end with it
	/// (e.g. "mail_content_max_length_" + Localize.language).
	/// </summary>
	public static class Localize
	{
		public static string language = "en";
	}
}
