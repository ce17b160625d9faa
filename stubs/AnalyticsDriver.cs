// Stand-in for the platform's analytics service, which is not rebuilt: it writes each event it is handed to the log.
using System.Collections.Generic;

namespace Valbezo
{
	public class AnalyticsDriver
	{
		public void Initialize(bool isUnderAgeCriteria)
		{
			ValbezoDebug.Log("[AnalyticsDriver] Ready, player under age criteria: " + isUnderAgeCriteria);
		}

		public void LogEvent(string sEventName, Dictionary<string, string> oDict)
		{
			string text = sEventName;
			if (oDict != null)
			{
				foreach (KeyValuePair<string, string> kvp in oDict)
				{
					text += ", " + kvp.Key + "=" + kvp.Value;
				}
			}
			ValbezoDebug.Log("[AnalyticsDriver] Event: " + text);
		}
	}
}
