/*
 * A store contract: Init prepares the store, and ShowStore shows it with custom text, then runs
 * callBackDone once it closes.
 */
using System;

namespace Valbezo
{
	public interface IFabZAt
	{
		void Init();
		void ShowStore(string sCustomText, Action callBackDone);
	}
}
