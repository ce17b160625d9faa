using System;

namespace Valbezo
{
	public static class KeyboardNavigation
	{
		/// <summary>
		/// Whoever has the screen sets this to handle the back key; null when nobody does.
		/// </summary>
		public static Action backNavigationHandler;

		/// <summary>
		/// The game calls this when the player presses back.
		/// </summary>
		public static void OnBackPressed()
		{
			if (backNavigationHandler != null)
			{
				backNavigationHandler();
			}
		}
	}
}
