using UnityEngine;

/// <summary>
/// The main menu's intro animation, which plays for animationLength seconds after the scene starts.
/// </summary>
public class MainMenuSceneController : MonoBehaviour
{
    public static MainMenuSceneController Instance { get; private set; }

    [SerializeField]
    private float animationLength = 2f;

    private float animationStart;

    private void Awake()
    {
        Instance = this;
        animationStart = Time.time;
    }

    public bool IsAnimation()
    {
        return Time.time < animationStart + animationLength;
    }
}
