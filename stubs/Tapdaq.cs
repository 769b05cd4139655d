// Stand-in for the Tapdaq ad network: not the network, a blank one. No interstitial is loaded until
// LoadInterstitial; showing a loaded one returns true and it shows until CloseInterstitial.
using System;
using System.Collections.Generic;

public static class TapdaqController
{
    static HashSet<string> loaded = new HashSet<string>();

    public static event Action OnInterstitialClosedDelegate = delegate { };
    public static bool LockInterstitial;
    public static bool ShowingInterstitial { get; private set; }

    public static void LoadInterstitial(string tag)
    {
        loaded.Add(tag);
    }

    public static bool ShowInterstitial(string tag)
    {
        if (!loaded.Remove(tag)) return false;
        ShowingInterstitial = true;
        return true;
    }

    /// <summary>The player closes the showing interstitial (the host's or a test's call).</summary>
    public static void CloseInterstitial()
    {
        if (!ShowingInterstitial) return;
        ShowingInterstitial = false;
        OnInterstitialClosedDelegate();
    }
}
