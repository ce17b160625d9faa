/// <summary>
/// Mutable record of one listed game: its ID, picture URL and link, set by the constructor and
/// replaceable through properties, with no validation.
/// </summary>
public class BeanGetMoreGames
{
	private string gameID;
	private string pictureURL;
	private string link;

	public BeanGetMoreGames(string gameID, string pictureURL, string link)
	{
		this.gameID = gameID;
		this.pictureURL = pictureURL;
		this.link = link;
	}
		
	public string GameID
	{
		get { return gameID; }
		set { gameID = value; }
	}

	public string PictureURL
	{
		get { return pictureURL; }
		set { pictureURL = value; }
	}

	public string Link
	{
		get { return link; }
		set { link = value; }
	}
}
