// Stand-in for the Unity engine's Component, Transform and MonoBehaviour: not the engine, only what the
// game's scripts call. Messages (Awake, Start, Update, ...) are found by name, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Copy()
        {
            // Fields are copied shallowly, so lists, arrays and references to other components
            // stay shared with the original; Unity copies serialized fields and points references
            // inside the clone at the clone.
            return (Component)MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds no position, rotation, scale, parent or children here, unlike Unity's Transform.
    /// </summary>
    public class Transform : Component
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Component
    {
        class Routine
        {
            public IEnumerator steps;
            public int frame;
            public float time;
        }

        bool awoken;
        internal bool started;
        List<Routine> routines = new List<Routine>();

        /// <summary>
        /// Returns nothing here; Unity's StartCoroutine returns a Coroutine that can be stopped.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Step(new Routine { steps = routine });
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Call(methodName));
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeAfter(methodName, time));
        }

        IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(methodName);
        }

        void Step(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.steps.MoveNext()) return;
            routine.frame = Host.frame + 1;
            routine.time = Time.time + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
            routines.Add(routine);
        }

        internal void StepRoutines()
        {
            foreach (Routine routine in routines.Where(r => r.frame <= Host.frame && r.time <= Time.time).ToList())
            {
                Step(routine);
            }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        /// <summary>Calls the method of that name and argument count, as Unity sends its messages.</summary>
        internal object Call(string methodName, params object[] args)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
                if (method != null)
                {
                    return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                }
            }
            return null;
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.started = false;
            copy.routines = new List<Routine>();
            return copy;
        }
    }
}
