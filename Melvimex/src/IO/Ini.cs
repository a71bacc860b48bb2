namespace Melvimex.IO
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	/// <summary>
	/// Reads an ini file: [Section] lines, then name=value lines; lines starting with ; are
	/// comments. Section and entry names are matched ignoring case.
	/// </summary>
	public class Ini
	{
		private readonly Dictionary<string, Dictionary<string, string>> sections =
			new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		public Ini(string fileName)
		{
			Dictionary<string, string> section = null;
			foreach (string rawLine in File.ReadAllLines(fileName))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith(";"))
					continue;

				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					string name = line.Substring(1, line.Length - 2).Trim();
					if (!sections.TryGetValue(name, out section))
					{
						section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						sections.Add(name, section);
					}
				}
				else if (section != null && line.IndexOf('=') > 0)
				{
					int index = line.IndexOf('=');
					section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
				}
			}
		}

		/// <summary>
		/// The entry names of the section in file order; none for a missing section.
		/// </summary>
		public string[] GetEntryNames(string section)
		{
			Dictionary<string, string> entries;
			return sections.TryGetValue(section, out entries) ? entries.Keys.ToArray() : new string[0];
		}

		/// <summary>
		/// The entry's value, or null when the section or entry is missing.
		/// </summary>
		public object GetValue(string section, string entry)
		{
			Dictionary<string, string> entries;
			string value;
			return sections.TryGetValue(section, out entries) && entries.TryGetValue(entry, out value) ? value : null;
		}
	}
}
