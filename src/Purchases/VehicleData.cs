using System;

namespace Purchases
{
    public class VehicleData
    {
        /// <summary>The store product, for a vehicle bought with real money.</summary>
        public string ProductId { get; set; }
        /// <summary>The game-centre achievement, for a vehicle won as a trophy.</summary>
        public string AchievementId { get; set; }
        public CurrencyType Currency { get; set; }

        public bool IsUnlocked
        {
            get { return Currency == CurrencyType.Free || GameData.LoadUnlockCar(Array.IndexOf(PurchasesManager.Instance.Vehicles, this)); }
        }
    }
}
