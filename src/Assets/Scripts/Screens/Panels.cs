/*
 * The shared panels every screen uses: the loading panel with its splash background, the popup
 * with one or two buttons (button 1 is OK, 0 is cancel), the error info line and the tap hint.
 */
using System;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps each shared panel reachable through a static instance that its Awake sets, so the last one
/// woken wins and the field stays null until that object has first been active. The loading panel
/// shows or hides itself and its splash background. The popup keeps one callback per showing and
/// reports which button closed it. The info panel logs and shows an error text, and the tap hint
/// only shows or hides itself.
/// </summary>
public class LoadingPanel : MonoBehaviour
{
    public static LoadingPanel instance;
    public GameObject splashBackground;

    void Awake()
    {
        instance = this;
    }

    public void EnableDisableObject(bool value, bool showSplashBackground = false)
    {
        gameObject.SetActive(value);
        // Hiding leaves the splash background as it was; it is only set on showing, so the next
        // show with the default false turns it off.
        if (value) EnableSplashBackground(showSplashBackground);
    }

    public void EnableSplashBackground(bool value)
    {
        splashBackground.SetActive(value);
    }

    public bool IsLoading()
    {
        // Reads the panel's own active flag, not whether it is visible through its parents.
        return gameObject.activeSelf;
    }
}

public class PopupScreen : MonoBehaviour
{
    public static PopupScreen instance;
    public Text txtTitle;
    public Text txtBody;
    public GameObject btnCancel;
    Action<int> onClick;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public bool PopupState()
    {
        return gameObject.activeSelf;
    }

    public void DisplayPopupClickEvent(string title, string body, Action<int> callback, bool singleButton = true, bool hideSignupScreen = false)
    {
        txtTitle.text = title ?? string.Empty;
        txtBody.text = body ?? string.Empty;
        // Each showing replaces the callback, so only the latest caller hears which button closed
        // the popup.
        onClick = callback;
        btnCancel.SetActive(!singleButton);
        EnableDisableObject(true);
    }

    /// <summary>OK on a popup opened by a screen calls that screen's PopupCallback, where it has one.</summary>
    public void DisplayPopupClickEvent(string title, string body, MonoBehaviour caller, bool singleButton = true, bool hideSignupScreen = false)
    {
        // Any button but 1 is dropped; on OK the caller's method named PopupCallback is scheduled
        // by name through MonoBehaviour.Invoke with no delay.
        DisplayPopupClickEvent(title, body, (int button) => { if (button == 1) caller.Invoke("PopupCallback", 0f); }, singleButton, hideSignupScreen);
    }

    public void OkClickEvent() { Close(1); }

    public void CancelClickEvent() { Close(0); }

    void Close(int button)
    {
        // The popup hides before the callback runs, so a callback that opens a new popup does not
        // get it hidden again.
        EnableDisableObject(false);
        onClick?.Invoke(button);
    }
}

public class InfoPanel : MonoBehaviour
{
    public static InfoPanel instance;
    public Text txtMessage;

    void Awake()
    {
        instance = this;
    }

    public void ShowErrorMessage(string message)
    {
        // The message is logged as an error and put in the text, but the panel's active state is
        // not changed.
        Debug.LogError(message);
        txtMessage.text = message;
    }
}

public class TapAnimation : MonoBehaviour
{
    public static TapAnimation instance;

    void Awake()
    {
        instance = this;
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }
}
