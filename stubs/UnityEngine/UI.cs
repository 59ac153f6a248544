// Stand-in for the Unity engine's UI, event and event-system modules (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems): elements keep their values, buttons and toggles
// call their listeners; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void RemoveListener(UnityAction a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
        public void RemoveListener(UnityAction<T0> a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 v) { foreach (var l in listeners.ToArray()) l(v); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem currentSystem;
        /// <summary>
        /// Unlike Unity, where current is null until an EventSystem exists, this stub creates a
        /// GameObject with one on first use.
        /// </summary>
        public static EventSystem current { get { return currentSystem ?? (currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>()); } }
        public GameObject currentSelectedGameObject;
        public void SetSelectedGameObject(GameObject g) { currentSelectedGameObject = g; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public readonly CanvasRenderer canvasRenderer = new CanvasRenderer();
        /// <summary>
        /// Sets the alpha at once, unlike Unity, which fades it over the duration; duration and
        /// ignoreTimeScale are ignored here.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public class Image : Graphic
    {
        public Sprite sprite, overrideSprite;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic { public Texture texture; }

    public class Text : Graphic
    {
        string shown = string.Empty;
        /// <summary>The shown text; null shows nothing, as in the engine.</summary>
        public string text { get { return shown; } set { shown = value ?? string.Empty; } }
        public int fontSize;
        /// <summary>
        /// Always 0 in this stub, where Unity measures the laid-out text.
        /// </summary>
        public float preferredHeight { get { return 0; } }
    }

    public class Selectable : Behaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent(), onValueChanged = new SubmitEvent();
        public Graphic placeholder;
        public Text textComponent;
        public int characterLimit;
        /// <summary>
        /// A plain field here: setting it raises no onValueChanged and ignores characterLimit,
        /// unlike Unity's setter.
        /// </summary>
        public string text = string.Empty;
    }

    public class AspectRatioFitter : Behaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode;
        public float aspectRatio = 1f;
    }

    public class RectOffset { public int left, right, top, bottom; }
    public class LayoutGroup : Behaviour { public RectOffset padding = new RectOffset(); }
    public class VerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class HorizontalLayoutGroup : LayoutGroup { public float spacing; }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize, spacing; }
    public class ScrollRect : Behaviour { public RectTransform content; public float verticalNormalizedPosition, horizontalNormalizedPosition; }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}
