/*
 * Checks the branches and failure paths under the job tests: failed, cancelled and offline
 * purchases, offer expiry, sign-in limits, score sync, social-link choices, Chinese layouts, pool
 * growth, bad swipe input and the ad rules. Saved data or Bridge state that the game reads at
 * start goes in before Launch. State that only a later action must see changes after Launch. A
 * purchase whose id is not in Bridge.Paid ends unpaid, and Bridge.UnpaidError, when set, picks the
 * error the game receives.
 */
using System;
using System.Collections.Generic;
using AlleTro;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    // Purchases

    [Theory]
    [InlineData("BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE", "TEXTOS/TEXTO_37")]
    [InlineData("BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED", "TEXTOS/TEXTO_40")]
    [InlineData("BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE", "TEXTOS/TEXTO_35")]
    public void FailedPurchaseShowsItsDialogAndBringsBackTheSaveMe(string error, string title)
    {
        Launch();
        // The flag says the buck pack was bought from the save-me panel, and it decides where the
        // game returns once the purchase ends.
        GameData.SaveBuyingNutsFromSaveMe(true);
        ShopCharacter.Instance.buying = true;
        // The id is not in Bridge.Paid, so the purchase fails with this error code.
        Bridge.UnpaidError = error;
        Bridge.buyProduct(BuckPack);
        Frames(1);

        Assert.False(ShopCharacter.Instance.buying);
        Dialog dialog = OpenDialog();
        Assert.Equal(Term(title), dialog.title);
        Assert.False(GUIController.instance.IsPanelSaveMe());
        // The save-me panel comes back only once the dialog is confirmed, not when the failure
        // arrives.
        dialog.OnClickYes();
        Assert.True(GUIController.instance.IsPanelSaveMe());
        Assert.False(GameData.LoadBuyingNutsFromSaveMe());
    }

    [Fact]
    public void CancelledPurchaseFromTheSaveMeBringsItBackWithNoDialog()
    {
        Launch();
        bool? result = null;
        AppEventHandler.Instance.OnTransactionFinished += succeeded => result = succeeded;
        GameData.SaveBuyingNutsFromSaveMe(true);
        // With no error code set, the unpaid purchase acts as a cancel: no dialog opens, the
        // save-me panel returns directly, and the transaction event reports false.
        Bridge.buyProduct(BuckPack);
        Frames(1);

        Assert.Null(OpenDialog());
        Assert.True(GUIController.instance.IsPanelSaveMe());
        Assert.False(result);
    }

    [Fact]
    public void BuckPackBoughtFromTheSaveMeContinuesTheRace()
    {
        Launch();
        GameController.Instance.Play();
        // Zero life puts the race into the save-me state that the purchase must resume.
        GameAttribute.gameAttribute.life = 0;
        GameData.SaveBuyingNutsFromSaveMe(true);
        Bridge.Paid.Add(BuckPack);
        Bridge.buyProduct(BuckPack);
        Frames(2);
        // The pack adds 10 bucks first; 0.2 s later one is spent to continue, which leaves 9 and
        // gives back one life.
        Assert.Equal(10, GameData.LoadBucks());

        Host.RunSeconds(0.2f);
        Assert.Equal(9, GameData.LoadBucks());
        Assert.Equal(1, GameAttribute.gameAttribute.life);
    }

    [Fact]
    public void ProductDetailsThatFailOfflineShowTheStoreDialog()
    {
        // Offline from the start, the product query fails during launch, and its dialog is open
        // after one frame.
        Application.internetReachability = NetworkReachability.NotReachable;
        Launch();
        Frames(1);
        Assert.Equal(Term("TEXTOS/TEXTO_42"), OpenDialog().title);
    }

    [Fact]
    public void StarterPackFollowsTheOfferExpiry()
    {
        // An offer started three days ago counts as expired, so the shop price of 2.99 replaces
        // the starter price of 0.99, and buying unlocks StarterPackShop.
        GameData.SaveOfferStart(DateTime.UtcNow.AddDays(-3));
        Bridge.Prices[AppEventHandler.PackStarterId] = "0.99 €";
        Bridge.Prices[AppEventHandler.PackStarterShopId] = "2.99 €";
        Launch();
        Frames(2);
        GUIController.instance.ShowBanner();
        Assert.Equal("2.99 €", Text("starterPackPrice"));

        Bridge.Paid.Add(AppEventHandler.PackStarterShopId);
        Get<ShopBoostBannerController>().OnStarterPackClicked();
        Frames(1);
        Assert.True(GameData.IsPackUnlocked("StarterPackShop"));
    }

    // Game centre

    [Fact]
    public void SignInIsTriedAtMostThreeTimesUnlessConnected()
    {
        // Each Relaunch adds one attempt up to a cap of three, and the quit message keeps the
        // count on disk between launches.
        List<int> attempts = new List<int>();
        for (int i = 0; i < 4; i++)
        {
            Relaunch();
            attempts.Add(GameData.LoadPlayerConnectionAttemps());
            Host.SendToAll("OnApplicationQuit");
        }
        Assert.Equal(new[] { 1, 2, 3, 3 }, attempts);

        // Once the player is connected and that is written to disk, the cap no longer applies, and
        // a fourth attempt is counted.
        GameData.SavePlayerConnected(true);
        GameData.SaveToDisk();
        Relaunch();
        Assert.Equal(4, GameData.LoadPlayerConnectionAttemps());
    }

    [Fact]
    public void LowerLoadedScoreIsReplacedByTheLocalBest()
    {
        // Here the local best is the higher one (20000 over 5000), so it is sent to the
        // leaderboard and kept locally.
        string leaderboard = AppEventHandlerData.Instance.LeaderboardId;
        Bridge.SignedIn = true;
        Bridge.Scores[leaderboard] = 5000;
        GameData.SaveHighScore(20000);
        Launch();
        Frames(1);

        Assert.Equal(20000, Bridge.Scores[leaderboard]);
        Assert.Equal(20000, GameData.LoadHighScore());
    }

    // Social rewards

    [Fact]
    public void SocialClaimNeedsANetwork()
    {
        Launch();
        // The network goes away only after Launch, so the buttons are laid out online but the
        // claim happens offline.
        Application.internetReachability = NetworkReachability.NotReachable;
        Get<SocialRewardController>().OnClickTwitterButton();
        Host.SendToAll("OnApplicationPause", false);

        // The link still opens, but with no network the return pays nothing and the button stays.
        Assert.Single(Bridge.OpenedUrls);
        Assert.True(Find("Twitter").activeSelf);
        Assert.False(GameData.IsSocialNetworkRewardClaimed("Twitter"));
        Assert.Equal(0, GameData.LoadCoins());
    }

    [Fact]
    public void ClaimedNetworkStaysHiddenAfterARestart()
    {
        Launch();
        // No quit or save is sent before Relaunch, so the claim must already be on disk for the
        // button to stay hidden.
        Get<SocialRewardController>().OnClickGoogleButton();
        Relaunch();

        Assert.False(Find("GooglePlus").activeSelf);
        Assert.True(Find("Facebook").activeSelf);
    }

    [Fact]
    public void InstalledAppSwitchesTheLinkToTheApp()
    {
        // An installed package makes the button open the app's own link instead of the web page.
        Bridge.Installed.Add("com.twitter.android");
        Launch();
        Frames(1);
        Get<SocialRewardController>().OnClickTwitterButton();
        Assert.Equal("twitter://user?user_id=100000001", Bridge.OpenedUrls[0]);
    }

    [Theory]
    [InlineData("Chinese (Simplified)", false, "GooglePlus", "Weibo")]
    [InlineData("Chinese (Traditional)", true, "Facebook", "GooglePlus")]
    public void ChineseLayoutsShowWeiboAndChainTheButtons(string language, bool facebookShown, string chained, string under)
    {
        // The language is set before Launch because the layout is chosen while the scene wakes.
        LocalizationManager.CurrentLanguage = language;
        Launch();

        Assert.True(Find("Weibo").activeSelf);
        Assert.True(Find("GooglePlus").activeSelf);
        Assert.False(Find("Twitter").activeSelf);
        Assert.Equal(facebookShown, Find("Facebook").activeSelf);
        // The chained button's top anchor must target the button above it: Google+ under Weibo in
        // Simplified, Facebook under Google+ in Traditional.
        UISprite sprite = Find(chained).GetComponent<UISprite>();
        Assert.Same(Find(under).transform, sprite.topAnchor.target);
        Assert.Equal(-423f, sprite.bottomAnchor.absolute);
        Assert.Equal(-193f, Find("Weibo").GetComponent<UISprite>().leftAnchor.absolute);
    }

    // Debug panel, pool and swipes

    [Fact]
    public void ChangeLanguageWithNoLanguagesThrows()
    {
        Launch();
        // With no sources there are no languages left, and the wrap-around step throws
        // DivideByZeroException before the label changes.
        LocalizationManager.Sources.Clear();
        Assert.Throws<DivideByZeroException>(() => Get<DebugController>().ChangeLanguage());
        Assert.Equal("English", Text("currentLanguageLabel"));
    }

    [Fact]
    public void PoolGrowsByOneWhenEveryObjectIsBusy()
    {
        Launch();
        Pull pull = Get<Pull>();
        // All three clones are taken and activated, so no free object is left.
        for (int i = 0; i < 3; i++) pull.GetAvailableObject().SetActive(true);

        // The fourth request adds a new clone and hands it out still inactive.
        GameObject grown = pull.GetAvailableObject();
        Assert.False(grown.activeSelf);
        Assert.Equal(4, new List<GameObject>(Host.Objects).FindAll(o => o.name == "PullPrefab(Clone)").Count);
    }

    [Fact]
    public void NonNumericSwipeThrowsAndRaisesNothing()
    {
        Launch();
        int swipes = 0;
        ISN_GestureRecognizer.Instance.OnSwipe += direction => swipes++;
        // The payload is parsed as a number, so "up" throws before any handler runs.
        Assert.Throws<FormatException>(() => Find("ISN_GestureRecognizer").SendMessage("OnSwipeAction", "up"));
        Assert.Equal(0, swipes);
    }

    // Ads

    [Fact]
    public void StartInterstitialWaitsForTheTutorialsEnd()
    {
        // The tutorial flag keeps its first value here, and the loaded start interstitial stays
        // hidden past the time it shows in StartUpRegistersTheStoreAndStartsServices.
        TapdaqController.LoadInterstitial("start");
        Launch();
        Host.RunSeconds(4);
        Assert.False(TapdaqController.ShowingInterstitial);
    }

    [Fact]
    public void RemovedAdsStopTheMenuInterstitial()
    {
        GameData.SaveTutorial(false);
        // No-ads is both saved and owned in the store, so the restore keeps it, and no menu ad
        // shows in 40 s.
        GameData.SaveNoAds(true);
        Bridge.Owned.Add(AppEventHandler.NoAdsId);
        Launch();
        Host.RunSeconds(40);
        Assert.Equal(0, MenuAdsShown());
    }

    [Fact]
    public void TapdaqMenuInterstitialComesAfterItsIntervalAndReloads()
    {
        GameData.SaveTutorial(false);
        TapdaqController.LoadInterstitial("main-menu");
        Launch();
        // A loaded TapdaqController menu interstitial waits much longer than the default one: it
        // is still hidden at 300 s and shown by 304 s.
        Host.RunSeconds(300);
        Assert.False(TapdaqController.ShowingInterstitial);
        Host.RunSeconds(4);
        Assert.True(TapdaqController.ShowingInterstitial);

        // Closing the interstitial loads the next one, so another can show at once.
        TapdaqController.CloseInterstitial();
        Assert.True(TapdaqController.ShowInterstitial("main-menu"));
    }

    [Fact]
    public void AdShownPausesAndClosedResumesThenFocusShowsAPromotion()
    {
        GameData.SaveTutorial(false);
        Launch();
        Host.RunSeconds(4);
        AppEventHandler handler = AppEventHandler.Instance;

        // Showing a video pauses audio and hides Mail, and closing it brings both back after a
        // frame.
        handler.OnShow(MobusiMediation.AdTypes.VIDEOINTERSTITIAL, "network", "zone");
        Assert.True(AudioListener.pause);
        Assert.False(Find("Mail").activeSelf);
        handler.OnClose(MobusiMediation.AdTypes.VIDEOINTERSTITIAL, "network", "zone");
        Frames(1);
        Assert.False(AudioListener.pause);
        Assert.True(Find("Mail").activeSelf);

        // With an interstitial fetched, focus right after the close shows nothing; after 5.1 s
        // more, focus shows one.
        MobusiMediation.FetchInterstitialAd();
        int shown = MenuAdsShown();
        Host.SendToAll("OnApplicationFocus", true);
        Assert.Equal(shown, MenuAdsShown());
        Host.RunSeconds(5.1f);
        Host.SendToAll("OnApplicationFocus", true);
        Assert.Equal(shown + 1, MenuAdsShown());
    }

    [Fact]
    public void RewardContinuesTheSaveMeOrOpensTheFreeBoxOrPaysFreeCoins()
    {
        Launch();
        AppEventHandler handler = AppEventHandler.Instance;
        // Outside a race the reward opens the free box, which pays 100 coins within 0.4 s and uses
        // up the box.
        handler.OnReward(MobusiMediation.AdTypes.VIDEOREWARDED, "network", "zone");
        Host.RunSeconds(0.4f);
        Assert.Equal(100, GameData.LoadCoins());
        Assert.False(ShopCharacter.Instance.IsFreeBoxAvailable());

        GameController.Instance.Play();
        GameAttribute.gameAttribute.life = 0;
        // In the save-me state a reward continues the race with one life instead of paying coins.
        GameController.Instance.ResetSaveMe();
        handler.OnReward(MobusiMediation.AdTypes.VIDEOREWARDED, "network", "zone");
        Assert.Equal(1, GameAttribute.gameAttribute.life);
        Assert.False(GUIController.instance.IsPanelSaveMe());

        // With the free box used and the save-me done, the reward pays free coins, taking 100 to
        // 150.
        handler.OnReward(MobusiMediation.AdTypes.VIDEOREWARDED, "network", "zone");
        Assert.Equal(150, GameData.LoadCoins());
    }

    [Fact]
    public void RewardedVideoErrorAloneShowsADialog()
    {
        Launch();
        // An interstitial error opens no dialog; only a rewarded-video error does.
        AppEventHandler.Instance.OnError("no fill", MobusiMediation.AdTypes.INTERSTITIAL, "zone");
        Assert.Null(OpenDialog());
        AppEventHandler.Instance.OnError("no fill", MobusiMediation.AdTypes.VIDEOREWARDED, "zone");
        Assert.Equal(Term("TEXTOS/TEXTO_27"), OpenDialog().title);
    }
}
