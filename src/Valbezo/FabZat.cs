/*
 * Wraps an optional FabZat driver in a lazily created singleton. The driver exists only when the
 * platform reports its plugin enabled, and without it every call does nothing. Initialize runs the
 * driver's Init, or logs that it is off, and then invokes the callback synchronously in both
 * cases.
 */
using System;

namespace Valbezo
{
	public class FabZat : ISystem
	{
		private IFabZAt _driver;

		private static FabZat _instance = null;
		public static FabZat Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FabZat();
				}
				return _instance;
			}
		}

		public FabZat()
		{
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.fabzat"))
			{
				_driver = new FabZatDriver();
			}
		}

		private void InternalInitialization()
		{
			if (_driver != null)
			{ 
				_driver.Init();
			}
			else
			{
				ValbezoDebug.Log("[FabZat] FabZat is not enabled.");
			}
		}

		public void ShowStore(string sCustomText, System.Action callBackDone)
		{
			if(_driver != null)
			{
				_driver.ShowStore(sCustomText, callBackDone);
			}
		}

		public void Initialize(Action callback)
		{
			InternalInitialization();
			
			if (callback != null)
			{
				callback();
			}
		}

		public bool IsEnable
		{
			get { return _driver != null; }
		}
	}
}
