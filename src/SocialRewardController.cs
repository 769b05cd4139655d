using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Profile;
using I2.Loc;

/// <summary>
/// Gives coinsReward coins once per social network for opening its page. Claims are saved in
/// GameData, and a claimed network's button stays hidden.
/// </summary>
public class SocialRewardController : MonoBehaviour 
{
	[SerializeField]
	private GameObject rewardClaimedParticles;
	
	/// <summary>
	/// Keyed by "Facebook", "Twitter", "GooglePlus" and "Weibo". The GUIController dictionaries
	/// must use the same keys, or lookups throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, SocialNetworkInfo> socialNetworkDictionary;
	private Dictionary<string,UILabel> socialNetworkLabelRewards;
	private Dictionary<string,GameObject> socialNetworkButtons;
	
	[SerializeField]
	private int coinsReward = 200;

	private static string facebookPackageId = "com.facebook.katana";
	private static string twitterPackageId	="com.twitter.android";
	private static string googlePlusPackageId="com.google.android.apps.plus";
	// Use this for initialization
	void Start () 
	{
		Debug.Log("SOCIAL NETWORK ENABLED: ejecución del Start");
		rewardClaimedParticles.SetActive(false);
		// The dictionary and the GUI references must exist before enableSocialNetworksButtons
		// runs, because it reads both.
		initSocialNetworkDictionary();
		getGuiObjectsReferences();
		enableSocialNetworksButtons();
	}

	/// <summary>
	/// Enables the social network buttons whose reward hasn't been claimed yet
	/// </summary>
	private void enableSocialNetworksButtons()
	{
		// The listener is in place before initGuiFor sends any CheckIsPackageInstalled request, so
		// every reply has a handler.
		AlleTro.Bridge.addEventListener("PACKAGE_INSTALLED");
		
		AlleTro.Bridge.OnPackageInstalled += checkPackageInstalled;
		// Outside Chinese, Weibo is always hidden. Only on Android do the other buttons get labels
		// and claim-based visibility. Elsewhere only GooglePlus is hidden, and Facebook and
		// Twitter keep their scene state.
		if (!CheckIfChinese()) 
		{
			Debug.Log("SOCIAL NETWORK ENABLED: enable social network buttons check if chinese false");
			socialNetworkButtons["Weibo"].SetActive (false);
			foreach(string socialNetworkName in socialNetworkDictionary.Keys)
			{
				if(socialNetworkName != "Weibo")
				{
					if (Application.platform != RuntimePlatform.Android) 
					{
						if (socialNetworkName == "GooglePlus") 
						{
							socialNetworkButtons ["GooglePlus"].SetActive (false);
						}
					} 
					else 
					{
						initGuiFor(socialNetworkName);
					}
				}
			}
		} 
		else 
		{
			Debug.Log ("SOCIAL NETWORK ENABLED: enable social network buttongs check if chinese true");
			SetChineseButtons ();
		}
	}

	/// <summary>
	/// Checks if chinese language is selected or not
	/// </summary>
	/// <returns><c>true</c>, if chinese was checked, <c>false</c> otherwise.</returns>
	private bool CheckIfChinese()
	{
		if (LocalizationManager.CurrentLanguage == "Chinese (Simplified)" || LocalizationManager.CurrentLanguage == "Chinese (Traditional)") {
			Debug.Log ("SOCIAL NETWORK ENABLED: chinese ok");
			return true;
		} else {
			Debug.Log ("SOCIAL NETWORK ENABLED: chinese not ok");
			return false;
		}
	}

	/// <summary>
	/// Sets the buttons of social networks for chinese users, that means not show on facebook and twitter and enable weibo
	/// </summary>
	private void SetChineseButtons()
	{
		// Both Chinese variants use the Android layouts on every platform. These layouts never set
		// reward labels or request package checks. A claimed button is left as it is, not
		// deactivated, so it keeps its scene state.
		switch (LocalizationManager.CurrentLanguage) 
		{
		case "Chinese (Simplified)":
				SetChineseSimpleAndroid ();
				break;
		case "Chinese (Traditional)":
				SetChineseTraditionalAndroid ();
				break;
		}
	}

	/// <summary>
	/// Sets the chinese simple (idioms) buttons on a IOS device.
	/// </summary>
	private void SetChineseSimpleIOS()
	{
		GameObject weibo = socialNetworkButtons["Weibo"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo")) 
		{
			weibo.SetActive (true);
		}
		socialNetworkButtons ["GooglePlus"].SetActive (false);
		socialNetworkButtons ["Facebook"].SetActive (false);
		socialNetworkButtons ["Twitter"].SetActive (false);

		weibo.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
	}

	/// <summary>
	/// Sets the chinese simple (idioms) buttons on a Android device.
	/// </summary>
	private void SetChineseSimpleAndroid()
	{
		GameObject weibo = socialNetworkButtons["Weibo"];
		GameObject googlePlus = socialNetworkButtons["GooglePlus"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo")) 
		{
			weibo.SetActive (true);
		}
		socialNetworkButtons ["Facebook"].SetActive (false);
		if (!GameData.IsSocialNetworkRewardClaimed ("GooglePlus")) 
		{
			googlePlus.SetActive (true);
		}
		socialNetworkButtons["Twitter"].SetActive(false);
		
		// Both anchors are relative to the target's right edge, so -193 to -45 gives a column 148
		// px wide.
		weibo.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
		
		// Google+ hangs under Weibo. Its top is 228 px below Weibo's top and its bottom 423 px
		// below, so it is 195 px tall.
		googlePlus.GetComponent<UISprite> ().topAnchor.target = weibo.transform;
		googlePlus.GetComponent<UISprite> ().bottomAnchor.target = weibo.transform;
		googlePlus.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		googlePlus.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
		googlePlus.GetComponent<UISprite> ().topAnchor.Set (1.0f, -228.0f);
		googlePlus.GetComponent<UISprite> ().bottomAnchor.Set(1.0f,-423.0f);
	}

	/// <summary>
	/// Sets the chinese traditional (characters) buttons on a IOS device.
	/// </summary>
	private void SetChineseTraditionalIOS()
	{
		GameObject weibo = socialNetworkButtons["Weibo"];
		GameObject facebook = socialNetworkButtons["Facebook"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo")) 
		{
			weibo.SetActive (true);
		}
		socialNetworkButtons ["GooglePlus"].SetActive (false);
		if (!GameData.IsSocialNetworkRewardClaimed ("Facebook")) 
		{
			facebook.SetActive (true);
		}
		socialNetworkButtons["Twitter"].SetActive(false);
		
		weibo.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
		
		facebook.GetComponent<UISprite> ().topAnchor.target = weibo.transform;
		facebook.GetComponent<UISprite> ().bottomAnchor.target = weibo.transform;
		facebook.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		facebook.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
		facebook.GetComponent<UISprite> ().topAnchor.Set (1.0f, -228.0f);
		facebook.GetComponent<UISprite> ().bottomAnchor.Set(1.0f,-423.0f);
	}

	/// <summary>
	/// Sets the chinese traditional (characters) buttons on a ANDROID device.
	/// </summary>
	private void SetChineseTraditionalAndroid()
	{
		GameObject weibo = socialNetworkButtons["Weibo"];
		GameObject facebook = socialNetworkButtons["Facebook"];
		GameObject googlePlus = socialNetworkButtons["GooglePlus"];
		if (!GameData.IsSocialNetworkRewardClaimed ("Weibo")) 
		{
			weibo.SetActive (true);
		}
		if (!GameData.IsSocialNetworkRewardClaimed ("GooglePlus")) 
		{
			googlePlus.SetActive (true);
		}
		if (!GameData.IsSocialNetworkRewardClaimed ("Facebook")) 
		{
			facebook.SetActive (true);
		}
		socialNetworkButtons ["Twitter"].SetActive (false);

		weibo.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		weibo.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);

		googlePlus.GetComponent<UISprite> ().topAnchor.target = weibo.transform;
		googlePlus.GetComponent<UISprite> ().bottomAnchor.target = weibo.transform;
		googlePlus.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		googlePlus.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
		googlePlus.GetComponent<UISprite> ().topAnchor.Set (1.0f, -228.0f);
		googlePlus.GetComponent<UISprite> ().bottomAnchor.Set(1.0f,-423.0f);

		// Facebook chains under Google+, giving the order Weibo, Google+, Facebook, each starting
		// 228 px below the previous one's top.
		facebook.GetComponent<UISprite> ().topAnchor.target = googlePlus.transform;
		facebook.GetComponent<UISprite> ().bottomAnchor.target = googlePlus.transform;
		facebook.GetComponent<UISprite> ().leftAnchor.Set (1.0f, -193.0f);
		facebook.GetComponent<UISprite> ().rightAnchor.Set (1.0f, -45.0f);
		facebook.GetComponent<UISprite> ().topAnchor.Set (1.0f, -228.0f);
		facebook.GetComponent<UISprite> ().bottomAnchor.Set(1.0f,-423.0f);

	}

	/// <summary>
	/// Notifies the social network info whose package is reported as installed
	/// </summary>
	/// <param name="packageId">Package identifier.</param>
	/// <param name="result">If set to <c>true</c> the package is installed.</param>
	private void checkPackageInstalled(string packageId, bool result)
	{
        foreach (string socialName in socialNetworkDictionary.Keys) 
		{
			// A false result changes nothing, and every entry with a matching id is notified.
			if(socialNetworkDictionary[socialName].PackageId == packageId && result)
			{
				socialNetworkDictionary[socialName].PackageIsInstalled();
			}
		}
	}
	/// <summary>
	/// Disable a button of the social network specified and claim the reward for it
	/// </summary>
	/// <param name="socialNetworkName">Social network name.</param>
	private void disableButtonOf(string socialNetworkName)
	{
		// Saved at once so the reward is not offered again after a restart.
		socialNetworkButtons[socialNetworkName].SetActive(false);
		GameData.SocialNetworkRewardClaimed(socialNetworkName, true);
		GameData.SaveToDisk();
	}
	/// <summary>
	/// Raises the facebook button clicked event.
	/// </summary>
	public void OnClickFacebookButton()
	{
		onClickSocialNetwork("Facebook");
	}

	/// <summary>
	/// Raises the twitter button clicked event.
	/// </summary>
	public void OnClickTwitterButton()
	{
		onClickSocialNetwork("Twitter");
	}

	/// <summary>
	/// Raises the google button clicked event.
	/// </summary>
	public void OnClickGoogleButton()
	{
		onClickSocialNetwork("GooglePlus");
	}

	/// <summary>
	/// Raises the weibo button clicked event.
	/// </summary>
	public void OnClickWeiboButton()
	{
		onClickSocialNetwork("Weibo");
	}

	/// <summary>
	/// On click social network button, open url on default browser.
	/// </summary>
	/// <param name="socialNetworkName">Social network name.</param>
	private void onClickSocialNetwork(string socialNetworkName)
	{
		Debug.Log(socialNetworkDictionary[socialNetworkName].Url);
		// The page opens even when offline, but the claim only happens when a network route
		// exists.
		AlleTro.Bridge.openUrl(socialNetworkDictionary[socialNetworkName].Url);
		
		if(deviceHasInternetConnection)
		{
			// The claim is saved now, but coins are added only when the app next becomes active,
			// normally when the player comes back from the page.
			disableButtonOf(socialNetworkName);
			// Hidden so the particles start again when the reward dialog closes.
			rewardClaimedParticles.SetActive(false);
			AppEventHandler.Instance.OnApplicationDidBecameActive += onPlayerReturnedFromSocialNetwork;
		}
	}
	/// <summary>
	/// Raises the player returned from social network event.
	/// </summary>
	private void onPlayerReturnedFromSocialNetwork()
	{
		TranslationsManager translations = TranslationsManager.Instance;
		Dialog.Create(translations.GetTranslationWithFullId("TEXTOS/SOCIAL_REWARD_TITLE"),translations.GetTranslationWithFullId("TEXTOS/SOCIAL_REWARD_THANKS"),translations.GetTranslationWithFullId("TEXTOS/SOCIAL_REWARD_CLAIM_BUTTON"),string.Empty).OnComplete += onSocialRewardClaimed;
		// Removed on the first call so one click pays once. Coins are added straight away, not on
		// the dialog button; onSocialRewardClaimed only plays the effects.
		AppEventHandler.Instance.OnApplicationDidBecameActive -= onPlayerReturnedFromSocialNetwork;
		ShopCharacter.instance.AddCoins(coinsReward,"SocialReward");
	}
	/// <summary>
	/// Raises the social reward claimed event.
	/// </summary>
	/// <param name="dialogAccepted">If set to <c>true</c> dialog accepted.</param>
	private void onSocialRewardClaimed(bool dialogAccepted)
	{
		SoundManager.Instance.Play("BuyClick");
		rewardClaimedParticles.SetActive(true);
	}
	/// <summary>
	/// Check if the device have an internet connection.
	/// </summary>
	/// <value><c>true</c> if device has internet connection; otherwise, <c>false</c>.</value>
	private bool deviceHasInternetConnection
	{
		get
		{
			// Only reports whether a network route exists, not whether the internet is actually
			// reachable.
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
	/// <summary>
	/// Gets the gui objects references from the gui controller of the scene.
	/// </summary>
	private void getGuiObjectsReferences()
	{
		socialNetworkButtons = GUIController.instance.GetSocialButtons();
		socialNetworkLabelRewards = GUIController.instance.GetSocialRewardLabels();
	}
	
	/// <summary>
	/// Initialize the gui buttons for the social network name passed based on the data of the dictionary.
	/// </summary>
	/// <param name="socialNetworkName">Social network name.</param>
	private void initGuiFor(string socialNetworkName)
	{
		// A claimed network's button is hidden and its label is left as it is. An unclaimed one
		// shows the reward amount and asks whether its package is installed.
		bool rewardClaimed = GameData.IsSocialNetworkRewardClaimed(socialNetworkName);
		if(!rewardClaimed)
		{
			socialNetworkLabelRewards[socialNetworkName].text = coinsReward.ToString();
			AlleTro.Bridge.CheckIsPackageInstalled(socialNetworkDictionary[socialNetworkName].PackageName);
		}

		Debug.Log ("SOCIAL NETWORK ENABLED: " + socialNetworkButtons [socialNetworkName] + " Is active: " + !rewardClaimed);
		socialNetworkButtons[socialNetworkName].SetActive(!rewardClaimed);
	}
	/// <summary>
	/// Initializes the social network dictionary with the urls for the social networks and the information
	/// about their packages for each platforms.
	/// </summary>
	private void initSocialNetworkDictionary()
	{
		socialNetworkDictionary = new Dictionary<string, SocialNetworkInfo>();
		string pageId = "fb://facewebmodal/f?href=https://www.facebook.com/ExampleStudioGames";
		socialNetworkDictionary.Add("Facebook", new SocialNetworkInfo("https://www.facebook.com/ExampleStudioGames", facebookPackageId, "com.facebook.katana", pageId));
		socialNetworkDictionary.Add("Twitter", new SocialNetworkInfo("https://twitter.com/examplestudio", twitterPackageId, "com.twitter.android", "twitter://user?user_id=100000001")) ;
		
		socialNetworkDictionary.Add("GooglePlus", new SocialNetworkInfo("https://plus.google.com/+ExampleStudioGames/posts", googlePlusPackageId, "com.google.android.apps.plus", "https://plus.google.com/+ExampleStudioGames/posts"));

		socialNetworkDictionary.Add("Weibo",new SocialNetworkInfo("http://www.weibo.com/p/1000000000000001/home?from=page_100505&mod=TAB&is_all=1#place", string.Empty, string.Empty, "http://www.weibo.com/p/1000000000000001/home?from=page_100505&mod=TAB&is_all=1#place"));
	}
}
