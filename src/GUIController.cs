using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu's screens: which panel shows, the social buttons and reward labels, the free-box and
/// mail buttons, the best score and the shop's boost banner.
/// </summary>
public class GUIController : MonoBehaviour
{
    public static GUIController instance;
    public static GUIController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>The keys of the social buttons and labels, in the order of the arrays below.</summary>
    private static readonly string[] socialNetworks = { "Facebook", "Twitter", "GooglePlus", "Weibo" };

    public GameObject panelIni;
    public GameObject panelNews;
    public GameObject panelReward;
    public GameObject panelRateMe;
    public GameObject panelPause;
    public GameObject panelConsumibles;
    public GameObject panelSaveMe;
    public GameObject panelPremium;
    public GameObject panelResuming;

    [SerializeField]
    private GameObject[] socialButtons;
    [SerializeField]
    private UILabel[] socialRewardLabels;
    [SerializeField]
    private GameObject freeBoxButton;
    [SerializeField]
    private GameObject mailButton;
    [SerializeField]
    private GameObject boostBanner;
    [SerializeField]
    private UILabel highScoreLabel;

    private void Awake()
    {
        instance = this;
    }

    public bool IsPanelIni() { return panelIni.activeSelf; }
    public bool IsPanelNews() { return panelNews.activeSelf; }
    public bool IsPanelReward() { return panelReward.activeSelf; }
    public bool IsPanelRateMe() { return panelRateMe.activeSelf; }
    public bool IsPanelPause() { return panelPause.activeSelf; }
    public bool IsPanelConsumibles() { return panelConsumibles.activeSelf; }
    public bool IsPanelSaveMe() { return panelSaveMe.activeSelf; }
    public bool PlayerIsOnPremiunScreen() { return panelPremium.activeSelf; }
    public bool IsResuming() { return panelResuming.activeSelf; }

    public Dictionary<string, GameObject> GetSocialButtons()
    {
        return byNetwork(socialButtons);
    }

    public Dictionary<string, UILabel> GetSocialRewardLabels()
    {
        return byNetwork(socialRewardLabels);
    }

    private static Dictionary<string, T> byNetwork<T>(T[] items)
    {
        Dictionary<string, T> dictionary = new Dictionary<string, T>();
        for (int i = 0; i < socialNetworks.Length; i++)
        {
            dictionary.Add(socialNetworks[i], items[i]);
        }
        return dictionary;
    }

    /// <summary>The free-box button shows only while a box is available.</summary>
    public void FreeBox()
    {
        freeBoxButton.SetActive(ShopCharacter.Instance.IsFreeBoxAvailable());
    }

    /// <summary>Shows the boost banner anew, so that it refreshes.</summary>
    public void ShowBanner()
    {
        boostBanner.SetActive(false);
        boostBanner.SetActive(true);
    }

    public void SetHighScore(int score)
    {
        highScoreLabel.text = score.ToString();
    }

    public void DisableMailBtt()
    {
        mailButton.SetActive(false);
    }

    public void EnableMailBtt()
    {
        mailButton.SetActive(true);
    }
}
