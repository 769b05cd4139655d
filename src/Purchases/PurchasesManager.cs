/*
 * A single catalogue is created on first use and shared. The positions of Vehicles and Characters
 * are the indexes of GameData's UnlockCar and UnlockSkin keys, so reordering either array changes
 * which saved flag each entry reads. The unlock methods write the flag, then go through the shared
 * unlocked helper, which may report a purchase to AppEventHandler and may flush PlayerPrefs. The
 * refund methods only clear a flag, with no report and no flush. BuyNoAds and RefundNoAds also
 * change GameController's live flag, so they need GameController to have run Awake.
 */
using System;

namespace Purchases
{
    /// <summary>
    /// The store catalogue: vehicles, characters and packs, and what buying, restoring or refunding
    /// one of them does to the saved data.
    /// </summary>
    public class PurchasesManager
    {
        private static PurchasesManager instance;
        public static PurchasesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PurchasesManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Each entry's position is its saved index. The Free entry reads as unlocked whatever its
        /// flag holds.
        /// </summary>
        public VehicleData[] Vehicles =
        {
            new VehicleData { Currency = CurrencyType.Free },
            new VehicleData { Currency = CurrencyType.Coins },
            new VehicleData { Currency = CurrencyType.RealMoney, ProductId = "com.lc.real.motor.bike.racing.vehicle03" },
            new VehicleData { Currency = CurrencyType.TrophyAchievement, AchievementId = "achievement_vehicle04" }
        };

        public CharacterData[] Characters =
        {
            new CharacterData { Currency = CurrencyType.Free },
            new CharacterData { Currency = CurrencyType.Coins },
            new CharacterData { Currency = CurrencyType.RealMoney, ProductId = "com.lc.real.motor.bike.racing.character03" },
            new CharacterData { Currency = CurrencyType.TrophyAchievement, AchievementId = "achievement_character04" }
        };

        // The shop's starter pack and the limited offer's are one pack under two products; each is
        // owned under its own id, and either unlocks the starter pack.
        public Pack[] Packs =
        {
            new Pack { Id = AppEventHandler.PackStarterShopId, GameDataId = "StarterPackShop", ImpulsesAmount = 3, ShieldsAmount = 3, MultipliersAmount = 3, BucksAmount = 5, CoinsAmount = 2000 },
            new Pack { Id = AppEventHandler.PackStarterId, GameDataId = "StarterPack", ImpulsesAmount = 3, ShieldsAmount = 3, MultipliersAmount = 3, BucksAmount = 5, CoinsAmount = 2000 },
            new Pack { Id = AppEventHandler.PackBoostId, IsConsumable = true, ImpulsesAmount = 5, ShieldsAmount = 5, MultipliersAmount = 5, BucksAmount = 10, CoinsAmount = 5000 }
        };

        /// <summary>
        /// GetPackWithId does not search CoinPacks or BuckPacks.
        /// </summary>
        public Pack[] CoinPacks =
        {
            new Pack { Id = "com.lc.real.motor.bike.racing.coinpack01", IsConsumable = true, CoinsAmount = 10000 }
        };

        public Pack[] BuckPacks =
        {
            new Pack { Id = "com.lc.real.motor.bike.racing.buckpack01", IsConsumable = true, BucksAmount = 10 }
        };

        public Pack GetPackWithId(string packId)
        {
            // Returns null when no pack in Packs has this id, which includes every coin and buck
            // pack id.
            return Array.Find(Packs, pack => pack.Id == packId);
        }

        public int GetVehicleIndex(string productId)
        {
            // Returns -1 when no vehicle matches. Entries without a product have a null ProductId,
            // so passing null matches index 0.
            return Array.FindIndex(Vehicles, vehicle => vehicle.ProductId == productId);
        }

        public int GetCharacterIndex(string productId)
        {
            // Returns -1 when nothing matches. A null productId matches the first entry, which has
            // no ProductId.
            return Array.FindIndex(Characters, character => character.ProductId == productId);
        }

        /// <summary>
        /// Unlocks a vehicle: <paramref name="bought"/> for a new purchase, <paramref name="save"/> to
        /// write it out at once (a restore is written with the next save).
        /// </summary>
        public void UnlockVehicle(int index, bool bought, bool save)
        {
            GameData.SaveUnlockCar(index, true);
            unlocked(bought, save);
        }

        public void UnlockCharacter(int index, bool bought, bool save)
        {
            GameData.SaveUnlockSkin(index, true);
            unlocked(bought, save);
        }

        /// <summary>
        /// The purchase is reported before the flush. A restore passes bought as false, so nothing
        /// is reported for it.
        /// </summary>
        private void unlocked(bool bought, bool save)
        {
            if (bought)
            {
                AppEventHandler.Instance.OnPlayerMadeAPurchase();
            }
            if (save)
            {
                GameData.SaveToDisk();
            }
        }

        public void RefundVehicle(int index)
        {
            // Only the flag is cleared, and nothing is flushed here. The separate UnlockCarBox key
            // stays as it was.
            GameData.SaveUnlockCar(index, false);
        }

        public void RefundCharacter(int index)
        {
            GameData.SaveUnlockSkin(index, false);
        }

        public void BuyCoinsx2()
        {
            GameData.SaveCoinsx2(true);
        }

        public void RefundCoinsx2()
        {
            GameData.SaveCoinsx2(false);
        }

        public void BuyNoAds()
        {
            GameData.SaveNoAds(true);
            // GameController loads noAds only in Awake, so the running game would not see the
            // change without this line.
            GameController.Instance.noAds = true;
        }

        public void RefundNoAds()
        {
            GameData.SaveNoAds(false);
            GameController.Instance.noAds = false;
        }
    }
}
