using UnityEngine;

/// <summary>
/// The state of the race.
/// </summary>
public class GameAttribute : MonoBehaviour
{
    public static GameAttribute gameAttribute;

    public bool isPlaying;
    public bool pause;
    public bool suspended;
    public int life = 1;

    private void Awake()
    {
        gameAttribute = this;
    }
}
