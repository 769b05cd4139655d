using System;
using UnityEngine;

/// <summary>
/// The round: a start, a save-me continue and the finish, each raising its event.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instace;
    public static GameController Instance
    {
        get
        {
            return instace;
        }
    }

    public event Action OnPlayerUsedSaveMe = delegate { };
    public event Action OnPlay = delegate { };
    public event Action OnGameFinished = delegate { };

    public bool noAds;

    private void Awake()
    {
        instace = this;
        noAds = GameData.LoadNoAds();
    }

    public bool IsPlaying()
    {
        return GameAttribute.gameAttribute.isPlaying;
    }

    /// <summary>The play button: a round starts.</summary>
    public void Play()
    {
        GameAttribute.gameAttribute.isPlaying = true;
        GameAttribute.gameAttribute.pause = false;
        GameAttribute.gameAttribute.life = 1;
        GUIController.instance.panelIni.SetActive(false);
        OnPlay();
    }

    /// <summary>The race's end: back to the menu, and the tutorial is over.</summary>
    public void FinishGame()
    {
        GameAttribute.gameAttribute.isPlaying = false;
        GameData.SaveTutorial(false);
        GUIController.instance.panelSaveMe.SetActive(false);
        GUIController.instance.panelIni.SetActive(true);
        OnGameFinished();
    }

    /// <summary>The race goes on after a save-me.</summary>
    public void UseSaveMe()
    {
        GameAttribute.gameAttribute.life = 1;
        GameAttribute.gameAttribute.pause = false;
        GUIController.instance.panelSaveMe.SetActive(false);
        OnPlayerUsedSaveMe();
    }

    /// <summary>The save-me offer comes back, as after a failed purchase from it.</summary>
    public void ResetSaveMe()
    {
        GUIController.instance.panelSaveMe.SetActive(true);
    }
}
