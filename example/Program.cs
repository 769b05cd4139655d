// The example host: plays Unity's part for the main scene on an online Android phone with no store
// payments, no signed-in player and no apps installed. It reads the host's events from standard
// input, one a line, and runs one frame after each:
//   frames N | seconds N            run N frames, or N seconds of frames
//   Object.Method [arg]             press a button or send a native message to the named object
//   key Escape                      release a key (Escape is the back key)
//   background | foreground | focus | quit
//   screen                          print every active object, open dialogs, coins and bucks
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

Application.platform = RuntimePlatform.Android;
Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
Host.RegisterScene(0, MainScene.Build);
SceneManager.LoadScene(0);
ISN_GestureRecognizer.Instance.OnSwipe += direction => Console.WriteLine("> swipe " + direction);

string line;
while (!Application.HasQuit && (line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1] : null;
    Console.WriteLine("> " + line);
    try
    {
        switch (words[0])
        {
            case "": continue;
            case "frames": for (int i = 1; i < int.Parse(arg); i++) Host.RunFrame(); break;
            case "seconds": Host.RunSeconds(float.Parse(arg) - Host.FrameTime); break;
            case "key": Host.ReleaseKey(Enum.Parse<KeyCode>(arg)); break;
            case "background": Host.SendToAll("OnApplicationPause", true); break;
            case "foreground": Host.SendToAll("OnApplicationPause", false); break;
            case "focus": Host.SendToAll("OnApplicationFocus", true); break;
            case "quit": Host.SendToAll("OnApplicationQuit"); return;
            case "screen": PrintScreen(); continue;
            default:
                string[] target = words[0].Split('.', 2);
                GameObject receiver = Host.Objects.LastOrDefault(o => o.activeSelf && o.name == target[0]);
                if (receiver == null || target.Length < 2)
                {
                    Console.WriteLine("  no active object " + target[0] + ", or no method named");
                    continue;
                }
                receiver.SendMessage(target[1], arg);
                break;
        }
        Host.RunFrame();
    }
    catch (Exception e)
    {
        Console.WriteLine(e);
    }
}
if (Application.HasQuit) Console.WriteLine("> the game quit");

static void PrintScreen()
{
    foreach (GameObject o in Host.Objects.Where(o => o.activeSelf))
    {
        UILabel label = o.GetComponent<UILabel>();
        Dialog dialog = o.GetComponent<Dialog>();
        Console.WriteLine("  " + o.name + (label != null ? ": " + label.text : "")
            + (dialog != null ? ": " + dialog.title + " / " + dialog.message + " [" + dialog.yes + "] [" + dialog.no + "]" : ""));
    }
    Console.WriteLine("  coins " + GameData.LoadCoins() + ", bucks " + GameData.LoadBucks());
}
