// The host's part of the engine: it builds what the game's scene would hold (one object per screen
// and manager, each empty serialized UI field given a blank element of its type, the pooled
// prefabs), wakes the objects and starts the game-server stand-in at the address the game is
// pointed at.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Api;
using Assets.Scripts.DressUp;
using Assets.Scripts.GamePlay;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene the game expects and keeps its screens. Main starts the server, then Build
/// fills Screens, and then Get and the host's commands look screens up there by their type.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Build makes one object per type here, in this order, under the canvas and in the Screens
    /// dictionary. A type missing from this list has no object, and Get throws for it.
    /// </summary>
    public static readonly Type[] ScreenTypes =
    {
        typeof(LoadingPanel), typeof(PopupScreen), typeof(InfoPanel), typeof(TapAnimation), typeof(UpdatePopup),
        typeof(TitleScreen), typeof(SplashScreen), typeof(LoginScreen), typeof(AlreadyHaveWelsanoAccount),
        typeof(SignupWelsanoAccount), typeof(RecoverPasswordScreen), typeof(MenuScreen), typeof(PromoteGame),
        typeof(ChapterScreen), typeof(ChapterTitleScreen), typeof(EndOfChapter), typeof(GamePlayScreen), typeof(GamePlayPhoneCall), typeof(GameSceneView),
        typeof(GameSceneWeather), typeof(GamePlayPhoneSMS), typeof(DressUpScreen),
        typeof(DressUpPopupScreen), typeof(DressManager), typeof(SkinChooserUIManager), typeof(FreeApScreen),
        typeof(SettingsScreen), typeof(MyAccountScreen), typeof(LanguageScreen), typeof(SupportScreen),
        typeof(SupportSubScreen), typeof(PicturePageScreen), typeof(OurGamesScreen), typeof(GameOptionsScreen),
        typeof(InAppPurchaseScreen), typeof(GameManager)
    };

    /// <summary>
    /// Components that every holder, element and inner child gets besides its RectTransform, so a
    /// GetComponent for any of these on a blank element finds one.
    /// </summary>
    static readonly Type[] Standard = { typeof(Image), typeof(Button), typeof(AspectRatioFitter), typeof(VerticalLayoutGroup), typeof(GridLayoutGroup), typeof(Animator), typeof(Animation) };
    /// <summary>
    /// Keyed by the exact component type. Build adds one entry per ScreenTypes entry.
    /// </summary>
    public static readonly Dictionary<Type, MonoBehaviour> Screens = new Dictionary<Type, MonoBehaviour>();

    /// <summary>Starts the game-server stand-in on the game's API root.</summary>
    public static GameServerStandIn.GameServer StartServer()
    {
        // Creates the persistent data folder first, because the server keeps its state file in
        // that folder.
        Directory.CreateDirectory(Application.persistentDataPath);
        // The server listens on the game's own API root, so GAME_API_URL redirects both the game
        // and the server. It reads localization from the Resources folder, and the caller disposes
        // of it; Main does this with using.
        return new GameServerStandIn.GameServer(Config.GetConfigGameApiURL(), Path.Combine(Resources.Folder, "Localization"), Path.Combine(Application.persistentDataPath, "server.json"));
    }

    public static void Build()
    {
        // Holds every screen and the tagged panel. It is sized to the screen so children laid out
        // against it get real dimensions.
        var canvas = new GameObject("UICanvas", typeof(RectTransform));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        // Element returns the inner object, so the tag lands on the object named Panel and not on
        // its row or holder.
        Element(typeof(Animation), "Panel", canvas.transform).tag = "Panel"; // the skin chooser finds its panel by tag
        var pool = new GameObject("Pool");
        // The pool is inactive, so the templates kept under it never count as active in the
        // hierarchy.
        pool.SetActive(false);
        // Each template is a blank element carrying the named component, with that component's own
        // serialized fields filled by Element.
        Spawner.Prefabs["SeasonData"] = Element(typeof(DisplaySeason), "SeasonData", pool.transform);
        Spawner.Prefabs["FAQ"] = Element(typeof(DisplayFAQQuestion), "FAQ", pool.transform);
        Spawner.Prefabs["Picture"] = Element(typeof(DisplayPicture), "Picture", pool.transform);
        Spawner.Prefabs["Offer"] = Element(typeof(DisplayOffer), "Offer", pool.transform);
        Spawner.Prefabs["ButtonCloth"] = Element(typeof(ButtonCloth), "ButtonCloth", pool.transform);
        // Image is already among the standard components, so Element adds nothing more and these
        // templates are plain elements.
        foreach (var name in new[] { "InGameAvatarElement", "BodyElement", "ButtonItemCategory" })
            Spawner.Prefabs[name] = Element(typeof(Image), name, pool.transform);
        // A screen field with one of these names gets this shared template instead of a new
        // element. An array field with such a name would get the same object in all eight slots.
        var prefabs = new Dictionary<string, GameObject>
        {
            { "rewardPrefab", Element(typeof(RandomRewardView), "Reward", pool.transform) },
            { "calendarRewardNormalPrefab", Element(typeof(CalendarRewardView), "CalendarReward", pool.transform) },
            { "calendarRewardGrayPrefab", Element(typeof(CalendarRewardView), "CalendarRewardGray", pool.transform) }
        };
        foreach (var type in ScreenTypes)
        {
            var go = new GameObject(type.Name, typeof(RectTransform));
            // Each object is made inactive before its component is added, so in Unity's order its
            // Awake waits until the final activation, after Fill has set its fields.
            go.SetActive(false);
            go.transform.SetParent(canvas.transform);
            // The entry is stored before Fill, so the component is already in Screens while its
            // fields are being made.
            Screens[type] = (MonoBehaviour)go.AddComponent(type);
            Fill(Screens[type], prefabs);
        }
        var play = Get<GamePlayScreen>();
        // The four typers exist only because Fill made elements for them. Each one reports a
        // finished print to the play screen's OnTypeTextCompleted.
        foreach (var typer in new[] { play.textNPCMiddleTextTyper, play.textNarrativeTextTyper, play.mePanelTextTyper, play.mePanelThoughtsTextTyper })
            typer.PrintCompleted.AddListener(play.OnTypeTextCompleted);
        var end = Get<EndOfChapter>(); // the answer images stand apart, as the scene lays them out
        // The two answer images are placed 300 units apart, at x = 150 and x = -150.
        end.likeResultYes.transform.localPosition = new Vector3(150, 0, 0);
        end.likeResultNo.transform.localPosition = new Vector3(-150, 0, 0);
        var dress = Get<DressManager>();
        // This makes twelve buttons, Hair0 to Hair2 and so on, as direct children of the dress
        // manager.
        foreach (var part in new[] { "Hair", "Shorts", "Shirt", "Jacket" }) // the preview's clothing buttons, found by their names
            for (int i = 0; i < 3; i++)
            {
                // Each listener needs its own copy of the index. With i captured directly, every
                // button would call DressUp(3), the value i has after the loop ends.
                int n = i;
                var button = new GameObject(part + i, typeof(RectTransform), typeof(Image), typeof(Button));
                button.transform.SetParent(dress.transform);
                // The n-th button of every part calls DressUp(n), so Hair1 and Shirt1 both call
                // DressUp(1).
                button.GetComponent<Button>().onClick.AddListener(() => dress.DressUp(n));
            }
        // All screens are woken together only after every screen has been built and filled, so no
        // Awake runs against another screen's empty fields.
        foreach (var screen in Screens.Values) screen.gameObject.SetActive(true);
    }

    /// <summary>A blank element of the given type, as a scene's object holds it, with its own fields filled;
    /// it stands in a holder inside a row, as the game reaches up to two levels above an element.</summary>
    static GameObject Element(Type type, string name, Transform parent)
    {
        // The chain is row, then holder, then the element, then a "0" child holding a "0"
        // grandchild. The element itself is returned, with two ancestors above it and two levels
        // below it.
        var row = new GameObject(name + "Row", typeof(RectTransform));
        row.transform.SetParent(parent);
        var holder = new GameObject(name + "Holder", Standard.Prepend(typeof(RectTransform)).ToArray());
        holder.transform.SetParent(row.transform);
        var go = new GameObject(name, Standard.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(holder.transform);
        // The grandchild carries the standard components, while its parent "0" has only an Image.
        // The parent is moved under the element, so element.transform's child 0 has its own child
        // 0.
        var grandChild = new GameObject("0", Standard.Prepend(typeof(RectTransform)).ToArray());
        grandChild.transform.SetParent(new GameObject("0", typeof(RectTransform), typeof(Image)).transform);
        grandChild.transform.parent.SetParent(go.transform);
        // A TextTyper gets a Text on its object before the TextTyper component itself is added.
        if (type == typeof(RedBlueGames.Tools.TextTyper.TextTyper)) go.AddComponent<Text>();
        // Types that the object already carries, such as Image or Button, are not added twice.
        // GameObject and the transform types stand for the object itself.
        if (type != typeof(GameObject) && type != typeof(RectTransform) && type != typeof(Transform) && go.GetComponent(type) == null)
        {
            var component = go.AddComponent(type);
            // Nested fill is done without prefabs, so an element's own fields get fresh elements,
            // and those elements fill theirs in turn. Fields that already hold a value are left as
            // they are.
            if (component is MonoBehaviour behaviour) Fill(behaviour, null);
        }
        return go;
    }

    /// <summary>
    /// Fills each instance field that is public or marked SerializeField and still null. It walks
    /// the declared fields from the concrete type up to, but not including, MonoBehaviour.
    /// </summary>
    static void Fill(MonoBehaviour target, Dictionary<string, GameObject> prefabs)
    {
        for (var t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Fields that are read-only, already set or not serialized are skipped, so values
                // set in field initializers or Awake survive.
                if (f.IsInitOnly || f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                // For an array field, what is made is the element type, once per slot.
                Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                Func<int, object> make = null;
                if (prefabs != null && prefabs.TryGetValue(f.Name, out var prefab)) make = i => prefab;
                else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                    make = i => { var go = Element(type, f.Name + (f.FieldType.IsArray ? i.ToString() : string.Empty), target.transform); return type == typeof(GameObject) ? go : (object)go.GetComponent(type); };
                else if (type == typeof(Sprite)) make = i => new Sprite { name = f.Name + (f.FieldType.IsArray ? i.ToString() : string.Empty), texture = new Texture2D(1, 1) };
                // Other field types, such as strings, numbers and lists, are left as the type
                // declares them.
                if (make == null) continue;
                if (!f.FieldType.IsArray) { f.SetValue(target, make(0)); continue; }
                // Every array field is given exactly eight elements.
                var array = Array.CreateInstance(type, 8);
                for (int i = 0; i < 8; i++) array.SetValue(make(i), i);
                f.SetValue(target, array);
            }
    }

    /// <summary>
    /// The cast is exact. A type not listed in ScreenTypes throws KeyNotFoundException.
    /// </summary>
    public static T Get<T>() where T : MonoBehaviour { return (T)Screens[typeof(T)]; }
}
