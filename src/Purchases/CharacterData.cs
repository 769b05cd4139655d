using System;

namespace Purchases
{
    public class CharacterData
    {
        /// <summary>The store product, for a character bought with real money.</summary>
        public string ProductId { get; set; }
        /// <summary>The game-centre achievement, for a character won as a trophy.</summary>
        public string AchievementId { get; set; }
        public CurrencyType Currency { get; set; }

        public bool IsUnlocked
        {
            get { return Currency == CurrencyType.Free || GameData.LoadUnlockSkin(Array.IndexOf(PurchasesManager.Instance.Characters, this)); }
        }
    }
}
