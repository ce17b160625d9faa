using System.Collections.Generic;
using System.IO;

namespace Valbezo
{
	public enum EEnvDict
	{
		Player,
	}

	/// <summary>
	/// The player's save: UserSettings.txt beside the library, one dict.key=value a line. A value
	/// set is written at once, so it outlasts the session; a value never stored reads as false.
	/// </summary>
	public class UserSettingsSystem
	{
		private const string FILE_NAME = "UserSettings.txt";

		public static readonly UserSettingsSystem CurrentSave = new UserSettingsSystem();

		public void SetStoredValue(EEnvDict dict, string key, bool value)
		{
			Dictionary<string, string> values = BuildConfigVariables.ReadValues(FILE_NAME);
			values[dict + "." + key] = value ? "true" : "false";
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kvp in values)
			{
				lines.Add(kvp.Key + "=" + kvp.Value);
			}
			File.WriteAllLines(BuildConfigVariables.PathBesideLibrary(FILE_NAME), lines);
		}

		public void GetStoredValue(EEnvDict dict, string key, out bool value)
		{
			string stored;
			value = BuildConfigVariables.ReadValues(FILE_NAME).TryGetValue(dict + "." + key, out stored) && stored == "true";
		}
	}
}
