using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Localised texts from "Languages/&lt;lang&gt;.txt" (key=value lines) beside the program; a key
/// with no entry is shown as itself. "##" in a text stands for a line break.
/// </summary>
public static class TextManager
{
	static Dictionary<string, string> table;

	public static void LoadLanguage(string lang)
	{
		table = null;
		if (lang == null)
			return;
		string path = Path.Combine(AppContext.BaseDirectory, "Languages", lang + ".txt");
		if (!File.Exists(path))
			return;
		table = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(path))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
				table[line.Substring(0, eq)] = line.Substring(eq + 1);
		}
	}

	public static string GetString(string key)
	{
		string text;
		if (table == null || !table.TryGetValue(key, out text))
			text = key;
		return text.Replace("##", "\n");
	}
}
