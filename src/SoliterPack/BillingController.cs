/*
 * Hands each request to BillingStore and acts only inside its callbacks: a successful purchase of
 * NO_ADS, or NO_ADS among the restored products, calls GlobalStat.DisableAdsPermanent; other
 * products change nothing.
 */
using System.Collections.Generic;
using Billing;


namespace SoliterPack
{
	// In-app purchases: buying or restoring NO_ADS turns the ads off for good.
	public class BillingController
	{
		public const string NO_ADS = "no_ads";

		public static BillingController instance = new BillingController();

		public void Purchase(string productId)
		{
			BillingStore.Purchase(productId, (bool success) => {
				if(success && productId == NO_ADS)
					GlobalStat.DisableAdsPermanent();
			});
		}

		public void RestorePurchases()
		{
			BillingStore.Restore((List<string> products) => {
				for(int i = 0; i < products.Count; i++)
				{
					if(products[i] == NO_ADS)
					{
						GlobalStat.DisableAdsPermanent();
						// If NO_ADS is listed more than once, it still acts only once.
						break;
					}
				}
			});
		}
	}
}
