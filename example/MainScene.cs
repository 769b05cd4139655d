using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The main scene, built in code as the scene file would be: its objects, their components and the
/// serialized fields the scene sets. Art is blank. The example host and the tests load it as build
/// index 0.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
        GameObject app = new GameObject("AppEventHandler");
        app.AddComponent<GoogleAnalyticsV3>();
        app.AddComponent<OneAudienceUnity>();
        app.AddComponent<AppEventHandler>();

        GameObject game = new GameObject("GameController");
        game.AddComponent<GameController>();
        game.AddComponent<GameAttribute>();
        game.AddComponent<PatternSystem>();
        game.AddComponent<ShopCharacter>();
        game.AddComponent<Missions>();
        game.AddComponent<MainMenuSceneController>();
        GameObject sound = new GameObject("SoundManager");
        sound.AddComponent<AudioSource>();
        Set(sound.AddComponent<SoundManager>(), "sounds", new[] { new AudioClip { name = "BuyClick" } });

        GUIController gui = new GameObject("GUIController").AddComponent<GUIController>();
        foreach (FieldInfo panel in typeof(GUIController).GetFields().Where(f => f.FieldType == typeof(GameObject)))
        {
            panel.SetValue(gui, NewObject(char.ToUpper(panel.Name[0]) + panel.Name.Substring(1), panel.Name == "panelIni"));
        }
        string[] networks = { "Facebook", "Twitter", "GooglePlus", "Weibo" };
        Set(gui, "socialButtons", networks.Select(network => NewObject(network, true).AddComponent<UISprite>().gameObject).ToArray());
        Set(gui, "socialRewardLabels", networks.Select(network => Label(network + "Reward")).ToArray());
        Set(gui, "freeBoxButton", NewObject("FreeBox", true));
        Set(gui, "mailButton", NewObject("Mail", true));
        Set(gui, "highScoreLabel", Label("HighScore"));
        GameObject banner = NewObject("BoostBanner", false);
        Set(gui, "boostBanner", banner);
        ShopBoostBannerController shop = banner.AddComponent<ShopBoostBannerController>();
        LabelFields(shop);
        Set(shop, "starterPack", NewObject("StarterPack", true));
        Set(shop, "boostPack", NewObject("BoostPack", false));
        Set(shop, "starterLimitedOfferController", banner.AddComponent<TimerOfferController>());
        new GameObject("GUICallbacks").AddComponent<GUICallbacks>();

        Set(new GameObject("SocialRewardController").AddComponent<SocialRewardController>(), "rewardClaimedParticles", NewObject("RewardParticles", false));
        LabelFields(new GameObject("DebugController").AddComponent<DebugController>());

        Pull pull = new GameObject("Pull").AddComponent<Pull>();
        Set(pull, "prefab", NewObject("PullPrefab", false));
        Set(pull, "pullInitialSize", 3);

        // The gesture recognizer makes its own object, which outlives the scene.
        _ = ISN_GestureRecognizer.Instance;
    }

    static GameObject NewObject(string name, bool active)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(active);
        return gameObject;
    }

    static UILabel Label(string name)
    {
        return new GameObject(name).AddComponent<UILabel>();
    }

    /// <summary>Gives every label field of the behaviour a label named after the field.</summary>
    static void LabelFields(MonoBehaviour behaviour)
    {
        foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(UILabel)))
        {
            field.SetValue(behaviour, Label(field.Name));
        }
    }

    /// <summary>Sets a serialized field, as the engine does when it loads the scene.</summary>
    static void Set(object behaviour, string field, object value)
    {
        behaviour.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, value);
    }
}
