// Stand-in for the Unity engine's Object and GameObject: not the engine, only what the game's scripts
// and the example host call. Objects live in one list; components get their messages by name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { active = original.active };
            foreach (Component component in original.components.Skip(1))
            {
                copy.Add(component.Copy());
            }
            return copy;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            // Inactive objects are searched too, unlike Unity's FindObjectOfType, which skips them
            // by default.
            return GameObject.live.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (value) behaviour.Wake(); else behaviour.Call("OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            // While a scene loads, Awake waits until every object of the scene has its fields.
            if (active && !SceneManager.loading && component is MonoBehaviour behaviour) behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A name that no behaviour has is silently ignored here, while Unity's default SendMessage
        /// logs an error that nothing received it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value == null ? new object[0] : new[] { value });
            }
        }
    }
}
