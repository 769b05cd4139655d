using I2.Loc;
using UnityEngine;

/// <summary>
/// The missions' progress, saved by GameData.SaveMissionsAttributes, and the texts of the dialogs.
/// </summary>
public class Missions : MonoBehaviour
{
    public static Missions instance;

    public int[] progress = new int[3];

    private void Awake()
    {
        instance = this;
        for (int i = 0; i < progress.Length; i++)
        {
            progress[i] = GameData.LoadMissionProgress(i);
        }
    }

    public LanguageSource GetLanguageSource()
    {
        return LocalizationManager.Sources[0];
    }
}
