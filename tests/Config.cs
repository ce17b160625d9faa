using System.IO;
using Valbezo;
using Xunit;

// The tests share the settings file and the library's singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbezo.Tests
{
	static class Config
	{
		/// <summary>
		/// Writes the BuildConfig.txt that the library reads, beside it.
		/// </summary>
		public static void Write(params string[] lines)
		{
			File.WriteAllLines(PathBesideLibrary("BuildConfig.txt"), lines);
		}

		public static string PathBesideLibrary(string fileName)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(Ads).Assembly.Location), fileName);
		}
	}
}
