/// <summary>
/// The app's plain settings: the running version and the game centre's leaderboard.
/// </summary>
public class AppEventHandlerData
{
    private static AppEventHandlerData instance;
    public static AppEventHandlerData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AppEventHandlerData();
            }
            return instance;
        }
    }

    public string BundleVersion = "1.2";
    public string LeaderboardId = "leaderboard_best_score";
}
