// A plain stand-in for the ad service: it loads and shows no ad, and says so on the console.
using UnityEngine;

public static class Monotization
{
    public static void LoadAds()
    {
        Debug.Log("Ad service stand-in: an ad was loaded (none is shown here).");
    }

    public static void ShowAds()
    {
        Debug.Log("Ad service stand-in: an ad was shown (none is shown here).");
    }
}
