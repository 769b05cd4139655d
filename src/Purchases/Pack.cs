namespace Purchases
{
    /// <summary>
    /// A store pack of consumables, bucks and coins. A pack with a GameDataId is owned once bought;
    /// a consumable one can be bought again.
    /// </summary>
    public class Pack
    {
        public string Id { get; set; }
        public bool IsConsumable { get; set; }
        public string GameDataId { get; set; }
        public int ImpulsesAmount { get; set; }
        public int ShieldsAmount { get; set; }
        public int MultipliersAmount { get; set; }
        public int BucksAmount { get; set; }
        public int CoinsAmount { get; set; }

        /// <summary>Gives the pack's contents and owns it; <paramref name="bought"/> tells a new purchase.</summary>
        public void OnPackBought(bool bought)
        {
            GameData.SaveImpulses(GameData.LoadImpulses() + ImpulsesAmount);
            GameData.SaveShields(GameData.LoadShields() + ShieldsAmount);
            GameData.SaveMultipliers(GameData.LoadMultipliers() + MultipliersAmount);
            GameData.SaveBucks(GameData.LoadBucks() + BucksAmount);
            GameData.SaveCoins(GameData.LoadCoins() + CoinsAmount);
            if (!string.IsNullOrEmpty(GameDataId))
            {
                GameData.SavePackUnlocked(GameDataId, true);
            }
            if (bought)
            {
                AppEventHandler.Instance.OnPlayerMadeAPurchase();
            }
        }

        /// <summary>The store still owns it: owned again, its contents long given.</summary>
        public void OnPackRestored()
        {
            GameData.SavePackUnlocked(GameDataId, true);
        }

        public void OnRefund()
        {
            GameData.SavePackUnlocked(GameDataId, false);
        }
    }
}
