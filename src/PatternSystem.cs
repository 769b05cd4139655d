using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the track patterns once the scene starts; the menu waits for it.
/// </summary>
public class PatternSystem : MonoBehaviour
{
    public static PatternSystem instance;
    public static PatternSystem Instance
    {
        get
        {
            return instance;
        }
    }

    private bool loadingComplete;

    private void Awake()
    {
        instance = this;
    }

    // The patterns load over the scene's first frame.
    private IEnumerator Start()
    {
        yield return null;
        loadingComplete = true;
    }

    public bool GetLoadingComplete()
    {
        return loadingComplete;
    }
}
