// Stand-in for the ad SDK: no ad network here, so it logs the ad it would show.
using UnityEngine;

public class SDKManager
{
    public enum InterstitialAdsType { InterstitialHouseAd }

    static SDKManager instance = new SDKManager();

    public static SDKManager Instance() => instance;

    public void ShowInterstitialAds(InterstitialAdsType type) => Debug.Log("[ad] " + type);
}
