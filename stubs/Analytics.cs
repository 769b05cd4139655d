// Stand-ins for the Google Analytics and OneAudience plug-ins: not the plug-ins, only the members the
// game's scripts call. The analytics component is handed to the native bridge, which logs the session.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
}

public class OneAudienceUnity : MonoBehaviour
{
    public bool Started { get; private set; }

    public void init()
    {
        Started = true;
        Debug.Log("OneAudience started");
    }
}
