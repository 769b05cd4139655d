using System;
using UnityEngine;

/// <summary>
/// The shop: coins, selections, the starter pack, the free boxes and the save-me bought with bucks.
/// </summary>
public class ShopCharacter : MonoBehaviour
{
    public static ShopCharacter instance;
    public static ShopCharacter Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>Time.time when the last purchase ended.</summary>
    public float buyingEnd;
    /// <summary>Coins paid by a free-coins video.</summary>
    public int freeCoins = 50;

    [SerializeField]
    private int freeBoxCoins = 100;
    [SerializeField]
    private int freeBoxesPerDay = 3;
    [SerializeField]
    private float freeBoxHours = 4;
    [SerializeField]
    private int saveMePrice = 1;

    private bool isBuying;

    /// <summary>A purchase is under way.</summary>
    public bool buying
    {
        get
        {
            return isBuying;
        }
        set
        {
            if (isBuying && !value)
            {
                buyingEnd = Time.time;
            }
            isBuying = value;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void AddCoins(int amount, string source)
    {
        GameData.SaveCoins(GameData.LoadCoins() + amount);
        AlleTro.Bridge.logEventGoogleAnalytics("Coins", source, amount.ToString(), null);
    }

    public bool IsStarterPackUnlocked()
    {
        return GameData.IsPackUnlocked("StarterPackShop") || GameData.IsPackUnlocked("StarterPack");
    }

    public void SelectCar(int index)
    {
        GameData.SaveSelectedCar(index);
    }

    public void SelectSkin(int index)
    {
        GameData.SaveSelectedSkin(index);
    }

    public bool IsFreeBoxAvailable()
    {
        return !MaxFreeBoxes() && DateTime.UtcNow >= GetNextFreeBoxTime();
    }

    public DateTime GetNextFreeBoxTime()
    {
        return GameData.LoadNextFreeBoxTime();
    }

    /// <summary>The day's count of boxes starts again at midnight UTC.</summary>
    public DateTime GetNextFreeBoxResetTime()
    {
        return DateTime.UtcNow.Date.AddDays(1);
    }

    /// <summary>Today's boxes are used up.</summary>
    public bool MaxFreeBoxes()
    {
        return GameData.LoadFreeBoxesDay() == DateTime.UtcNow.Date && GameData.LoadFreeBoxes() >= freeBoxesPerDay;
    }

    public void UseFreeBox()
    {
        if (!IsFreeBoxAvailable())
        {
            return;
        }
        DateTime today = DateTime.UtcNow.Date;
        GameData.SaveFreeBoxes(GameData.LoadFreeBoxesDay() == today ? GameData.LoadFreeBoxes() + 1 : 1);
        GameData.SaveFreeBoxesDay(today);
        GameData.SaveNextFreeBoxTime(DateTime.UtcNow.AddHours(freeBoxHours));
        AddCoins(freeBoxCoins, "FreeBox");
        GUIController.instance.FreeBox();
    }

    /// <summary>Spends the save-me price in bucks and continues the race.</summary>
    private void DoSaveMe()
    {
        GameData.SaveBucks(GameData.LoadBucks() - saveMePrice);
        GameController.Instance.UseSaveMe();
    }
}
