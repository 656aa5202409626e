using UnityEngine;


namespace SoliterPack
{
	public static class AdController
	{
		// The promo opens after every third interstitial requested, once the ui is up.
		public const int promoInterval = 3;
		public static bool promoDue;

		public static void ShowInterstitial()
		{
			if(GlobalStat.adsEnabled)
			{
				SA_Singleton<UM_AdManager>.instance.StartInterstitialAd();
				GlobalStat.timesShownAd++;
				GlobalStat.SaveSettings();
				promoDue = GlobalStat.timesShownAd % promoInterval == 0;
			}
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
