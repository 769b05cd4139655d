using UnityEngine;

/// <summary>
/// The race's buttons: pause, the suspension while the app is away, and the save-me video.
/// </summary>
public class GUICallbacks : MonoBehaviour
{
    public static GUICallbacks instance;

    private void Awake()
    {
        instance = this;
    }

    public void OnClickGPPause()
    {
        GameAttribute.gameAttribute.pause = true;
        GUIController.instance.panelPause.SetActive(true);
    }

    /// <summary>A running race is paused and marked suspended while the app is away.</summary>
    public void OnClickGPSuspend()
    {
        if (!GameAttribute.gameAttribute.isPlaying)
        {
            return;
        }
        OnClickGPPause();
        GameAttribute.gameAttribute.suspended = true;
    }

    /// <summary>Back from the suspension; the pause panel stays until the player resumes.</summary>
    public void OnClickGPResumeSuspend()
    {
        GameAttribute.gameAttribute.suspended = false;
    }

    public void OnGPSaveMeVideoComplete()
    {
        GameController.Instance.UseSaveMe();
    }
}
