using System;
using System.Collections.Generic;
using System.IO;

namespace LocaleData
{
	/// <summary>
	/// Texts shown to the user, by key, read from a locale file shipped beside the program.
	/// </summary>
	public static class LocaleData
	{
		internal static Dictionary<string, string> Texts = new Dictionary<string, string>();
		
		/// <summary>
		/// The locale "#Parsing" is the file Parsing.locale beside the program: one key=value a line.
		/// </summary>
		public static void LoadLocale(string name)
		{
			var fname = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name.TrimStart('#') + ".locale");
			foreach (var l in File.ReadAllLines(fname))
			{
				var i = l.IndexOf('=');
				if (i > 0) Texts[l.Substring(0, i)] = l.Substring(i + 1);
			}
		}
		
		/// <summary>
		/// A key with no text is shown as it is.
		/// </summary>
		public static string Translate(string key)
		{
			return Texts.TryGetValue(key, out var s) ? s : key;
		}
	}
}
