// Stand-in for the Mobusi ad mediation plug-in: not the network, a blank one. An interstitial is ready
// once the mediation starts or one is fetched; showing it tells the delegate OnShow, then OnClose on
// the next frame. The banner only shows or hides.
using UnityEngine;

public interface MobusiMediationDelegate
{
    void OnMediationLoaded(MobusiMediation.AdTypes adType);
    void OnError(string description, MobusiMediation.AdTypes type, string zoneId);
    void OnClick(MobusiMediation.AdTypes adType, string provider, string zoneId);
    void OnClose(MobusiMediation.AdTypes adType, string provider, string zoneId);
    void OnShow(MobusiMediation.AdTypes adType, string provider, string zoneId);
    void OnReward(MobusiMediation.AdTypes adType, string provider, string zoneId);
}

public static class MobusiMediation
{
    public enum AdTypes { BANNER, INTERSTITIAL, VIDEOINTERSTITIAL, VIDEOREWARDED }

    internal static MobusiMediationDelegate listener;
    static bool interstitialReady;

    public static bool TestMode { get; private set; }

    public static void InitWithAppId(string appId, MobusiMediationDelegate mediationDelegate)
    {
        listener = mediationDelegate;
        FetchInterstitialAd();
    }

    public static void InitTest(string appId)
    {
        TestMode = true;
        Debug.Log("Mobusi test mode for " + appId);
    }

    public static bool isInterstitialReady()
    {
        return interstitialReady;
    }

    public static void FetchInterstitialAd()
    {
        interstitialReady = true;
        listener?.OnMediationLoaded(AdTypes.INTERSTITIAL);
    }

    public static void ShowInterstitialWithZone(string zone)
    {
        if (!interstitialReady) return;
        interstitialReady = false;
        listener.OnShow(AdTypes.INTERSTITIAL, "blank", zone);
        Host.Post(() => listener.OnClose(AdTypes.INTERSTITIAL, "blank", zone));
    }
}

public class MobusiBannerAdsManager
{
    static MobusiBannerAdsManager instance;

    public static MobusiBannerAdsManager Instance
    {
        get { return instance ?? (instance = new MobusiBannerAdsManager()); }
    }

    public bool IsShowed { get; private set; }

    public void ShowMobusiBannerAd()
    {
        IsShowed = true;
        MobusiMediation.listener?.OnShow(MobusiMediation.AdTypes.BANNER, "blank", "banner");
    }

    public void HideMobusiBannerAd()
    {
        IsShowed = false;
    }

    public void UpdateBannerSize()
    {
        Debug.Log("Banner laid out");
    }
}
