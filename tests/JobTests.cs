using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlleTro;
using I2.Loc;
using Purchases;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, each from its start, on the user's or the phone's input.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Product ids that StaticHelpers maps to index 2 and that PaidProductsAreGranted checks at
    /// slot 2 after buying them.
    /// </summary>
    const string Vehicle = "com.lc.real.motor.bike.racing.vehicle03";
    const string Character = "com.lc.real.motor.bike.racing.character03";
    /// <summary>
    /// A consumable pack: once it is granted it must leave Bridge.Owned, as PaidProductsAreGranted
    /// and RestoreFollowsWhatTheStoreOwns check.
    /// </summary>
    const string CoinPack = "com.lc.real.motor.bike.racing.coinpack01";

    [Fact]
    public void NativeSwipeMessageRaisesOnSwipe()
    {
        Launch();
        List<ISN_SwipeDirection> swipes = new List<ISN_SwipeDirection>();
        // The recognizer instance exists once Launch has built the scene, and swipes.Add records
        // each raised direction in order.
        ISN_GestureRecognizer.Instance.OnSwipe += swipes.Add;

        // The direction arrives as a numeric string, and "3" must come out as Down; a non-numeric
        // payload throws instead, as RuleTests checks.
        Find("ISN_GestureRecognizer").SendMessage("OnSwipeAction", "3");

        Assert.Equal(new[] { ISN_SwipeDirection.Down }, swipes);
    }

    [Fact]
    public void DebugPanelStepsLanguagesResetsReloadsAndTestsAds()
    {
        Launch();
        DebugController debug = Get<DebugController>();
        // The label is filled while the scene wakes, so it already reads English right after
        // Launch.
        Assert.Equal("English", Text("currentLanguageLabel"));

        debug.ChangeLanguage();
        Assert.Equal("Chinese (Simplified)", Text("currentLanguageLabel"));
        // Three steps bring the language back to English, which fits a wrap-around over three
        // loaded languages in this setup.
        debug.ChangeLanguage();
        debug.ChangeLanguage();
        Assert.Equal("English", LocalizationManager.CurrentLanguage);

        GameData.SaveCoins(500);
        debug.ResetData();
        Assert.Equal(0, GameData.LoadCoins());

        debug.ShowHideBanner();
        Assert.True(MobusiBannerAdsManager.Instance.IsShowed);
        debug.ShowHideBanner();
        Assert.False(MobusiBannerAdsManager.Instance.IsShowed);

        debug.OpenAdTest();
        Assert.True(MobusiMediation.TestMode);

        AppEventHandler before = AppEventHandler.Instance;
        // Reload rebuilds the scene, so a new AppEventHandler replaces the old one, and exactly
        // one gesture recognizer object must remain rather than a second copy.
        debug.Reload();
        Assert.NotSame(before, AppEventHandler.Instance);
        Assert.Single(Host.Objects, o => o.name == "ISN_GestureRecognizer");
    }

    [Fact]
    public void PoolHandsOutFreeObjectsAndFreesThem()
    {
        Launch();
        Pull pull = Get<Pull>();
        // The pool makes its three clones while the scene wakes, and the clones are found by the
        // "(Clone)" suffix that Unity gives instantiated copies.
        List<GameObject> pooled = Host.Objects.Where(o => o.name == "PullPrefab(Clone)").ToList();
        Assert.Equal(3, pooled.Count);

        GameObject first = pull.GetAvailableObject();
        first.SetActive(true);
        // Activating the object marks it busy, so the next request has to return a different one.
        Assert.NotSame(first, pull.GetAvailableObject());
        // Leaving the screen hands the object back to the pool by deactivating it.
        first.SendMessage("OnBecameInvisible");
        Assert.False(first.activeSelf);

        GameController game = GameController.Instance;
        // Each round event (start, continue after save-me, finish) must free the whole pool, so
        // every pass first activates all three clones.
        foreach (Action roundEvent in new Action[] { game.Play, game.UseSaveMe, game.FinishGame })
        {
            pooled.ForEach(o => o.SetActive(true));
            roundEvent();
            Assert.All(pooled, o => Assert.False(o.activeSelf));
        }
    }

    [Fact]
    public void BoostBannerShowsStarterPackAndSwapsOncePaid()
    {
        // The prices go in before Launch, and two frames run before the banner opens, so the
        // labels can show these values.
        Bridge.Prices[AppEventHandler.PackStarterId] = "0.99 €";
        Bridge.Prices[AppEventHandler.PackBoostId] = "1.99 €";
        Launch();
        Frames(2);
        GUIController.instance.ShowBanner();

        Assert.True(Find("StarterPack").activeSelf);
        Assert.False(Find("BoostPack").activeSelf);
        Assert.Equal("0.99 €", Text("starterPackPrice"));
        Assert.Equal("1.99 €", Text("boostPackPrice"));
        Assert.Equal("X2000", Text("starterPackCoinsAmount"));
        Assert.Equal("X5", Text("boostPackImpulsesAmount"));

        // Adding the id to Bridge.Paid lets the click's purchase succeed, and the frame after it
        // lets the result arrive.
        Bridge.Paid.Add(AppEventHandler.PackStarterId);
        Get<ShopBoostBannerController>().OnStarterPackClicked();
        Frames(1);

        // Once the pack is paid, the banner swaps to the boost pack and the starter pack's 2000
        // coins land on a zero balance.
        Assert.True(ShopCharacter.Instance.IsStarterPackUnlocked());
        Assert.False(Find("StarterPack").activeSelf);
        Assert.True(Find("BoostPack").activeSelf);
        Assert.Equal(2000, GameData.LoadCoins());
    }

    [Fact]
    public void SocialRewardOpensThePageAndPaysOnReturnOnce()
    {
        Launch();
        Assert.True(Find("Facebook").activeSelf);
        Assert.True(Find("GooglePlus").activeSelf);
        // On an English launch Weibo stays hidden; the Chinese layouts in RuleTests show it.
        Assert.False(Find("Weibo").activeSelf);
        Assert.Equal("200", Text("TwitterReward"));

        // The click opens the page at once and marks the reward as claimed before the user comes
        // back.
        Get<SocialRewardController>().OnClickFacebookButton();
        Assert.Equal("https://www.facebook.com/ExampleStudioGames", Bridge.OpenedUrls.Single());
        Assert.False(Find("Facebook").activeSelf);
        Assert.True(GameData.IsSocialNetworkRewardClaimed("Facebook"));

        // Two resumes in a row pay the reward only once, giving 200 coins and not 400.
        Host.SendToAll("OnApplicationPause", false);
        Host.SendToAll("OnApplicationPause", false);
        Assert.Equal(200, GameData.LoadCoins());
        Dialog dialog = OpenDialog();
        Assert.Equal(Term("TEXTOS/SOCIAL_REWARD_THANKS"), dialog.message);
        dialog.OnClickYes();
        Assert.True(Find("RewardParticles").activeSelf);
    }

    [Fact]
    public void StartUpRegistersTheStoreAndStartsServices()
    {
        // With the tutorial done, the start interstitial loaded on the next line may show;
        // StartInterstitialWaitsForTheTutorialsEnd covers the tutorial-on case.
        GameData.SaveTutorial(false);
        TapdaqController.LoadInterstitial("start");
        Launch();
        Frames(2);

        // Every product id, consumable or not, must be registered with the store during start-up.
        Assert.Contains(AppEventHandler.DoubleCoinsId, Bridge.Products);
        Assert.Contains(AppEventHandler.NoAdsId, Bridge.Products);
        Assert.Contains(Vehicle, Bridge.Products);
        Assert.Contains(Character, Bridge.Products);
        Assert.Contains(AppEventHandler.PackBoostId, Bridge.Products);
        Assert.Contains(CoinPack, Bridge.Products);
        Assert.Contains(BuckPack, Bridge.Products);
        // Assert.Subset only requires these names to be among the listeners, and the names are
        // matched exactly as written.
        Assert.Subset(Bridge.Listeners, new HashSet<string> { "ON_PRODUCT_PURCHASED", "ON_PRODUCT_CONSUMED", "ON_RETRIEVE_PRODUC_FINISHED", "GAME_CENTER_PLAYER_AUTHENTICATED", "PACKAGE_INSTALLED" });
        // The first launch counts one sign-in attempt.
        Assert.Equal(1, GameData.LoadPlayerConnectionAttemps());
        Assert.Contains("session", Bridge.AnalyticsEvents);
        Assert.True(Bridge.NotificationsPermitted);
        Assert.Equal(0, Bridge.Badge);
        Assert.True(Get<OneAudienceUnity>().Started);

        // 3.1 s of game time is enough for the start interstitial to be on screen.
        Host.RunSeconds(3.1f);
        Assert.True(TapdaqController.ShowingInterstitial);
    }

    [Fact]
    public void PaidProductsAreGranted()
    {
        Launch();
        Frames(2);
        int finished = 0;
        // The handler counts only successful transactions, so all seven products must report
        // success.
        AppEventHandler.Instance.OnTransactionFinished += succeeded => finished += succeeded ? 1 : 0;
        foreach (string product in new[] { Vehicle, Character, AppEventHandler.PackBoostId, CoinPack, BuckPack, AppEventHandler.DoubleCoinsId, AppEventHandler.NoAdsId })
        {
            Bridge.Paid.Add(product);
            // Each product is marked paid and then bought, with two frames for that purchase to
            // complete before the next one starts.
            Bridge.buyProduct(product);
            Frames(2);
        }

        Assert.True(PurchasesManager.Instance.Vehicles[2].IsUnlocked);
        Assert.Equal(2, GameData.LoadSelectedCar());
        Assert.True(PurchasesManager.Instance.Characters[2].IsUnlocked);
        Assert.Equal(5, GameData.LoadImpulses());
        // Both totals are written as two grants added to a zero balance.
        Assert.Equal(5000 + 10000, GameData.LoadCoins());
        Assert.Equal(10 + 10, GameData.LoadBucks());
        // The consumable packs are consumed once granted, so none of them stays owned.
        Assert.Empty(Bridge.Owned.Intersect(new[] { AppEventHandler.PackBoostId, CoinPack, BuckPack }));
        Assert.True(GameData.LoadCoinsx2());
        Assert.True(GameData.LoadNoAds());
        Assert.True(GameController.Instance.noAds);
        Assert.Equal(7, finished);
        Assert.False(ShopCharacter.Instance.buying);
    }

    [Fact]
    public void RestoreFollowsWhatTheStoreOwns()
    {
        GameData.SaveTutorial(false);
        // The store owns these five products, and any local flag saved below that the store does
        // not back must be dropped by the restore.
        Bridge.Owned.UnionWith(new[] { AppEventHandler.NoAdsId, Vehicle, AppEventHandler.PackStarterShopId, AppEventHandler.PackBoostId, CoinPack });
        GameData.SaveCoinsx2(true);
        GameData.SaveUnlockSkin(2, true);
        GameData.SavePackUnlocked("StarterPack", true);
        Launch();
        Frames(1);
        // The restore result comes in later frames, so after one frame no-ads is still off.
        Assert.False(GameData.LoadNoAds());

        Frames(3);

        Assert.True(GameData.LoadNoAds());
        // Double coins and skin 2 were saved locally but are not owned in the store, so the
        // restore turns them off.
        Assert.False(GameData.LoadCoinsx2());
        Assert.True(GameData.LoadUnlockCar(2));
        Assert.False(GameData.LoadUnlockSkin(2));
        Assert.True(GameData.IsPackUnlocked("StarterPackShop"));
        // The saved StarterPack flag is dropped, while StarterPackShop, which the store owns, is
        // unlocked.
        Assert.False(GameData.IsPackUnlocked("StarterPack"));
        Assert.Equal(5, GameData.LoadImpulses());
        Assert.Equal(5000 + 10000, GameData.LoadCoins());
        // The owned consumables were granted (5 impulses, 5000 + 10000 coins) and then consumed,
        // which leaves only the three non-consumable products owned.
        Assert.Equal(new HashSet<string> { AppEventHandler.NoAdsId, Vehicle, AppEventHandler.PackStarterShopId }, Bridge.Owned);
    }

    [Fact]
    public void GameCentreSignInShowsLeaderboardLoadsScoreAndAchievements()
    {
        string leaderboard = AppEventHandlerData.Instance.LeaderboardId;
        Bridge.SignedIn = true;
        Bridge.Scores[leaderboard] = 15000;
        Bridge.UnlockedAchievements.Add("achievement_vehicle04");
        GameData.SaveHighScore(12000);
        // Setup: a signed-in player, a remote score of 15000 above the local 12000, and a
        // leaderboard request still waiting.
        GameData.SaveShowingLeaderboard(true);
        Launch();
        Frames(1);

        Assert.True(GameData.LoadPlayerConnected());
        Assert.Equal(new[] { leaderboard }, Bridge.ShownLeaderboards);
        // The waiting leaderboard request is shown once and then cleared.
        Assert.False(GameData.LoadShowingLeaderboard());
        // The higher remote score replaces the local best and the label;
        // LowerLoadedScoreIsReplacedByTheLocalBest covers the opposite case.
        Assert.Equal(15000, GameData.LoadHighScore());
        Assert.Equal("15000", Text("HighScore"));
        Assert.Contains("achievement_regular_robber", Bridge.UnlockedAchievements);
        Assert.DoesNotContain("achievement_fast_robber", Bridge.UnlockedAchievements);
        // Only achievement_vehicle04 was unlocked in the store, and that is what must unlock
        // vehicle index 3 in the game.
        Assert.True(PurchasesManager.Instance.Vehicles[3].IsUnlocked);

        Bridge.Disconnect();
        Frames(1);
        Assert.False(GameData.LoadPlayerConnected());

        // A player who was disconnected stays disconnected after a relaunch.
        Relaunch();
        Frames(1);
        Assert.False(GameData.LoadPlayerConnected());
    }

    [Fact]
    public void LifecycleSavesSuspendsAndRestores()
    {
        Launch();
        Frames(2);
        GameController.Instance.Play();
        // A race in progress and a used free box give the pause a race to suspend and a free gift
        // to schedule a notification for.
        ShopCharacter.Instance.UseFreeBox();
        int becameActive = 0;
        AppEventHandler.Instance.OnApplicationDidBecameActive += () => becameActive++;

        Host.SendToAll("OnApplicationPause", true);
        Assert.True(File.Exists(PlayerPrefs.FilePath));
        Assert.True(AudioListener.pause);
        Assert.Equal(8, Bridge.Notifications.Count);
        Assert.Equal(Term("NOTIFICACIONES/NOTIFICACION_01"), Bridge.Notifications[0].Value);
        // Notifications[7] is the last of the eight, the free-gift one that follows from the free
        // box used above.
        Assert.Contains(Term("NOTIFICACIONES/FREE_GIFT"), Bridge.Notifications[7].Value);
        Assert.True(GameAttribute.gameAttribute.suspended);
        Assert.True(GUIController.instance.IsPanelPause());

        // Resuming clears every scheduled notification and keeps the used free box hidden.
        Host.SendToAll("OnApplicationPause", false);
        Assert.False(AudioListener.pause);
        Assert.False(Find("FreeBox").activeSelf);
        Assert.Empty(Bridge.Notifications);
        Assert.False(GameAttribute.gameAttribute.suspended);
        Assert.Equal(1, becameActive);

        GameData.SaveCoins(7);
        // The quit message writes the 7 coins to the prefs file; Relaunch resets memory, so
        // LoadCoins can only find them on disk.
        Host.SendToAll("OnApplicationQuit");
        Relaunch();
        Assert.Equal(7, GameData.LoadCoins());
    }

    [Fact]
    public void MenuInterstitialShowsEveryTimeBetweenAds()
    {
        GameData.SaveTutorial(false);
        Launch();
        // Four seconds on the menu with the tutorial done bring the first interstitial.
        Host.RunSeconds(4);
        Assert.Equal(1, MenuAdsShown());

        // The blank network has no interstitial ready 30 s on, so the menu fetches one then.
        Host.RunSeconds(49);
        Assert.Equal(1, MenuAdsShown());
        AppEventHandler.ResetAdvertisingTimer();
        // After the timer reset nothing shows for 20 s, and an ad shows within the next 11 s, so
        // the menu waits between 20 and 31 s after a reset.
        Host.RunSeconds(20);
        Assert.Equal(1, MenuAdsShown());
        Host.RunSeconds(11);
        Assert.Equal(2, MenuAdsShown());
    }

    [Fact]
    public void BackKeyOnTheMenuAsksToQuit()
    {
        GameData.SaveTutorial(false);
        Launch();
        Frames(2);

        // Escape is the Android back key, and its release is handled on the next frame.
        Host.ReleaseKey(KeyCode.Escape);
        Frames(1);

        Assert.True(GUIController.instance.IsPanelPause());
        Dialog dialog = OpenDialog();
        Assert.Equal(Term("TEXTOS/TEXTO_49"), dialog.message);
        dialog.OnClickYes();
        // Quitting schedules seven notifications, one fewer than LifecycleSavesSuspendsAndRestores
        // gets after using a free box.
        Assert.Equal(7, Bridge.Notifications.Count);
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void StaticHelpers()
    {
        Launch();
        Assert.Equal(Vehicle, AppEventHandler.GetPlayerId(2));
        Assert.Equal(2, AppEventHandler.GetPlayerIndex(Vehicle));
        Assert.Equal(Character, AppEventHandler.GetSkinId(2));
        Assert.Equal(2, AppEventHandler.GetSkinIndex(Character));

        // The saved bundle version starts out matching, so only an older saved value such as "1.0"
        // counts as the first run of a new version.
        Assert.False(AppEventHandler.FirstTimeNewVersion());
        GameData.SaveBundleVersion("1.0");
        Assert.True(AppEventHandler.FirstTimeNewVersion());
        AppEventHandler.UpdateToNewVersion();
        Assert.False(AppEventHandler.FirstTimeNewVersion());

        // The added-races counter starts at 1: one update makes it 2, and the reset brings it back
        // to 1.
        AppEventHandler.UpdateAddRaces();
        Assert.Equal(2, AppEventHandler.GetAddRaces());
        AppEventHandler.RasetAddRaces();
        Assert.Equal(1, AppEventHandler.GetAddRaces());

        // Authentication is read from the saved connected flag.
        Assert.False(AppEventHandler.IsPlayerGameCenterAuthenticated());
        GameData.SavePlayerConnected(true);
        Assert.True(AppEventHandler.IsPlayerGameCenterAuthenticated());
    }
}
