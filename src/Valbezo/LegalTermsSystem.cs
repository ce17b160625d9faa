namespace Valbezo
{
	public class LegalTermsSystem
	{
		private static LegalTermsSystem _instance = null;
		public static LegalTermsSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LegalTermsSystem();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Whether the player passed the game's age gate: the game sets it after its gate, and it
		/// is false until then.
		/// </summary>
		public bool AgeCriteriaMet { get; set; }
	}
}
