// Stand-in for the mobile plugin's ad manager (UM_AdManager): it shows no ads, it reports them.
using StandIns;

public class UM_AdManager
{
    public void Init()
    {
        Report.Say("ad: init");
    }

    public void StartInterstitialAd()
    {
        Report.Say("ad: interstitial " + GoogleMobileAdSettings.Instance.Android_InterstisialsUnitId);
    }
}
