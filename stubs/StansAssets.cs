// Stand-in for Stan's Assets (the iOS native plug-in): not the plug-in, only the singleton base and
// the swipe directions that the gesture recognizer uses, numbered as the native side sends them.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
    {
        static T instance;

        /// <summary>The one object holding a T, found in the scene or made.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }
}

public enum ISN_SwipeDirection
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3
}
