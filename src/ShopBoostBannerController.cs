/*
 * Shows one of two shop banners: the starter pack while it is still locked, otherwise the boost
 * pack. When enabled, it fills in their localized prices and item counts. Clicking a banner starts
 * a store purchase and waits for a transaction-finished event, which swaps the banners after a
 * successful starter purchase.
 */
using UnityEngine;
using Purchases;

public class ShopBoostBannerController : MonoBehaviour 
{
	[SerializeField]
	private UILabel starterPackPrice;

	[SerializeField]
	private UILabel boostPackPrice;

	[SerializeField]
	private UILabel starterPackImpulsesAmount;

	[SerializeField]
	private UILabel starterPackShieldsAmount;

	[SerializeField]
	private UILabel starterPackMultipliersAmount;

	[SerializeField]
	private UILabel starterPackCoinsAmount;

	[SerializeField]
	private UILabel starterPackBucksAmount;

	[SerializeField]
	private UILabel boostPackImpulsesAmount;

	[SerializeField]
	private UILabel boostPackShieldsAmount;

	[SerializeField]
	private UILabel boostPackMultipliersAmount;

	[SerializeField]
	private UILabel boostPackCoinsAmount;

	[SerializeField]
	private UILabel boostPackBucksAmount;

	[SerializeField]
	private GameObject starterPack;

	[SerializeField]
	private GameObject boostPack;

	[SerializeField]
	private TimerOfferController starterLimitedOfferController;

	private void OnEnable()
	{
        // Nothing is refreshed until pattern loading completes, so the banners keep whatever state
        // they had before.
        if (PatternSystem.instance != null && PatternSystem.instance.GetLoadingComplete())
        {
            // The two flags are opposites, so exactly one banner is visible.
            starterPack.SetActive(!ShopCharacter.Instance.IsStarterPackUnlocked());
            boostPack.SetActive(ShopCharacter.Instance.IsStarterPackUnlocked());

            setPrices();
            setStarterPackAmounts();
            setBoostPackAmounts();
        }
	}

	private void setPrices()
	{
		// An expired limited offer falls back to the regular shop starter pack id; otherwise the
		// limited offer's id is priced.
		starterPackPrice.text = AlleTro.Bridge.getProductLocalizedPrice(starterLimitedOfferController.OfferHasExpired()? AppEventHandler.PackStarterShopId : AppEventHandler.PackStarterId); 
		boostPackPrice.text = AlleTro.Bridge.getProductLocalizedPrice(AppEventHandler.PackBoostId);
	}

	private void setStarterPackAmounts()
	{
		// The counts always come from the shop starter pack, whichever id is priced or bought.
		Pack starterPackShop = PurchasesManager.Instance.GetPackWithId(AppEventHandler.PackStarterShopId);

		starterPackImpulsesAmount.text = "X"+starterPackShop.ImpulsesAmount;
		starterPackShieldsAmount.text = "X"+starterPackShop.ShieldsAmount;
		starterPackMultipliersAmount.text = "X"+starterPackShop.MultipliersAmount;
		starterPackBucksAmount .text = "X"+starterPackShop.BucksAmount;
		starterPackCoinsAmount.text = "X"+starterPackShop.CoinsAmount;
	}

	private void setBoostPackAmounts()
	{
		Pack boostPack = PurchasesManager.Instance.GetPackWithId(AppEventHandler.PackBoostId);

		boostPackImpulsesAmount.text = "X"+boostPack.ImpulsesAmount;
		boostPackShieldsAmount.text = "X"+boostPack.ShieldsAmount;
		boostPackMultipliersAmount.text ="X"+ boostPack.MultipliersAmount;
		boostPackBucksAmount.text = "X"+boostPack.BucksAmount;
		boostPackCoinsAmount.text = "X"+boostPack.CoinsAmount;
	}

	public void OnStarterPackClicked()
	{
		buyPack(starterLimitedOfferController.OfferHasExpired()? AppEventHandler.PackStarterShopId : AppEventHandler.PackStarterId);
	}

	public void OnBoostPackClicked()
	{
		buyPack(AppEventHandler.PackBoostId);
	}

	private void buyPack(string packId)
	{
		// Clicks made before loading completes are ignored.
		if(PatternSystem.instance.GetLoadingComplete())
		{
			// The handler is subscribed before buying so the result is not missed; it removes
			// itself when called.
			AppEventHandler.Instance.OnTransactionFinished += onTransactionFinished;
			ShopCharacter.instance.buying = true;
			AlleTro.Bridge.buyProduct(packId);
		}
	}

	private void onTransactionFinished(bool succeded)
	{
		// A failed purchase, or a purchase made from the boost banner, leaves the banners
		// unchanged.
		if(succeded && starterPack.activeSelf)
		{
			starterPack.SetActive(false);
			boostPack.SetActive(true);
		}
		AppEventHandler.Instance.OnTransactionFinished -= onTransactionFinished;
	}

}
