// Stand-in for the mobile plugin's ad settings asset (GoogleMobileAdSettings): the ad unit ids.
public class GoogleMobileAdSettings
{
    private static GoogleMobileAdSettings current;

    public string IOS_InterstisialsUnitId = "";
    public string Android_InterstisialsUnitId = "";

    public static GoogleMobileAdSettings Instance
    {
        get
        {
            if (current == null)
            {
                current = new GoogleMobileAdSettings();
            }
            return current;
        }
    }
}
