/*
 * Holds the player's session (token, guest and email flags, ids, name, email) in memory and
 * mirrors it to PlayerPrefs under "_payload_" keys. SetLoggedState fills it from a login response,
 * rejects expired, logged-out or errored responses with a message, then saves it. IsUserPersisted
 * restores it key by key. ResetPersistentUser deletes the keys and clears the token, and can first
 * send a logout request. The bearer header is rebuilt whenever a token is set or loaded and is
 * nulled on reset; IsUserLoggedIn checks only for a non-empty token.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using poco;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameData
{
    /// <summary>
    /// Holds "Authorization: Bearer &lt;token&gt;". It is null until SetLoggedState or a complete
    /// IsUserPersisted run, and null again after reset. buildAuthDict hands out this same
    /// dictionary.
    /// </summary>
    Dictionary<string, string> authTokenHeader;

    public bool IsGuestUser { get; private set; }
    public string AuthToken { get; private set; }
    bool isEmailConfirmed;
    int avatarId;
    int userId;
    public int EnergyDaily { get; private set; }
    public int EnergyPremium { get; private set; }
    public string EmailId { get; private set; }
    string username;

    ConfigBig.RootObject bigConfig;

    public int GetAvatarId() { return avatarId; }
    public int GetUserId() { return userId; }

    public string Username
    {
        get { return username; }
        // Each assignment is written straight to PlayerPrefs, including the assignment made while
        // restoring it.
        set { username = value; PlayerPrefs.SetString("_payload_username", username); }
    }

    public int ChangePAPrice { get; set; }

    public void SetBigConfig(ConfigBig.RootObject big)
    {
        bigConfig = big;

        // The cache version is stored only when present; big.payload.game must exist, or this line
        // throws.
        if (big.payload.game.appCacheVersion != null)
        {
            PlayerPrefs.SetString("_payload_appCacheVersion", big.payload.game.appCacheVersion);
        }
    }

    public ConfigBig.RootObject GetBigConfig()
    {
        return bigConfig;
    }

    public Dictionary<string, string> buildAuthDict()
    {
        return authTokenHeader;
    }

    public void UpdateEnergyInfo(int energyDaily, int energyPremium)
    {
        EnergyDaily = energyDaily;
        EnergyPremium = energyPremium;
        // Needs MenuScreen.instance to exist when energy arrives.
        MenuScreen.instance.UpdatePlayerInfo(energyDaily, energyPremium);
    }

    public bool SetLoggedState(LoginResponse.RootObject lr)
    {
        // Checks run in this order (expired session, server logout, error list), and only the
        // first error is shown; a rejected response changes no field.
        if (lr.session != null && lr.session.expired == true)
        {
            InfoPanel.instance.ShowErrorMessage("Session is expired!!!");
            return false;
        }
        else if (lr.failback != null && lr.failback.logout == true)
        {
            InfoPanel.instance.ShowErrorMessage("Session is logged out!!!");
            return false;
        }
        else if (lr.errors != null && lr.errors.Count > 0)
        {
            InfoPanel.instance.ShowErrorMessage("Error occured while authing!!!\n" + lr.errors[0]);
            return false;
        }

        // lr.payload must be non-null here. A missing user gives userId 0 and a blank, non-guest
        // identity.
        AuthToken = lr.payload.token;
        userId = lr.payload.user != null ? lr.payload.user.id : 0;
        authTokenHeader = new Dictionary<string, string> { { "Authorization", "Bearer " + AuthToken } };

        if (lr.payload.user != null)
        {
            IsGuestUser = lr.payload.user.guest;
            // Only state 1 counts as a confirmed email.
            isEmailConfirmed = (lr.payload.user.state == 1);
            Username = lr.payload.user.username;
            EmailId = lr.payload.user.email;
        }
        else
        {
            IsGuestUser = false;
            isEmailConfirmed = false;
            Username = string.Empty;
            EmailId = string.Empty;
        }

        // If the session or its avatar is missing, avatarId keeps its earlier value rather than
        // being reset.
        if (lr.session != null && lr.session.avatar != null)
        {
            avatarId = lr.session.avatar.id;
        }
        SaveToPersistency();
        return true;
    }

    void SaveToPersistency()
    {
        PlayerPrefs.SetString("_payload_auth_token", AuthToken);
        PlayerPrefs.SetInt("_payload_is_guest", IsGuestUser ? 1 : 0);
        PlayerPrefs.SetInt("_payload_is_email_confirmed", isEmailConfirmed ? 1 : 0);
        PlayerPrefs.SetInt("_payload_avatarId", avatarId);
        PlayerPrefs.SetInt("_payload_getUserId", userId);
        PlayerPrefs.SetString("_payload_username", Username);
        PlayerPrefs.SetString("_payload_email", EmailId);
    }

    public void LoadUserIfPersisted()
    {
        IsUserPersisted();
    }

    public bool IsUserPersisted()
    {
        // Keys are read in save order, and the first missing one returns false. Fields read before
        // that point stay overwritten, and the header is not rebuilt; a missing "_payload_email"
        // still leaves the token and username loaded.
        if (PlayerPrefs.HasKey("_payload_auth_token"))
        {
            AuthToken = PlayerPrefs.GetString("_payload_auth_token");
        }
        else { return false; }

        if (PlayerPrefs.HasKey("_payload_is_guest"))
        {
            IsGuestUser = (PlayerPrefs.GetInt("_payload_is_guest") == 1);
        }
        else { return false; }

        if (PlayerPrefs.HasKey("_payload_is_email_confirmed"))
        {
            isEmailConfirmed = (PlayerPrefs.GetInt("_payload_is_email_confirmed") == 1);
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_avatarId"))
        {
            avatarId = PlayerPrefs.GetInt("_payload_avatarId");
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_getUserId"))
        {
            userId = PlayerPrefs.GetInt("_payload_getUserId");
        }
        else
        {
            return false;
        }

        if (PlayerPrefs.HasKey("_payload_username"))
        {
            Username = PlayerPrefs.GetString("_payload_username");
        }
        else { return false; }

        if (PlayerPrefs.HasKey("_payload_email"))
        {
            EmailId = PlayerPrefs.GetString("_payload_email");
        }
        else { return false; }
        authTokenHeader = new Dictionary<string, string> { { "Authorization", "Bearer " + AuthToken } };
        return true;
    }

    public void ResetPersistentUser(bool notifyServer)
    {
        if (notifyServer)
        {
            // The header dictionary is captured here, so nulling authTokenHeader below does not
            // change what this request sends.
            CSRequestHelper currentRequest = new CSRequestHelper
            {
                Uri = RestApi.getAPI_deleteAuth_Logout(),
                Method = "DELETE",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };

            // The local cleanup below runs right after the send, whatever the server answers.
            ClientServerManager.SendServerCall<string>(currentRequest,
                (response) =>
                {
                    try
                    {
                        poco.BaseRootObject brObj = JsonUtility.FromJson<poco.BaseRootObject>(response);
                        if (brObj.status == "success")
                        {     
                        }
                        else
                        {
                            // Errors are shown without switching to the chapter screen.
                            GameManager.instance.Response_ShowErrors("getAPI_deleteAuth_Logout", brObj, false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A response that cannot be parsed is reported with its request and raw
                        // text.
                        ErrorReporting.Send(currentRequest, response, e.ToString());
                    }
                }, true);
        }//endif (notifyServer)

        

        // Only the token and header are cleared in memory; the guest flag, name, email and ids
        // keep their values, although IsUserLoggedIn now returns false.
        PlayerPrefs.DeleteKey("_payload_auth_token");
        PlayerPrefs.DeleteKey("_payload_is_guest");
        PlayerPrefs.DeleteKey("_payload_is_email_confirmed");
        PlayerPrefs.DeleteKey("_payload_avatarId");
        PlayerPrefs.DeleteKey("_payload_getUserId");
        PlayerPrefs.DeleteKey("_payload_username");
        PlayerPrefs.DeleteKey("_payload_email");

        AuthToken = null;
        authTokenHeader = null;
    }

    public bool IsUserLoggedIn()
    {
        return AuthToken != null && AuthToken.Length > 0;
    }
    public ConfigBig.Theme GetTheme()
    {
        // Throws if SetBigConfig has not run yet.
        return GetBigConfig().payload.game.ui.theme;
    }
}
