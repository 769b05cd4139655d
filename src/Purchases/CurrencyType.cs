namespace Purchases
{
    /// <summary>How a vehicle or character is unlocked.</summary>
    public enum CurrencyType
    {
        Free,
        Coins,
        RealMoney,
        TrophyAchievement
    }
}
