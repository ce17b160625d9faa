// Stand-in for the 3D-print store service, which is not rebuilt: it logs the store and closes it at once.
using System;

namespace Valbezo
{
	public class FabZatDriver : IFabZAt
	{
		public void Init()
		{
			ValbezoDebug.Log("[FabZatDriver] Store ready");
		}

		public void ShowStore(string sCustomText, Action callBackDone)
		{
			ValbezoDebug.Log("[FabZatDriver] Store opened: " + sCustomText);
			ValbezoDebug.Log("[FabZatDriver] Store closed");
			if (callBackDone != null)
			{
				callBackDone();
			}
		}
	}
}
