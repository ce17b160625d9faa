/*
 * Gates a "more games" display behind a platform plugin flag that is checked on every call. When
 * the plugin is on, DisplayGMG fires the static OnGetMoreGamesClicked hook first, then builds a
 * new GetMoreGamesManager and returns the result of its Display call.
 */
using System;

namespace Valbezo
{
	public class GetMoreGames
	{		
		private static GetMoreGames _instance = null;
		public static GetMoreGames instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GetMoreGames();
				}
				return _instance;
			}
		}

		public static Action OnGetMoreGamesClicked;

		public GetMoreGames()
		{
		}

		public bool IsEnabled()
		{
			bool isEnable = PlatformBridge.Instance.IsPluginEnabled("com.valbezo.getmoregames");
			ValbezoDebug.Log("[GMG] GetMoreGameButton is enabled : " + isEnable);
			return isEnable;
		}

		public bool DisplayGMG()
		{
			bool managerFoundAndDisplayed = false;
			if (IsEnabled())
			{
				if (OnGetMoreGamesClicked != null)
				{
					OnGetMoreGamesClicked();
				}
				managerFoundAndDisplayed = new GetMoreGamesManager().Display();
			}

			// False when the plugin is off or no game was displayed.
			return managerFoundAndDisplayed;
		}
	}
}
