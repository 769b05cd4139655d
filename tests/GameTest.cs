using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AlleTro;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh launch of the game on an online Android phone: every static field of the game
/// and its stand-ins back to its first value, and saved data of its own, cleared.
/// </summary>
public abstract class GameTest
{
    protected const string BuckPack = "com.lc.real.motor.bike.racing.buckpack01";
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
    static readonly List<KeyValuePair<FieldInfo, object>> firstValues = new List<KeyValuePair<FieldInfo, object>>();

    static GameTest()
    {
        Type[] types = typeof(AppEventHandler).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
        foreach (Type type in types.Concat(types.Select(t => t.BaseType).Where(b => b != null && b.IsConstructedGenericType)).Distinct())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                firstValues.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
            }
        }
    }

    protected GameTest()
    {
        File.Delete(prefsFile);
        Reset();
    }

    static void Reset()
    {
        foreach (KeyValuePair<FieldInfo, object> first in firstValues)
        {
            object value = first.Value;
            // A collection that was empty at first starts empty again.
            bool fresh = value != null && !(value is string) && !(value is Delegate) && !value.GetType().IsValueType && value.GetType().GetConstructor(Type.EmptyTypes) != null;
            first.Key.SetValue(null, fresh ? Activator.CreateInstance(value.GetType()) : value);
        }
        PlayerPrefs.FilePath = prefsFile;
        Application.platform = RuntimePlatform.Android;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Host.RegisterScene(0, MainScene.Build);
    }

    /// <summary>Loads the main scene and runs its first frame.</summary>
    protected static void Launch()
    {
        SceneManager.LoadScene(0);
        Host.RunFrame();
    }

    /// <summary>The app is killed and started again, keeping what was saved to disk.</summary>
    protected static void Relaunch()
    {
        Reset();
        Launch();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.RunFrame();
    }

    protected static T Get<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static GameObject Find(string name)
    {
        return Host.Objects.Last(o => o.name == name);
    }

    protected static string Text(string label)
    {
        return Find(label).GetComponent<UILabel>().text;
    }

    /// <summary>The dialog on top, if one is open.</summary>
    protected static Dialog OpenDialog()
    {
        return Host.Objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Dialog>()).LastOrDefault(d => d != null);
    }

    /// <summary>How many menu interstitials the game has shown.</summary>
    protected static int MenuAdsShown()
    {
        return Bridge.AnalyticsEvents.FindAll(e => e == "Ads/Show Static/main-menu").Count;
    }

    protected static string Term(string term)
    {
        return TranslationsManager.Instance.GetTranslationWithFullId(term);
    }
}
