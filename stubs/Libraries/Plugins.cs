// Stand-ins for outside plug-ins that the game names: the REST client and promise namespaces
// (Proyecto26, RSG; the game's own ClientServerManager does the requests), the text typer
// (RedBlueGames.Tools.TextTyper: shows the whole text at once and reports it printed on the next frame), vibration (MoreMountains),
// the safe-area simulator (Crystal), streaming-assets access, the Facebook SDK namespace, and
// the engine's networking, audio-mixer and advertisement modules.
using System;
using UnityEngine;

namespace Proyecto26 { }
namespace RSG { }
namespace Facebook.Unity { }
namespace UnityEngine.Audio { public class AudioMixer : Object { public bool SetFloat(string n, float v) { return true; } } }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.Networking { }

namespace RedBlueGames.Tools.TextTyper
{
    using UnityEngine.UI;
    public class TextTyper : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent PrintCompleted = new UnityEngine.Events.UnityEvent();
        bool typing;
        public void TypeText(string text, float printDelay = -1f)
        {
            var t = GetComponent<Text>();
            if (t != null) t.text = text;
            typing = true;
        }
        void Update() { if (typing) Skip(); }
        public void Skip() { typing = false; PrintCompleted.Invoke(); }
    }
}

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager { public static void AndroidVibrate(long[] pattern) { Debug.Log("Vibrate " + pattern.Length / 2); } }
}

namespace Crystal
{
    public class SafeArea : MonoBehaviour
    {
        public enum SimDevice { None, iPhoneX }
        public static SimDevice Sim = SimDevice.None;
    }
}

public static class BetterStreamingAssets { public static void Initialize() { } }
