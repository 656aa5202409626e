using UnityEngine;


namespace SoliterPack
{
	public static class AdController
	{
		public static void ShowInterstitial()
		{
			if(GlobalStat.adsEnabled)
				SA_Singleton<UM_AdManager>.instance.StartInterstitialAd();
		}

		/// <summary>
		/// Unlike ShowInterstitial, this ignores GlobalStat.adsEnabled and always requests an
		/// interstitial.
		/// </summary>
		public static void ShowPremiumInterstitial()
		{
			SA_Singleton<UM_AdManager>.instance.StartInterstitialAd();
		}

	}


}
