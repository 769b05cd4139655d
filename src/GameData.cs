/*
 * Each saved value sits under a fixed string key, and per-item keys are built by appending an
 * index or name, e.g. "Mission" + 2 gives "Mission2". Booleans are stored as the ints 1 and 0, and
 * dates as tick counts in strings, through four private helpers that the public load and save
 * pairs share. A key that was never set reads back as 0, false, an empty string or the helper's
 * default. SaveMissionsAttributes reads Missions.instance, so it needs that component to have run
 * Awake first.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's saved data. Every value is read from and written to PlayerPrefs, with no copy of
/// its own, so clearing PlayerPrefs clears it. SaveToDisk writes it out.
/// </summary>
public static class GameData
{
    private static bool loadBool(string key, bool defaultValue = false)
    {
        // Only a stored 1 reads as true; any other int, such as 2, reads as false. The default is
        // encoded the same way, so an unset key returns defaultValue.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    private static void saveBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    private static DateTime loadDate(string key)
    {
        // An unset key gives "0", which is tick 0, DateTime.MinValue. A stored string that is not
        // a long makes long.Parse throw FormatException.
        return new DateTime(long.Parse(PlayerPrefs.GetString(key, "0")), DateTimeKind.Utc);
    }

    private static void saveDate(string key, DateTime value)
    {
        // Only Ticks are kept, not Kind, so every date reads back marked Utc whatever kind it was
        // saved with.
        PlayerPrefs.SetString(key, value.Ticks.ToString());
    }

    public static void SaveToDisk()
    {
        // Until this runs, the values set through PlayerPrefs may be held only in memory.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// For example, "SocialReward" + "Twitter" gives the key "SocialRewardTwitter", which reads as
    /// unclaimed until it is saved.
    /// </summary>
    public static bool IsSocialNetworkRewardClaimed(string socialNetworkName) { return loadBool("SocialReward" + socialNetworkName); }
    public static void SocialNetworkRewardClaimed(string socialNetworkName, bool claimed) { saveBool("SocialReward" + socialNetworkName, claimed); }

    public static bool LoadNoAds() { return loadBool("NoAds"); }
    public static void SaveNoAds(bool noAds) { saveBool("NoAds", noAds); }

    /// <summary>A new player starts in the tutorial.</summary>
    public static bool LoadTutorial() { return loadBool("Tutorial", true); }
    public static void SaveTutorial(bool tutorial) { saveBool("Tutorial", tutorial); }

    /// <summary>A player who has played before (who has a high score) skips the tutorial.</summary>
    public static void DisableFirstTimeUseBehaviourIfNecessary()
    {
        // Tutorial reads true when unset. So a high score of 120 with no Tutorial key saves false
        // here, while a high score of 0 leaves the tutorial on.
        if (LoadTutorial() && LoadHighScore() > 0)
        {
            SaveTutorial(false);
        }
    }

    public static int LoadPlayerConnectionAttemps() { return PlayerPrefs.GetInt("PlayerConnectionAttemps"); }
    public static void SavePlayerConnectionAttemps(int attemps) { PlayerPrefs.SetInt("PlayerConnectionAttemps", attemps); }

    public static bool LoadPlayerConnected() { return loadBool("PlayerConnected"); }
    public static void SavePlayerConnected(bool connected) { saveBool("PlayerConnected", connected); }

    public static int LoadMissionProgress(int mission) { return PlayerPrefs.GetInt("Mission" + mission); }

    public static void SaveMissionsAttributes()
    {
        // One key is written for each element of progress, so the number of keys follows that
        // array's length. If Missions has not run Awake, instance is null and this throws
        // NullReferenceException.
        for (int i = 0; i < Missions.instance.progress.Length; i++)
        {
            PlayerPrefs.SetInt("Mission" + i, Missions.instance.progress[i]);
        }
    }

    public static bool LoadBuyingNutsFromSaveMe() { return loadBool("BuyingNutsFromSaveMe"); }
    public static void SaveBuyingNutsFromSaveMe(bool buying) { saveBool("BuyingNutsFromSaveMe", buying); }

    public static bool LoadShowingLeaderboard() { return loadBool("ShowingLeaderboard"); }
    public static void SaveShowingLeaderboard(bool showing) { saveBool("ShowingLeaderboard", showing); }

    public static int LoadHighScore() { return PlayerPrefs.GetInt("HighScore"); }
    public static void SaveHighScore(int score) { PlayerPrefs.SetInt("HighScore", score); }

    public static bool LoadCoinsx2() { return loadBool("Coinsx2"); }
    public static void SaveCoinsx2(bool coinsx2) { saveBool("Coinsx2", coinsx2); }

    /// <summary>
    /// The car number is its position in PurchasesManager.Vehicles, which is how
    /// VehicleData.IsUnlocked finds its own key.
    /// </summary>
    public static bool LoadUnlockCar(int car) { return loadBool("UnlockCar" + car); }
    public static void SaveUnlockCar(int car, bool unlocked) { saveBool("UnlockCar" + car, unlocked); }
    /// <summary>Whether the car came out of a box rather than the store, so a refund leaves it.</summary>
    public static bool LoadUnlockCarBox(int car) { return loadBool("UnlockCarBox" + car); }

    /// <summary>
    /// The skin number is its position in PurchasesManager.Characters, as CharacterData.IsUnlocked
    /// uses it.
    /// </summary>
    public static bool LoadUnlockSkin(int skin) { return loadBool("UnlockSkin" + skin); }
    public static void SaveUnlockSkin(int skin, bool unlocked) { saveBool("UnlockSkin" + skin, unlocked); }
    public static bool LoadUnlockSkinBox(int skin) { return loadBool("UnlockSkinBox" + skin); }

    public static int LoadSelectedCar() { return PlayerPrefs.GetInt("SelectedCar"); }
    public static void SaveSelectedCar(int car) { PlayerPrefs.SetInt("SelectedCar", car); }
    public static void SaveSelectedSkin(int skin) { PlayerPrefs.SetInt("SelectedSkin", skin); }

    /// <summary>
    /// For example, a GameDataId of "StarterPack" gives the key "PackStarterPack".
    /// </summary>
    public static bool IsPackUnlocked(string gameDataId) { return loadBool("Pack" + gameDataId); }
    public static void SavePackUnlocked(string gameDataId, bool unlocked) { saveBool("Pack" + gameDataId, unlocked); }

    public static string LoadBundleVersion() { return PlayerPrefs.GetString("BundleVersion"); }
    public static void SaveBundleVersion(string version) { PlayerPrefs.SetString("BundleVersion", version); }

    /// <summary>
    /// Pack.OnPackBought adds to this by loading, adding and saving, so nothing here bounds the
    /// total.
    /// </summary>
    public static int LoadCoins() { return PlayerPrefs.GetInt("Coins"); }
    public static void SaveCoins(int coins) { PlayerPrefs.SetInt("Coins", coins); }

    public static int LoadBucks() { return PlayerPrefs.GetInt("Bucks"); }
    public static void SaveBucks(int bucks) { PlayerPrefs.SetInt("Bucks", bucks); }

    public static int LoadImpulses() { return PlayerPrefs.GetInt("Impulses"); }
    public static void SaveImpulses(int impulses) { PlayerPrefs.SetInt("Impulses", impulses); }

    public static int LoadShields() { return PlayerPrefs.GetInt("Shields"); }
    public static void SaveShields(int shields) { PlayerPrefs.SetInt("Shields", shields); }

    public static int LoadMultipliers() { return PlayerPrefs.GetInt("Multipliers"); }
    public static void SaveMultipliers(int multipliers) { PlayerPrefs.SetInt("Multipliers", multipliers); }

    /// <summary>
    /// When unset this is DateTime.MinValue, so any current time is already past it.
    /// </summary>
    public static DateTime LoadNextFreeBoxTime() { return loadDate("NextFreeBoxTime"); }
    public static void SaveNextFreeBoxTime(DateTime time) { saveDate("NextFreeBoxTime", time); }

    /// <summary>The day (UTC) that the count of opened free boxes belongs to.</summary>
    public static DateTime LoadFreeBoxesDay() { return loadDate("FreeBoxesDay"); }
    public static void SaveFreeBoxesDay(DateTime day) { saveDate("FreeBoxesDay", day); }

    /// <summary>
    /// This count belongs to the day stored under FreeBoxesDay.
    /// </summary>
    public static int LoadFreeBoxes() { return PlayerPrefs.GetInt("FreeBoxes"); }
    public static void SaveFreeBoxes(int boxes) { PlayerPrefs.SetInt("FreeBoxes", boxes); }

    public static DateTime LoadOfferStart() { return loadDate("OfferStart"); }
    public static void SaveOfferStart(DateTime start) { saveDate("OfferStart", start); }
}
