/*
 * Unity component that serves as the single hub between the game and the native Bridge for
 * leaderboards, achievements, in-app billing and local notifications, and that times interstitial
 * ads through MobusiMediation and TapdaqController. Awake registers sign-in listeners and store
 * products before Start initializes mediation, loads notification texts and, on iOS or Android,
 * may start the launch-ad coroutine. A purchase arrives via OnTransactionComplete: non-consumables
 * are granted at once, while consumables are sent to Bridge.Consume and granted later in
 * OnProductConsumed. After billing setup and product retrieval, a flag makes Update reconcile
 * store ownership with saved GameData once. Pausing schedules local notifications, and resuming
 * cancels them.
 */
using System;
using System.Collections.Generic;
using Purchases;
using AlleTro;
using UnityEngine;
using System.Collections;

/// <summary>
/// Implements MobusiMediationDelegate; Start passes this object to MobusiMediation.InitWithAppId,
/// so OnMediationLoaded, OnError, OnClick, OnClose, OnShow and OnReward arrive as mediation
/// callbacks.
/// </summary>
public class AppEventHandler : MonoBehaviour, MobusiMediationDelegate
{
    /// <summary>
    /// Raised from the resume branch of OnApplicationPause each time the app returns from the
    /// background.
    /// </summary>
    public delegate void ApplicationDidBecameActive();
    /// <summary>
    /// Raised with true after a successful purchase has been granted, and with false after failure
    /// dialogs and flags have been handled.
    /// </summary>
    public delegate void TransactionCompleteEventHandler(bool succeeded);

    //Events Handlers
    public event ApplicationDidBecameActive OnApplicationDidBecameActive = delegate
    {
    };

    /// <summary>
    /// Both events start with an empty delegate, so they can be invoked directly without a null
    /// check even when nobody has subscribed.
    /// </summary>
    public event TransactionCompleteEventHandler OnTransactionFinished = delegate
    {
    };

    /// <summary>
    /// A plain Action field rather than an event, so outside code can replace the handler by
    /// assignment instead of only adding to it.
    /// </summary>
    public System.Action OnPlayerMadeAPurchase = delegate
    {
    };

    /// <summary>
    /// Parallel to AchievementPoints by index: OnGameCenterAuth unlocks Achievements[i] when the
    /// saved high score is at least AchievementPoints[i].
    /// </summary>
    public static readonly string[] Achievements = new[]
    {
        "achievement_slow_robber",
        "achievement_regular_robber",
        "achievement_fast_robber",
        "achievement_faster_robber",
        "achievement_the_fastest_robber"
    };

    /// <summary>
    /// Ascending score thresholds. The loop runs over this array's length and indexes Achievements,
    /// so both arrays must keep the same length. Example: a high score of 150000 passes 2500, 10000
    /// and 100000, which unlocks the first three entries.
    /// </summary>
    public static readonly int[] AchievementPoints = new[]
    {
        2500, 10000, 100000, 1000000, 2000000
    };

    /// <summary>
    /// Static and assigned in Awake. The static version helpers and the leaderboard calls read it,
    /// so they must not run before an Awake has happened.
    /// </summary>
    private static AppEventHandlerData appData;

    #region InAppPurcharseIds
    /// <summary>
    /// These constants are registered with Bridge.addProduct in InitBilling and are checked in
    /// checkPendingPurchases. Being const, they can also serve as case labels in the switch in
    /// OnProcessingPurchasedProduct.
    /// </summary>
    public const string DoubleCoinsId = "com.lc.real.motor.bike.racing.doublecoins";
    public const string NoAdsId = "com.lc.real.motor.bike.racing.racing.noads";
    public const string PackIniId = "com.lc.real.motor.bike.racing.pack_01";
    public const string PackStarterId = "com.lc.real.motor.bike.racing.packstarter";
    public const string PackCarsId = "com.lc.real.motor.bike.racing.pack03";
    public const string PackStarterShopId = "com.lc.real.motor.bike.racing.starterpackshop";
    public const string PackBoostId = "com.lc.real.motor.bike.racing.boostpack";
    public const string PackShopSkinsId = "com.lc.real.motor.bike.racing.unlockallskins";
    public const string PackShopCarsId = "com.lc.real.motor.bike.racing.unlockall";
    #endregion

    /// <summary>
    /// Delays passed to Bridge.ScheduleNotification, paired by index with NotificationsText. Loops
    /// run over this array's length, so NotificationsText needs at least as many entries (Start
    /// creates seven). Example: 2*60*60*24 evaluates to 172800.
    /// </summary>
    private readonly int[] NotificationsTime = new int[] { 2*60*60*24, 5*60*60*24, 7*60*60*24, 15*60*60*24, 2074000,30*60*60*24, 60*60*24*60 };
    /// <summary>
    /// Filled in Start and still null before then, which is why OnApplicationPause checks it before
    /// scheduling.
    /// </summary>
    private string[] NotificationsText;
	/// <summary>
	/// Built in Start from the translated free-gift term, with the same character and a space
	/// placed on each side.
	/// </summary>
	private string FreeGiftText;
    /// <summary>
    /// Seconds of main-menu time, summed from Time.deltaTime in Update, before Update tries a
    /// mediation interstitial.
    /// </summary>
    public float TimeBetweenAds = 30f;
    /// <summary>
    /// Static, and it starts at PositiveInfinity so that Time.time &gt;= nextTapdaqInterstitial
    /// stays false. The Tapdaq branch in Update therefore stays off until DelayedShowTapdaq first
    /// sets a finite time.
    /// </summary>
    private static float nextTapdaqInterstitial = float.PositiveInfinity;
    /// <summary>
    /// Added to Time.time after each Tapdaq interstitial. Example: a launch interstitial closed at
    /// 40s allows the next one at 340s with the default of 300.
    /// </summary>
    public float TimeBetweenTapdaqInterstitials = 300f;

    private bool firstAd = true;
    private bool isiOSorAndroid;
    public static int RacesBetweenAds = 2;
    /// <summary>
    /// Passed to MobusiMediation.InitWithAppId in Start.
    /// </summary>
    private const string mobusiHash = "YOUR_MOBUSI_APP_ID";
    /// <summary>
    /// Set by OnMediationLoaded when an interstitial or video interstitial loads; FirstAd polls it
    /// once per second.
    /// </summary>
    private bool firstAdLoaded = false;
    private bool firstAppLauch = false;
    /// <summary>
    /// Set only at the end of OnAchievementsLoaded. It keeps repeated sign-ins from calling
    /// InitAchievements again once the sync has completed.
    /// </summary>
    private bool achievementsLoaded = false;
    private int playerConnectionAttemps = 0;
    /// <summary>
    /// Limit on automatic sign-in attempts in InitAndroid. Example: a saved count of 2 is below 3,
    /// so it is raised to 3 and sign-in runs. On the next launch the count is 3, and sign-in runs
    /// only if the player was saved as connected.
    /// </summary>
    private int maxConnectionAttemps = 3;
    /// <summary>
    /// Set by OnRetriveProductsFinised and cleared by Update right after checkPendingPurchases
    /// runs. Reconciliation therefore happens once per successful retrieval, and only while
    /// Update's main-menu conditions hold.
    /// </summary>
    private bool checkPurchases = false;

    /// <summary>
    /// Static main-menu ad timer shared by all instances. It is reset after every ad attempt, on
    /// focus promotion, and by ResetAdvertisingTimer.
    /// </summary>
    private static float totalTime = 0;
    /// <summary>
    /// Starts at 1. UpdateAddRaces increments it and RasetAddRaces returns it to 1.
    /// </summary>
    private static int addRaces = 1;
    private bool isAppDidBecomeActive;
    /// <summary>
    /// False at start. AdPrepared sets it to true five seconds after an ad closes, and
    /// NotifyAdShown sets it back to false. OnApplicationFocus shows a promotion only while it is
    /// true, so regaining focus right after an ad does not show another one.
    /// </summary>
    private bool anuncio = false;

    //SINGLETON
    private static AppEventHandler instance;
    /// <summary>
    /// Returns whatever Awake stored. It is null before any Awake, and if several instances exist,
    /// the last one to wake wins.
    /// </summary>
    public static AppEventHandler Instance
    {
        get
        {
            return instance;
        }
    }


    /// <summary>
    /// instance and appData are set first because InitAndroid can call OnGameCenterAuth
    /// synchronously, and that reads appData.LeaderboardId. InitBilling runs last and is guarded by
    /// a static flag, so a second Awake does not register products again.
    /// </summary>
    private void Awake()
    {
        instance = this;
        appData = AppEventHandlerData.Instance;
        
        InitIOS();
        // Runs unconditionally on every platform, not only on Android.
        InitAndroid();

        isiOSorAndroid = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;

        InitBilling();
    }

    /// <summary>
    /// Registers every non-empty achievement id found on characters and vehicles, asks Bridge to
    /// load achievement state, and then subscribes OnAchievementsLoaded, which handles the result
    /// and unsubscribes itself.
    /// </summary>
    private void InitAchievements()
    {
        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
        {
            if (!string.IsNullOrEmpty(PurchasesManager.Instance.Characters[i].AchievementId))
                Bridge.RegisterAchievement(PurchasesManager.Instance.Characters[i].AchievementId);
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (!string.IsNullOrEmpty(PurchasesManager.Instance.Vehicles[i].AchievementId))
                Bridge.RegisterAchievement(PurchasesManager.Instance.Vehicles[i].AchievementId);
        }

        Bridge.LoadAchievements();
        Bridge.OnAchievementsLoaded += OnAchievementsLoaded;
        Bridge.addEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
    }

    /// <summary>
    /// Two-way sync for items not sold for real money. If an item is unlocked locally but its
    /// achievement is not obtained, the achievement is unlocked remotely. If the achievement is
    /// obtained but the item is locked, the item is unlocked locally. Items with no matching
    /// achievement are skipped.
    /// </summary>
    private void OnAchievementsLoaded(List<AchievementInfo> achievementList)
    {
        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
        {

            if (PurchasesManager.Instance.Characters[i].Currency != CurrencyType.RealMoney)
            {

                AchievementInfo achievementInfo = getAchievement(PurchasesManager.Instance.Characters[i].AchievementId, achievementList);
                if (achievementInfo == null) continue;

                // Manage currency==TrophyAchievement
                if (PurchasesManager.Instance.Characters[i].IsUnlocked
                    && !achievementInfo.Obtained)
                {
                    Bridge.UnlockAchievement(achievementInfo.Id);
                }
                else if (!PurchasesManager.Instance.Characters[i].IsUnlocked
                         && achievementInfo.Obtained)
                {
                    // Same unlock call as the purchase path, but with false as the first argument;
                    // the restore path in checkPendingPurchases passes false for both.
                    PurchasesManager.Instance.UnlockCharacter(i, false, true);
                }
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
        {

            if (PurchasesManager.Instance.Vehicles[i].Currency != CurrencyType.RealMoney)
            {
                AchievementInfo achievementInfo = getAchievement(PurchasesManager.Instance.Vehicles[i].AchievementId, achievementList);
                if (achievementInfo == null) continue;

                // Manage currency==TrophyAchievement
                if (PurchasesManager.Instance.Vehicles[i].IsUnlocked
                    && !achievementInfo.Obtained)
                {
                    Bridge.UnlockAchievement(achievementInfo.Id);
                }
                else if (!PurchasesManager.Instance.Vehicles[i].IsUnlocked
                         && achievementInfo.Obtained)
                {
                    PurchasesManager.Instance.UnlockVehicle(i, false, true);
                }
            }
        }

        // Marked only after both loops finish. The handler then unhooks itself, so a later load
        // event does not run this sync again.
        achievementsLoaded = true;

        Bridge.removeEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
        Bridge.OnAchievementsLoaded -= OnAchievementsLoaded;
    }
    /// <summary>
    /// List.Find returns the first achievement whose Id equals id, or null when none matches;
    /// callers skip null.
    /// </summary>
    private AchievementInfo getAchievement(string id, List<AchievementInfo> achievementList)
    {
        return achievementList.Find(achievement => achievement.Id == id);
    }

    /// <summary>
    /// Waits until PatternSystem reports loading complete, then three more seconds, then tries the
    /// "start" interstitial. When one shows, sign-in, FirstAd and the next Tapdaq time are deferred
    /// to its close callback; otherwise they run at once. Either way nextTapdaqInterstitial becomes
    /// finite.
    /// </summary>
    private IEnumerator DelayedShowTapdaq()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        yield return new WaitForSeconds(3);
        if (TapdaqController.ShowInterstitial("start"))
        {
            Debug.Log("Showing Start Interstitial");
            TapdaqController.OnInterstitialClosedDelegate += () =>
            {
                Bridge.initGameCenterManager();
                // Started by its string name, so the method must keep the exact name FirstAd; a
                // rename would not be caught by the compiler.
                StartCoroutine("FirstAd");
				nextTapdaqInterstitial= Time.time + TimeBetweenTapdaqInterstitials;
			};
        }else
        {
            Bridge.initGameCenterManager();
            StartCoroutine("FirstAd");
			nextTapdaqInterstitial= Time.time + TimeBetweenTapdaqInterstitials;
		}

    }

    /// <summary>
    /// Mediation is initialized before anything else so ad callbacks can arrive. Translated
    /// notification texts are read here rather than in Awake, so any pause before Start schedules
    /// nothing.
    /// </summary>
    private void Start()
    {
        MobusiMediation.InitWithAppId(AppEventHandler.mobusiHash,this);
        Debug.Log("MOBUSIMEDIATION--> INIT MEDIATION");
		TranslationsManager translations = TranslationsManager.Instance;
		// Seven entries, matching the seven delays in NotificationsTime by index.
		NotificationsText = new string[7];
		NotificationsText[0]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_01");
		NotificationsText[1]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_02");
		NotificationsText[2]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_03");
		NotificationsText[3]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_04");
		NotificationsText[4]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_05");
		NotificationsText[5]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_06");
		NotificationsText[6]= translations.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_07");
		string gasPumpUnicode = "\u26fd";
		FreeGiftText = gasPumpUnicode +" "+translations.GetTranslationWithFullId("NOTIFICACIONES/FREE_GIFT")+" "+gasPumpUnicode;
        // GetComponent looks only on this GameObject, so GoogleAnalyticsV3, and later
        // OneAudienceUnity, must be attached alongside this component.
        Bridge.StartSessionGoogleAnalytics(GetComponent<GoogleAnalyticsV3>());

        //Run on iOS and Android
        if (isiOSorAndroid)
        {
            // The launch ad runs only when no-ads has not been bought and LoadTutorial returns
            // false; sign-in is then started from inside that coroutine. With no-ads bought,
            // sign-in starts directly. In the remaining case Start itself starts no sign-in.
            if(!GameData.LoadNoAds() && !GameData.LoadTutorial())
                StartCoroutine(DelayedShowTapdaq());

            if (isiOSorAndroid && GameData.LoadNoAds())
                Bridge.initGameCenterManager();

            // Clears notifications and the icon badge left from the last pause, since
            // OnApplicationPause schedules new ones each time the app goes to the background.
            Bridge.RequestNotificationPermissions();
            Bridge.CancelAllLocalNotifications();
            Bridge.ApplicationIconBadgeNumber(0);
        }

        GameData.DisableFirstTimeUseBehaviourIfNecessary();

        OneAudienceUnity oneAudience = GetComponent<OneAudienceUnity>();
        oneAudience.init();

    }

    void InitIOS()
    {
    }

    /// <summary>
    /// Hooks the sign-in, score and disconnect events. If Bridge already reports a connected
    /// player, it runs OnGameCenterAuth(true) immediately instead of waiting for an event.
    /// </summary>
    void InitAndroid()
    {
        Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
        Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");
        Bridge.addEventListener("PLAYER_DISCONNECTED");
        Bridge.OnGameCenterAuth += OnGameCenterAuth;
        Bridge.OnScoreLoaded += OnScoreLoaded;
        Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

        if (Bridge.IsPlayerConnected)
        {
            OnGameCenterAuth(true);
        }

        // The attempt count lives in GameData, and this local is what gets incremented and saved.
        // A player saved as connected is signed in again regardless of the count.
        int playerConnectionAttemps = GameData.LoadPlayerConnectionAttemps();
        if (GameData.LoadPlayerConnected() || playerConnectionAttemps < maxConnectionAttemps)
        {
            playerConnectionAttemps++;
            GameData.SavePlayerConnectionAttemps(playerConnectionAttemps);
            Bridge.initGameCenterManager();
        }
    }


    /// <summary>
    /// Static, so across scene reloads or extra instances, products and billing listeners are
    /// registered only once per run of the app.
    /// </summary>
    private static bool listnersAddedBilling = false;

    /// <summary>
    /// Registers every product id before subscribing and loading the store. Vehicles and characters
    /// are included only when their currency is RealMoney and their ProductId is non-empty; all
    /// packs, coin packs and buck packs are included unconditionally.
    /// </summary>
    private void InitBilling()
    {
        if (listnersAddedBilling)
            return;

        Bridge.addProduct(DoubleCoinsId);
        Bridge.addProduct(NoAdsId);

        foreach (VehicleData vData in PurchasesManager.Instance.Vehicles)
        {
            if (vData.Currency == CurrencyType.RealMoney && !string.IsNullOrEmpty(vData.ProductId))
                Bridge.addProduct(vData.ProductId);
        }
        foreach (CharacterData cData in PurchasesManager.Instance.Characters)
        {
            if (cData.Currency == CurrencyType.RealMoney && !string.IsNullOrEmpty(cData.ProductId))
                Bridge.addProduct(cData.ProductId);
        }
        foreach (Pack pack in PurchasesManager.Instance.Packs)
        {
            Bridge.addProduct(pack.Id);
        }
        foreach (Pack coinPack in PurchasesManager.Instance.CoinPacks)
        {
            Bridge.addProduct(coinPack.Id);
        }
		foreach (Pack buckPack in PurchasesManager.Instance.BuckPacks)
		{
			Bridge.addProduct(buckPack.Id);
		}

        Bridge.addEventListener("ON_PRODUCT_PURCHASED");
        Bridge.addEventListener("ON_PRODUCT_CONSUMED");
        // The chain after this point is: the billing setup event calls OnBillingConnected, which
        // requests product details, and OnRetriveProductsFinised then sets checkPurchases for
        // Update.
        Bridge.OnProductConsumed += OnProductConsumed;
        Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
        Bridge.OnBillingConnected += OnBillingConnected;
        Bridge.OnTransactionComplete += OnTransactionComplete;
        Bridge.SubscribeInAppPurchases();
        Bridge.loadStore();
        listnersAddedBilling = true;
    }

    private void OnApplicationQuit()
    {
        // Writes saved game data when the app quits normally; OnApplicationPause also saves, for
        // cases where the app is backgrounded and then killed.
        GameData.SaveToDisk();
    }

    /// <summary>
    /// On regaining focus, a promotion is shown only if all of these hold: loading is done,
    /// LoadTutorial is false, no purchase is in progress and buyingEnd is at least 2 seconds past,
    /// a GameAttribute exists, and the player is either on an idle main menu or in a paused race
    /// that is not resuming. anuncio must also be true.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (PatternSystem.instance.GetLoadingComplete() && !GameData.LoadTutorial() && !ShopCharacter.instance.buying && Time.time - ShopCharacter.instance.buyingEnd > 2.0f && GameAttribute.gameAttribute != null)
        {
            if ((!GameAttribute.gameAttribute.isPlaying && !MainMenuSceneController.Instance.IsAnimation() && !(GUIController.instance.PlayerIsOnPremiunScreen())) /*main-menu*/
                || (GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.pause && !GUIController.instance.IsResuming()))/*carrera*/
            {
                if (focus)
                {
                    if (anuncio)
                    {
                        // anuncio is cleared and totalTime reset before showing, so neither this
                        // path nor Update's timer fires a second ad right away.
                        NotifyAdShown();
                        isAppDidBecomeActive = true;
                        totalTime = 0f;
                        StartCoroutine(DelayedShowPromotion());
                    }
                }
            }
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Mission attributes are saved before SaveToDisk so that both reach disk together.
            GameData.SaveMissionsAttributes();

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PauseAllSounds();
            }

            GameData.SaveToDisk();

            // NotificationsText is null until Start has run; checking it avoids scheduling from an
            // uninitialized array.
            if (isiOSorAndroid && NotificationsText != null)
            {
                for (int i = 0; i < NotificationsTime.Length; i++)
                {
                    Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                }

                // When no free box is available, this computes whole seconds until the next box
                // and until the reset from tick differences; the cast truncates any fraction. When
                // MaxFreeBoxes is true, it notifies at the reset time; otherwise at the earlier of
                // the two. Example: 3600 and 7200 give a notification at 3600.
                if (!ShopCharacter.Instance.IsFreeBoxAvailable())
                {
                    int timeFreeBox = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds);
                    int timeFreeBoxReset = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds);
                    if(ShopCharacter.Instance.MaxFreeBoxes())
                        Bridge.ScheduleNotification(timeFreeBoxReset, FreeGiftText, true, 1);
                    else
                        Bridge.ScheduleNotification(timeFreeBox<timeFreeBoxReset?timeFreeBox:timeFreeBoxReset, FreeGiftText, true, 1);
                }
            }

            // Suspends the game when it is not paused, or when it is in the middle of resuming. On
            // resume, the suspended flag sends the matching OnClickGPResumeSuspend.
            if (GameAttribute.gameAttribute != null && GUIController.instance != null)
            {
                if (!GameAttribute.gameAttribute.pause || GUIController.instance.IsResuming() )
                    GUICallbacks.instance.OnClickGPSuspend();
            }
        }
        else //OnResume
        {

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.ResumeAllSounds();
            }

            if (GUIController.Instance != null)
                GUIController.Instance.FreeBox();

            // Cancels the notifications scheduled at pause and clears the badge, because the
            // player is back in the app.
            if (isiOSorAndroid)
            {
                Bridge.CancelAllLocalNotifications();
                Bridge.ApplicationIconBadgeNumber(0);
            }

            // OnClickGPResumeSuspend is called only when the pause branch left the game marked as
            // suspended.
            if (GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended)
                GUICallbacks.instance.OnClickGPResumeSuspend();

            //Trigger when the game resumes from background
            OnApplicationDidBecameActive();
        }
    }

    /// <summary>
    /// Non-coroutine wrapper so callers can start DelayedShowPromotion on this component with one
    /// call.
    /// </summary>
    private void delayedShowPromotion()
    {
        StartCoroutine(DelayedShowPromotion());
    }

    /// <summary>
    /// yield return 0 resumes on the next frame, so this polls each frame until GUIController
    /// exists and the news panel is closed.
    /// </summary>
    private IEnumerator DelayedShowPromotion()
    {
        while (GUIController.Instance == null || GUIController.Instance.IsPanelNews())
        {
            yield return 0;
        }
        ShowPromotion();
    }
    // Update is called once per frame
    void Update()
    {
        // All timers and input handling below run only on iOS or Android, after loading is done,
        // outside the tutorial and a race, on the initial panel, and with the reward and news
        // panels closed.
        if (isiOSorAndroid
            && PatternSystem.instance.GetLoadingComplete()
            && !GameData.LoadTutorial()
            && GameAttribute.gameAttribute != null
            && !GameAttribute.gameAttribute.isPlaying

            && GUIController.Instance != null
            && GUIController.instance.IsPanelIni()
            && !GUIController.instance.IsPanelReward()
            && !GUIController.instance.IsPanelNews()
        )
        {
            // The timer pauses, rather than resets, while the rate-me panel is open.
            if (!GUIController.Instance.IsPanelRateMe())
            {
                totalTime += Time.deltaTime;
            }

            // The mediation interstitial takes priority once totalTime reaches TimeBetweenAds and
            // no Tapdaq interstitial is showing. The timer resets whether the ad shows or a fetch
            // is requested. Otherwise the Tapdaq check runs, with ShowInterstitial placed last so
            // it is attempted only when the lock and time conditions already pass.
            if (!TapdaqController.ShowingInterstitial && totalTime >= TimeBetweenAds && GUIController.instance.IsPanelIni() && GameController.Instance != null && !GameController.instace.noAds)
            {
                if (MobusiMediation.isInterstitialReady())
                {
                    Bridge.logEventGoogleAnalytics("Ads", "Show Static", "main-menu", null);
                    NotifyAdShown();
                    MobusiMediation.ShowInterstitialWithZone("main-menu");
                }else
                {
                    Debug.Log("MOBUSIMEDIATION--> El interstitial no esta ready, fetcheando de nuevo");
                    MobusiMediation.FetchInterstitialAd();
                }
                totalTime = 0f;
            }else if( !TapdaqController.LockInterstitial && Time.time>=nextTapdaqInterstitial && GUIController.instance.IsPanelIni() && TapdaqController.ShowInterstitial("main-menu") )
            {
                // After a successful Tapdaq show, the next one is pushed
                // TimeBetweenTapdaqInterstitials ahead, and the close callback preloads the next
                // "main-menu" interstitial.
                nextTapdaqInterstitial = Time.time + TimeBetweenTapdaqInterstitials;
                TapdaqController.OnInterstitialClosedDelegate += () =>
                {
                    TapdaqController.LoadInterstitial("main-menu");
                };
            }

            // Store reconciliation is deferred to here so it runs on the main menu rather than
            // inside the billing callback.
            if (checkPurchases)
            {
                checkPendingPurchases();
                checkPurchases = false;
            }


            // On Unity for Android, the back button is reported as KeyCode.Escape. Pressing it
            // pauses unless the pause or consumables panel is already open, and then shows the
            // quit dialog, whose answer reaches OnQuitDialogComplete.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (GUIController.Instance != null && !GUIController.instance.IsPanelPause() && !GUIController.instance.IsPanelConsumibles())
                {
                    GUICallbacks.instance.OnClickGPPause();
                }

                if (GUIController.Instance != null)
                {
                    Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_48"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_49"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
                    dialog.OnComplete += OnQuitDialogComplete;
                }
            }
        }
    }

    /// <summary>
    /// On confirmation, schedules the same notifications as the pause path before Application.Quit;
    /// the free-box notification is added only when ShopCharacter exists and no box is available.
    /// </summary>
    private void OnQuitDialogComplete(bool result)
    {
        if (result)
        {
            if (isiOSorAndroid)
            {
                for (int i = 0; i < NotificationsTime.Length; i++)
                {
                    Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                }

                if (ShopCharacter.Instance != null && !ShopCharacter.Instance.IsFreeBoxAvailable())
                {
                    int timeFreeBox = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds);
                    int timeFreeBoxReset = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks).TotalSeconds);
                    if(ShopCharacter.Instance.MaxFreeBoxes() )
                        Bridge.ScheduleNotification(timeFreeBoxReset, FreeGiftText, true, 1);
                    else
                        Bridge.ScheduleNotification(timeFreeBox<timeFreeBoxReset?timeFreeBox:timeFreeBoxReset, FreeGiftText, true, 1);
                }

            }
            Application.Quit();
        }
    }

    private void OnApplicationDidEnterBackground()
    {
    }

    private void OnApplicationWillResignActive()
    {
    }

    private void OnApplicationDidBecomeActive()
    {
    }

    //##############################CALLBACKS Y EVENTOS PARA TRATAR CONSUMIBLES, BILLING Y GAMECENTER
    public static bool IsPlayerGameCenterAuthenticated()
    {
        // Reads the saved flag rather than live Bridge state. OnGameCenterAuth sets the flag, and
        // OnPlayerDisconnected clears it.
        return GameData.LoadPlayerConnected();
    }

    /// <summary>
    /// Saves the sign-in result and returns on failure. A pending leaderboard request is cleared
    /// before the leaderboard is shown, so it shows only once. The current score is requested, and
    /// the answer comes to OnScoreLoaded. Achievements initialize once, and score achievements are
    /// unlocked again on every sign-in.
    /// </summary>
    public void OnGameCenterAuth(bool resultIsSucceeded)
    {
        GameData.SavePlayerConnected(resultIsSucceeded);
        if (!resultIsSucceeded)
            return;

        if (GameData.LoadShowingLeaderboard())
        {
            GameData.SaveShowingLeaderboard(false);
            Bridge.showLeaderboard(appData.LeaderboardId);
        }

        Bridge.loadCurrentPlayerScore(appData.LeaderboardId);

        if (!achievementsLoaded)
            InitAchievements();

        for (int i = 0; i < AchievementPoints.Length; i++)
        {
            if (GameData.LoadHighScore() >= AchievementPoints[i])
            {
                Bridge.UnlockAchievement(Achievements[i]);
            }
        }
    }

    /// <summary>
    /// Keeps the higher of the local and remote scores. Example: local 5000 and remote 3000 reports
    /// 5000. Remote 8000 saves 8000 and updates the UI, after which 8000 &gt; 8000 is false, so
    /// nothing is reported. Equal scores do nothing, and a failed load changes nothing.
    /// </summary>
    public void OnScoreLoaded(bool resultIsSucceeded, int loadedScore)
    {
        if (resultIsSucceeded)
        {
            if (loadedScore > GameData.LoadHighScore())
            {
                GameData.SaveHighScore(loadedScore);
                GUIController.instance.SetHighScore(GameData.LoadHighScore());
            }

            if (GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > loadedScore)
            {
                Bridge.reportScore(GameData.LoadHighScore(), appData.LeaderboardId);
            }
        }
    }

    private void OnPlayerDisconnected()
    {
        // Only the saved flag changes; InitAndroid reads it at the next launch to decide on
        // sign-in.
        GameData.SavePlayerConnected(false);
    }

    /// <summary>
    /// On success, grants the product, plays the purchase sound and raises true. On failure,
    /// cancels a pending save-me purchase when the error is one of the two listed, shows a dialog
    /// for known billing errors, clears the shop's buying flag and raises false.
    /// </summary>
    private void OnTransactionComplete(string state, string productIdentifier, string error, bool isSuccess)
    {
        if (isSuccess)
        {
            OnProcessingPurchasedProduct(productIdentifier);

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play("BuyClick");
            }

            OnTransactionFinished(true);
        }
        else
        {
            //Muestra dialog explicando que el pago no se ha realizado correctamente
            //showing cancel msg from here only for Buy Nuts On Panel SaveMe
            //because OnComplete is not called when the transaction fails
            if ((error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
                && GameData.LoadBuyingNutsFromSaveMe())
            {
                GameData.SaveBuyingNutsFromSaveMe(false);
                GameController.instace.ResetSaveMe();
            }

            // Each known error string selects a pair of translated terms. Errors not listed here
            // show no dialog.
            if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
            {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                dialog.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
            {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                dialog.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
            {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                dialog.OnComplete += OnCompleteMessage;
            }
            // Clearing buying lets OnApplicationFocus and the shop act again after a failed
            // purchase.
            if (ShopCharacter.Instance != null)
                ShopCharacter.instance.buying = false;

            OnTransactionFinished(false);
        }
    }

    /// <summary>
    /// A vehicle or character match unlocks it, selects it in the shop and returns early. Pack
    /// matches do not return, so coin packs, buck packs and the switch are still checked for the
    /// same id; each acts only on an exact id match. Consumable packs, coin packs and buck packs
    /// are only sent to Bridge.Consume here; they are granted in OnProcessingConsumeProduct.
    /// </summary>
    private void OnProcessingPurchasedProduct(string packId)
    {
        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
        {
            if (packId == PurchasesManager.Instance.Vehicles[i].ProductId)
            {
                PurchasesManager.Instance.UnlockVehicle(i, true, true);

                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.Instance.SelectCar(i);
                    ShopCharacter.instance.buying = false;
                }
                return;
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
        {
            if (packId == PurchasesManager.Instance.Characters[i].ProductId)
            {
                PurchasesManager.Instance.UnlockCharacter(i, true, true);

                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.Instance.SelectSkin(i);
                    ShopCharacter.instance.buying = false;
                }
                return;
            }
        }

        foreach (Pack pack in PurchasesManager.Instance.Packs)
        {
            if (pack.Id == packId)
            {
                if (pack.IsConsumable)
                {
                    Bridge.Consume(packId);
                }
                else
                {
                    pack.OnPackBought(true);
                    if (ShopCharacter.Instance != null)
                    {
                        ShopCharacter.Instance.buying = false;
                    }
                    if (GUIController.Instance != null)
                    {
                        GUIController.Instance.ShowBanner();
                    }
                }
            }
        }

        foreach (Pack coinPack in PurchasesManager.Instance.CoinPacks)
        {
            if (coinPack.Id == packId)
            {
                Bridge.Consume(packId);
            }
        }

		foreach (Pack buckPack in PurchasesManager.Instance.BuckPacks)
		{
			if (buckPack.Id == packId)
			{
				Bridge.Consume(packId);
			}
		}

        // Handles the two single-purchase products; an id that matches nothing in this method is
        // ignored.
        switch (packId)
        {
            case DoubleCoinsId:
                PurchasesManager.Instance.BuyCoinsx2();
                if (ShopCharacter.Instance != null)
                    ShopCharacter.Instance.buying = false;
                break;
            case NoAdsId:
                PurchasesManager.Instance.BuyNoAds();
                if (ShopCharacter.Instance != null)
                    ShopCharacter.Instance.buying = false;
                break;
        }
    }

    /// <summary>
    /// The consume step is the second half of a consumable purchase. On success the grant happens;
    /// on failure the same dialogs and flag resets as a failed transaction apply, but no
    /// OnTransactionFinished is raised.
    /// </summary>
    public void OnProductConsumed(bool isSuccess, string productIdentifier, string error)
    {
        if (isSuccess)
        {
            OnProcessingConsumeProduct(productIdentifier);
        }
        else
        {
            //Muestra dialog explicando que el pago no se ha realizado correctamente
            //showing cancel msg from here only for Buy Nuts On Panel SaveMe
            //because OnComplete is not called when the transaction fails
            if ((error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
                && GameData.LoadBuyingNutsFromSaveMe())
            {
                GameData.SaveBuyingNutsFromSaveMe(false);
                GameController.instace.ResetSaveMe();
            }

            if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
            {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                dialog.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
            {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                dialog.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
            {
                Dialog dialog = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                dialog.OnComplete += OnCompleteMessage;
            }
            if (ShopCharacter.Instance != null)
                ShopCharacter.instance.buying = false;
        }
    }

    /// <summary>
    /// Grants a consumed product. Packs do not return after a match; the first coin pack match
    /// returns. A buck pack bought from the save-me panel clears that flag and, if a race is
    /// running with life at or below zero, calls DoSaveMe by name after 0.1 seconds.
    /// </summary>
    private static void OnProcessingConsumeProduct(string packId)
    {
        foreach (Pack pack in PurchasesManager.Instance.Packs)
        {
            if (pack.Id == packId)
            {
                pack.OnPackBought(true);
                if (ShopCharacter.Instance != null)
                {
                    ShopCharacter.instance.buying = false;
                }
                if (GUIController.Instance != null)
                {
                    GUIController.Instance.ShowBanner();
                }
            }
        }

        foreach (Pack coinPack in PurchasesManager.Instance.CoinPacks)
        {
            if (packId == coinPack.Id)
            {
                coinPack.OnPackBought(true);
                return;
            }
        }

		foreach (Pack buckPack in PurchasesManager.Instance.BuckPacks)
		{
			if (packId == buckPack.Id)
			{
				buckPack.OnPackBought(true);
				if (GameData.LoadBuyingNutsFromSaveMe())
				{
					GameData.SaveBuyingNutsFromSaveMe(false);
					if (GameController.Instance != null && GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life <= 0)
					{
						ShopCharacter.Instance.Invoke ("DoSaveMe", 0.1f);
					}
				}
				return;
			}
		}
    }

    /// <summary>
    /// Unsubscribes itself first so it handles only one billing setup event. This class subscribes
    /// it only in InitBilling, so a failed setup ends the product-retrieval chain here.
    /// </summary>
    private void OnBillingConnected(bool isSuccess)
    {
        Bridge.OnBillingConnected -= OnBillingConnected;

        if (isSuccess)
        {
            Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
            Bridge.OnRetrieveProductFinished += OnRetriveProductsFinised;
            Bridge.RetrieveProducDetails();
        }
    }

    /// <summary>
    /// Success defers reconciliation to Update through checkPurchases; failure only shows a dialog.
    /// </summary>
    private void OnRetriveProductsFinised(bool isSuccess)
    {
        Bridge.OnRetrieveProductFinished -= OnRetriveProductsFinised;

        if (isSuccess)
        {
            checkPurchases = true;
        }
        else
        {
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43"));
        }
    }

    /// <summary>
    /// Brings saved state in line with what the store reports as owned. Owned items missing locally
    /// are granted or restored, and consumables are sent to Consume. Real-money vehicles, skins and
    /// packs that are unlocked locally but not owned are refunded, unless the unlock came from a
    /// box. Example: real-money vehicle 3, unlocked, not from a box and not owned triggers
    /// RefundVehicle(3).
    /// </summary>
    private void checkPendingPurchases()
    {

        if (Bridge.IsProductPurchased(DoubleCoinsId))
        {
            if (!GameData.LoadCoinsx2())
                PurchasesManager.Instance.BuyCoinsx2();
        }
        else if (GameData.LoadCoinsx2())
        {
            PurchasesManager.Instance.RefundCoinsx2();
        }


        if (Bridge.IsProductPurchased(NoAdsId))
        {
            if (!GameData.LoadNoAds())
                PurchasesManager.Instance.BuyNoAds();
        }
        else if (GameData.LoadNoAds())
        {
            PurchasesManager.Instance.RefundNoAds();
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++)
        {
            string productId = PurchasesManager.Instance.Vehicles[i].ProductId;
            if (!string.IsNullOrEmpty(productId) && Bridge.IsProductPurchased(productId))
            {
                if (!GameData.LoadUnlockCar(i))
                    PurchasesManager.Instance.UnlockVehicle(i, false, false);
            }
            else if (PurchasesManager.Instance.Vehicles[i].Currency == CurrencyType.RealMoney && GameData.LoadUnlockCar(i) && !GameData.LoadUnlockCarBox(i))
            {
                PurchasesManager.Instance.RefundVehicle(i);
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++)
        {
            string productId = PurchasesManager.Instance.Characters[i].ProductId;
            if (!string.IsNullOrEmpty(productId) && Bridge.IsProductPurchased(productId))
            {
                if (!GameData.LoadUnlockSkin(i))
                    PurchasesManager.Instance.UnlockCharacter(i, false, false);
            }
            else if (PurchasesManager.Instance.Characters[i].Currency == CurrencyType.RealMoney && GameData.LoadUnlockSkin(i) && !GameData.LoadUnlockSkinBox(i))
            {
                PurchasesManager.Instance.RefundCharacter(i);
            }
        }

        foreach (Pack pack in PurchasesManager.Instance.Packs)
        {
            if (Bridge.IsProductPurchased(pack.Id))
            {
                if (pack.IsConsumable
                    || (!string.IsNullOrEmpty(pack.GameDataId) && !GameData.IsPackUnlocked(pack.GameDataId)))
                {
                    if (pack.IsConsumable)
                        Bridge.Consume(pack.Id);
                    else
                        pack.OnPackRestored();
                }
            }
            else if (!string.IsNullOrEmpty(pack.GameDataId) && GameData.IsPackUnlocked(pack.GameDataId))
            {
                pack.OnRefund();
            }
        }

        // Coin and buck packs still reported as owned were never consumed; consuming them now lets
        // OnProcessingConsumeProduct grant them.
        foreach (Pack coinPack in PurchasesManager.Instance.CoinPacks)
        {
            if (Bridge.IsProductPurchased(coinPack.Id))
            {
                Bridge.Consume(coinPack.Id);
            }
        }

		foreach (Pack buckPack in PurchasesManager.Instance.BuckPacks)
		{
			if (Bridge.IsProductPurchased(buckPack.Id))
			{
				Bridge.Consume(buckPack.Id);
			}
		}
    }

    /// <summary>
    /// Runs after a billing error dialog closes and cancels any pending save-me purchase.
    /// </summary>
    private void OnCompleteMessage(bool result)
    {
        if (GameData.LoadBuyingNutsFromSaveMe())
        {
            GameData.SaveBuyingNutsFromSaveMe(false);
            GameController.instace.ResetSaveMe();
        }
    }

    //##############################################################################
    //MÉTODOS DEL PATRÓN DAO PARA EL ALMACENAMIENTO DE DATOS
    //##############################################################################
    //PLAYER METHODS
    public static string GetPlayerId(int nplayer)
    {
        // Indexes the array directly, so an out-of-range index throws IndexOutOfRangeException.
        // Items not sold for real money may return an empty or null ProductId.
        return PurchasesManager.Instance.Vehicles[nplayer].ProductId;
    }

    public static string GetSkinId(int nskin)
    {
        return PurchasesManager.Instance.Characters[nskin].ProductId;
    }

    /// <summary>
    /// Both lookups delegate to PurchasesManager, which returns the index.
    /// </summary>
    public static int GetPlayerIndex(string playerId)
    {
        return PurchasesManager.Instance.GetVehicleIndex(playerId);
    }

    public static int GetSkinIndex(string skinId)
    {
        return PurchasesManager.Instance.GetCharacterIndex(skinId);
    }

    private void DelayedGUIControllerPremium()
    {
        StartCoroutine(waitUntilGUIControllerPremium());
    }

    private void DelayedGUIControllerHeyzap()
    {
        StartCoroutine(waitUntilGUIControllerHeyzap());
    }

    /// <summary>
    /// Waits until loading is complete before starting the premium ad path, because that path needs
    /// the GUI.
    /// </summary>
    private IEnumerator waitUntilGUIControllerPremium()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedPremiumAd();
    }


    private IEnumerator waitUntilGUIControllerHeyzap()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedShowPromotion();
    }

    /// <summary>
    /// On mobile, clears anuncio and starts the premium ad path, immediately if loading is done or
    /// after waiting for it otherwise.
    /// </summary>
    private void HandleOnAdLoaded(object sender, EventArgs args)
    {
        if (isiOSorAndroid)
        {
            NotifyAdShown();

            if (PatternSystem.Instance.GetLoadingComplete())
            {
                delayedPremiumAd();
            }
            else
            {
                DelayedGUIControllerPremium();
            }
        }
    }

    private void DelayedGUIControllerMobusi()
    {
        StartCoroutine(waitUntilGUIControllerMobusi());
    }

    /// <summary>
    /// Same wait-for-loading pattern as the other waitUntil coroutines, ending in a promotion
    /// attempt.
    /// </summary>
    private IEnumerator waitUntilGUIControllerMobusi()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedShowPromotion();
    }

    /// <summary>
    /// Polls once a second until OnMediationLoaded reports an interstitial, then queues a promotion
    /// and shows the banner. Because the loop only exits once the flag is true, the check after it
    /// always passes.
    /// </summary>
    private IEnumerator FirstAd()
    {
        while (!firstAdLoaded)
        {
            Debug.Log(">> Waiting one more second");
            yield return new WaitForSeconds(1);
        }
        if (firstAdLoaded)
        {
            DelayedGUIControllerMobusi();
            MobusiBannerAdsManager.Instance.ShowMobusiBannerAd();
        }
    }

    public void OnMediationLoaded(MobusiMediation.AdTypes adType)
    {
        Debug.Log("MOBUSIMEDIATION-->home OnMediationLoaded " + adType);
        // Banner and rewarded loads do not set firstAdLoaded; only interstitial types release
        // FirstAd.
        if (adType == MobusiMediation.AdTypes.INTERSTITIAL || adType == MobusiMediation.AdTypes.VIDEOINTERSTITIAL)
        {
            firstAdLoaded = true;
        }
    }

    public void OnError(string description, MobusiMediation.AdTypes type, string zoneId)
    {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnError " + description + "Ad Type " + type);
        // Only rewarded video failures show a dialog; failures of other ad types are only logged.
        if (type == MobusiMediation.AdTypes.VIDEOREWARDED)
        {
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
        }
    }

    public void OnClick(MobusiMediation.AdTypes adType, string provider, string zoneId)
    {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnClick Provider " + provider + " Ad Type " + adType);
    }

    /// <summary>
    /// Releases the Tapdaq lock set in OnShow, re-arms anuncio after five seconds, resumes sounds
    /// and, on Android, re-enables the mail button one frame later.
    /// </summary>
    public void OnClose(MobusiMediation.AdTypes adType, string provider, string zoneId)
    {
        TapdaqController.LockInterstitial = false;
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnClose Provider " + provider + " Ad Type " + adType);

        StartCoroutine(AdPrepared(5f));

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.ResumeAllSounds();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            StartCoroutine("EnableMailBtt");
        }
    }

    /// <summary>
    /// Locks Tapdaq while a mediation ad is on screen. Banners only resize; full-screen ads clear
    /// anuncio, pause sounds and, on Android, disable the mail button until OnClose.
    /// </summary>
    public void OnShow(MobusiMediation.AdTypes adType, string provider, string zoneId)
    {
        TapdaqController.LockInterstitial = true;
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " OnShow Provider " + provider + " Ad Type " + adType);
        if (adType.Equals(MobusiMediation.AdTypes.BANNER))
        {
            MobusiBannerAdsManager.Instance.UpdateBannerSize();
        }
        else
        {
            NotifyAdShown();

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PauseAllSounds();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                GUIController.instance.DisableMailBtt();
            }
        }
    }

    /// <summary>
    /// Waits 0.3 seconds before opening the free box after a rewarded video.
    /// </summary>
    private IEnumerator UseFreeBox()
    { 
        yield return new WaitForSeconds(0.3f);
        ShopCharacter.instance.UseFreeBox();
    }

    /// <summary>
    /// Routes the reward by the visible panel: the save-me panel continues the race, the initial
    /// panel opens a free box, and any other panel adds the shop's freeCoins with a purchase sound.
    /// </summary>
    public void OnReward(MobusiMediation.AdTypes adType, string provider, string zoneId)
    {
        Debug.Log("MOBUSIMEDIATION-->" + zoneId + " onReward Provider " + provider + " Ad Type " + adType);
        Debug.Log("MOBUSIMEDIATION-->IsPanelSaveMe-->" + GUIController.instance.IsPanelSaveMe());
        Debug.Log("MOBUSIMEDIATION-->IsPanelINI-->" + GUIController.instance.IsPanelIni());
        if (GUIController.instance.IsPanelSaveMe())
        {
            Debug.Log("MOBUSIMEDIATION-->IsPanelSaveMe");
            GUICallbacks.instance.OnGPSaveMeVideoComplete();
        }
        else if(GUIController.instance.IsPanelIni())
        {
            Debug.Log("MOBUSIMEDIATION-->IsPanelIni");
            StartCoroutine(UseFreeBox());
        }
        else
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play("BuyClick");
            }
            ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
        }
    }


    private void delayedPremiumAd()
    {
        StartCoroutine(StartPremiumAd());

    }

    /// <summary>
    /// Waits until GUIController exists and the news panel is closed, polling each frame.
    /// </summary>
    private IEnumerator StartPremiumAd()
    {
        while (GUIController.Instance == null || GUIController.Instance.IsPanelNews())
        {
            yield return 0;
        }
        showAdMobPremium();
    }

    /// <summary>
    /// Only logs an analytics event; no ad is requested here.
    /// </summary>
    private void showAdMobPremium()
    {
        Bridge.logEventGoogleAnalytics("Ads", "Show Static", "main-menu", null);
    }

    /// <summary>
    /// Lets other code restart the main-menu ad countdown, for example after showing its own ad.
    /// </summary>
    public static void ResetAdvertisingTimer()
    {
        totalTime = 0f;
    }

    public static void UpdateAddRaces()
    {
        addRaces++;
    }

    /// <summary>
    /// Returns the race counter to its starting value of 1.
    /// </summary>
    public static void RasetAddRaces()
    {
        addRaces = 1;
    }

    public static int GetAddRaces()
    {
        return addRaces;
    }

    private void ShowPromotion()
    {
        // Shows the mediation interstitial on mobile outside the tutorial when no-ads has not been
        // bought, or requests a fetch if none is ready. totalTime resets in both cases, which
        // restarts Update's countdown.
        if (isiOSorAndroid && !GameData.LoadTutorial() && !GameData.LoadNoAds())
        {
            if (MobusiMediation.isInterstitialReady())
            {
                Bridge.logEventGoogleAnalytics("Ads", "Show Static", "main-menu", null);
                NotifyAdShown();
                MobusiMediation.ShowInterstitialWithZone("main-menu");
            }else
            {
                Debug.Log("MOBUSIMEDIATION--> El interstitial no esta ready, fetcheando de nuevo");
                MobusiMediation.FetchInterstitialAd();
            }
            totalTime = 0f;
        }
    }

    public void NotifyAdShown()
    {
        // Called before or as each full-screen ad shows, so OnApplicationFocus will not chain
        // another promotion until AdPrepared sets anuncio again.
        anuncio = false;
    }

    private void InterstitialAdDisplayListener(string state, string tag)
    {
    }

    private void VideoAdDisplayListener(string state, string tag)
    {
    }

    /// <summary>
    /// Delay used by OnClose, which passes five seconds, before anuncio allows focus promotions
    /// again.
    /// </summary>
    private IEnumerator AdPrepared(float time)
    {
        yield return new WaitForSeconds(time);
        Debug.Log("ADSBECOME--->Anuncio a TRUE (AdPrepared)");
        anuncio = true;
    }

    void IncentivizedAdDisplayListener(string state, string tag)
    {

    }

    public static bool FirstTimeNewVersion()
    {
        // True only when a saved version exists and differs from the current one. A fresh install
        // saves an empty string, so it returns false. Reads appData, so Awake must run first.
        // UpdateToNewVersion stores the current version, after which this returns false.
        return appData.BundleVersion != GameData.LoadBundleVersion() && GameData.LoadBundleVersion() != string.Empty;
    }

    public static void UpdateToNewVersion()
    {
        GameData.SaveBundleVersion(appData.BundleVersion);
    }

    private IEnumerator EnableMailBtt()
    {
        // Waits one frame before re-enabling the mail button; it is started by its string name
        // from OnClose.
        yield return 0;
        GUIController.instance.EnableMailBtt();
    }
}
