/*
 * Debug panel actions: shows the current I2 localization language and cycles through the available
 * languages, clears all PlayerPrefs, reloads the scene at build index 0, starts the Mobusi
 * mediation test and toggles the Mobusi banner.
 */
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugController : MonoBehaviour
{
    [SerializeField] UILabel currentLanguageLabel = null;


    private void Start()
    {
        currentLanguageLabel.text = I2.Loc.LocalizationManager.CurrentLanguage;
    }

    public void OpenAdTest()
    {
        MobusiMediation.InitTest("YOUR_MOBUSI_APP_ID");
    }

    public void ResetData()
    {
        PlayerPrefs.DeleteAll();
    }

    public void ChangeLanguage()
    {
        List<string> languages = I2.Loc.LocalizationManager.GetAllLanguages();
        // Steps to the next language and wraps around, so with 3 languages and the current one at
        // index 2, (2 + 1) % 3 = 0 picks the first; a current language not in the list gives
        // IndexOf -1, which also picks index 0.
        int index = (languages.IndexOf(I2.Loc.LocalizationManager.CurrentLanguage) + 1) % languages.Count;

        I2.Loc.LocalizationManager.CurrentLanguage = languages[index];
        currentLanguageLabel.text = I2.Loc.LocalizationManager.CurrentLanguage;
    }

    public void Reload()
    {
        SceneManager.LoadScene(0);
    }

    public void ShowHideBanner()
    {
        // The manager's IsShowed flag decides the direction, so each call flips the banner's
        // visibility.
        if (MobusiBannerAdsManager.Instance.IsShowed)
        {
            MobusiBannerAdsManager.Instance.HideMobusiBannerAd();
        }
        else
        {
            MobusiBannerAdsManager.Instance.ShowMobusiBannerAd();
        }
    }

}
