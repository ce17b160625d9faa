using System.Collections.Generic;
using System.IO;

namespace Valbezo
{
	/// <summary>
	/// The build settings, read from BuildConfig.txt beside the library (one name=value a line)
	/// each time a value is asked for.
	/// </summary>
	public class BuildConfigVariables
	{
		private static BuildConfigVariables _instance = null;
		public static BuildConfigVariables Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new BuildConfigVariables();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Returns null when the setting is absent.
		/// </summary>
		public string GetVariable(string name)
		{
			string value;
			ReadValues("BuildConfig.txt").TryGetValue(name, out value);
			return value;
		}

		public bool GetVariableAsBool(string name)
		{
			return GetVariable(name) == "true";
		}

		internal static string PathBesideLibrary(string fileName)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(BuildConfigVariables).Assembly.Location), fileName);
		}

		/// <summary>
		/// Reads the name=value lines of a file beside the library; a missing file holds none.
		/// </summary>
		internal static Dictionary<string, string> ReadValues(string fileName)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			string path = PathBesideLibrary(fileName);
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int separator = line.IndexOf('=');
					if (separator > 0)
					{
						values[line.Substring(0, separator)] = line.Substring(separator + 1);
					}
				}
			}
			return values;
		}
	}
}
