namespace Valbezo
{
	/// <summary>
	/// The platform's view of the build settings; it hands on to BuildConfigVariables.
	/// </summary>
	public class PlatformBridge
	{
		private static PlatformBridge _instance = null;
		public static PlatformBridge Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PlatformBridge();
				}
				return _instance;
			}
		}

		public string GetBuildConfigVariable(string name)
		{
			return BuildConfigVariables.Instance.GetVariable(name);
		}

		public bool ContainsBuildConfigVariable(string name)
		{
			return GetBuildConfigVariable(name) != null;
		}

		/// <summary>
		/// A plugin is enabled when its id is set to true in the build settings.
		/// </summary>
		public bool IsPluginEnabled(string id)
		{
			return BuildConfigVariables.Instance.GetVariableAsBool(id);
		}
	}
}
