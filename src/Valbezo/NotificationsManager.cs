namespace Valbezo
{
	public static class NotificationsManager
	{
		/// <summary>
		/// Held true while an interstitial is up.
		/// </summary>
		public static bool InputDisabled;
	}
}
