namespace Valbezo
{
	/// <summary>
	/// The library's log; it forwards to the engine's.
	/// </summary>
	public static class ValbezoDebug
	{
		public static void Log(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void LogWarning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void LogError(string message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
