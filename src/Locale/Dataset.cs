using System;
using Database;

namespace Locale
{
	/// <summary>
	/// Looks up the client's localized texts in the strings table.
	/// </summary>
	public static class Dataset
	{
		/// <summary>
		/// The text of row id of the strings table. A key with no row gives its TextDef name (or
		/// "#id" for an id that is no key), so a missing text shows where it belongs.
		/// </summary>
		public static string LocalizeString(int id)
		{
			Cfgstrings row = Cfgstrings.Get(id);
			if (row != null && row.text != null)
				return row.text;
			string name = Enum.GetName(typeof(TextDef), id);
			return name ?? ("#" + id);
		}

		/// <summary>
		/// The text of a key of the strings table.
		/// </summary>
		public static string LocalizeString(TextDef key)
		{
			return LocalizeString((int)key);
		}
	}
}
