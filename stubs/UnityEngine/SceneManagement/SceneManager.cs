// Stand-in for the Unity engine's SceneManager: not the engine. A scene is a builder that the host
// registers for a build index; loading one destroys every object not kept with DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static bool loading;

        public static void LoadScene(int sceneBuildIndex)
        {
            GameObject.live.RemoveAll(o => !o.kept);
            List<GameObject> kept = GameObject.live.ToList();
            loading = true;
            scenes[sceneBuildIndex]();
            loading = false;
            foreach (GameObject o in GameObject.live.Except(kept).Where(o => o.active).ToList())
            {
                foreach (MonoBehaviour behaviour in o.components.OfType<MonoBehaviour>().ToList()) behaviour.Wake();
            }
        }
    }
}
