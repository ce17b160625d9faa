using System.Collections.Generic;
using System.IO;

namespace Valbezo
{
	/// <summary>
	/// Holds the games listed in GetMoreGames.txt beside the library (one id,pictureURL,link a
	/// line) and displays them. The screen is the engine's UI, so displaying writes each game to
	/// the log.
	/// </summary>
	public class GetMoreGamesManager
	{
		private List<BeanGetMoreGames> _games = new List<BeanGetMoreGames>();

		public GetMoreGamesManager()
		{
			foreach (string line in File.ReadAllLines(BuildConfigVariables.PathBesideLibrary("GetMoreGames.txt")))
			{
				string[] fields = line.Split(',');
				if (fields.Length == 3)
				{
					_games.Add(new BeanGetMoreGames(fields[0], fields[1], fields[2]));
				}
			}
		}

		/// <summary>
		/// Returns whether any game was displayed.
		/// </summary>
		public bool Display()
		{
			foreach (BeanGetMoreGames game in _games)
			{
				ValbezoDebug.Log("[GMG] " + game.GameID + " " + game.PictureURL + " " + game.Link);
			}
			return _games.Count > 0;
		}
	}
}
