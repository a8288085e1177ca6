/*
 * Wraps the Facebook Unity SDK for login, first-name lookup, profile picture download and link
 * sharing, and hands the results to GameManager and its screen manager. Login and share can be
 * requested before the SDK is ready. In that case InitCallback continues the work: it logs in when
 * the "Login" PlayerPrefs entry is empty, and it shares when Share has set isShare. A successful
 * login stores FBID, calls StartFetchingData, then asks the Graph API for first_name.
 * DownloadPicture calls StopFetchingData once its request ends.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using gartaren.eleven.ludo;

public class FacebookManager : MonoBehaviour {

    public GameManager GM;

    public string FBID;
    public string GUESTID;
    public string NAME;
    public Image DownloadImage;
    public GameObject FacebookLogin_Settings;

    /// <summary>
    /// Set by Share when the SDK is not yet initialized, so that InitCallback performs the share
    /// after init completes.
    /// </summary>
    bool isShare;
    void Awake() {
    }

    public void CallFBInit() {
        if (!FB.IsInitialized) {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity,null);
        }
    }

    private void InitCallback() {
        if (FB.IsInitialized) {
            // Signal an app activation App Event
            FB.ActivateApp();
            // PlayerPrefs.GetString returns an empty string for a missing key, so a login prompt
            // is shown automatically when no "Login" value has been stored.
            if(PlayerPrefs.GetString("Login") == string.Empty) {
                OnFBLogin();
            }
            Debug.Log("Initcallback called");
            if (isShare) {
                Debug.Log("IsShare called");
                Uri picture = new Uri("https://ludo-games.example/games/Ultimate_Ludo/ParchisiStarsTitle.png");   
                Uri link = new Uri("https://fb.me/your-app-link");
                FB.ShareLink(link, "Parchisi Live", "Hey, want to join me playing this game?", picture,null);
            }   
        }
        else {
            Debug.Log("Failed to initialize Facebook SDK");

        }
    }

    /// <summary>
    /// The SDK calls this when its own UI hides or reveals the game. A timeScale of 0 freezes
    /// time-scaled updates, and 1 restores them.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// When the SDK is not initialized this only starts init. Login then follows only through
    /// InitCallback's "Login" preference check.
    /// </summary>
    public void OnFBLogin() {
        if(FB.IsInitialized) {
            var permissions = new List<string>() { "public_profile", "email", "user_friends", "user_location"};
            FB.LogInWithReadPermissions(permissions, AuthCallback);
        }
        else {
            FB.Init(InitCallback, OnHideUnity, null);
        }
    }

    private void AuthCallback(ILoginResult result) {
        // Checks FB.IsLoggedIn rather than the result object, so a cancelled or failed login
        // simply does nothing.
        if (FB.IsLoggedIn) {
            // AccessToken class will have session details
            var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            FBID = aToken.UserId;
            GM._screenManager.StartFetchingData();

              // Requests only the first_name field for the logged-in user, and DisplayUsername
              // receives the response.
              FB.API("?fields=first_name&id=" + FBID, Facebook.Unity.HttpMethod.GET, DisplayUsername, null);
        }
    }

    private void DisplayUsername(IResult result) {
        //If no error
        if (result.Error == null) {
            NAME = result.ResultDictionary["first_name"].ToString();              GM.FacebookSuccessfulCallback(FBID, NAME);
        }
        else {
            Debug.Log("Error : " + result.Error);
        }
    }

    /// <summary>
    /// GetResponse blocks the calling thread until the Graph endpoint answers. ResponseUri is the
    /// final address after redirects, which is returned as the picture URL. Any failure returns an
    /// empty string, and the response is closed either way.
    /// </summary>
    public static string GetPictureUrl(string faceBookId) {

        WebResponse response = null;
        string pictureUrl = string.Empty;

        try {
            var request =
                WebRequest.
                    Create(string.Format("https://graph.facebook.com/{0}/picture", faceBookId));
            response = request.GetResponse();
            pictureUrl = response.ResponseUri.ToString();
        }
        catch (System.Exception) {
        }
        finally {
            if (response != null) {
                response.Close();
            }
        }

        return pictureUrl;
    }

    public void TriggerDownloadPicture(UI2DSprite profilePhotoLocation) {
        StartCoroutine(DownloadPicture(profilePhotoLocation));
    }
    /// <summary>
    /// When no login has set FBID, the stored "PlayerID" preference is used as the Graph ID
    /// instead.
    /// </summary>
    IEnumerator DownloadPicture(UI2DSprite profilePhotoLocation) {
        if (FBID == string.Empty) {
            FBID = PlayerPrefs.GetString("PlayerID");
        }
        string url = "https://graph.facebook.com/" + FBID + "/picture?width=300&height=300";
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null) {
            Texture2D texture = www.texture;
            // The sprite covers the whole downloaded texture, with its pivot at the bottom-left
            // corner (0,0).
            profilePhotoLocation.sprite2D = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        }
        else {
            Debug.Log("www : " + www.error);
            Debug.Log("Failed loading image");
        }

        // Runs after both success and failure, so the StartFetchingData call made at login is
        // always matched here.
        GM._screenManager.StopFetchingData();
    }

    void GetFriends() {
        string queryString = "/me/friends?fields=id,first_name";
        FB.API(queryString, Facebook.Unity.HttpMethod.GET, GetFriendsCallback);
    }

    /// <summary>
    /// MiniJSON yields a dictionary whose "data" entry is a list of per-friend dictionaries. A
    /// missing id or first_name becomes an empty string through getDataValueForKey.
    /// </summary>
    void GetFriendsCallback(IGraphResult result) {
        var jsonResult = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        var data = (List<object>)jsonResult["data"];
        List<string> ids = new List<string>();
        int friendsCount = data.Count;
        for (int i = 0; i < friendsCount; i++) {
            string id = getDataValueForKey((Dictionary<string, object>)data[i], "id");
            string name = getDataValueForKey((Dictionary<string, object>)data[i], "first_name");
            Debug.Log(i + "/" + friendsCount + " " + id + " " + name);
            ids.Add(id);
        }
    }

    private string getDataValueForKey(Dictionary<string, object> dict, string key) {
        object objectForKey;
        if (dict.TryGetValue(key, out objectForKey)) {
            return (string)objectForKey;
        }
        else {
            return string.Empty;
        }
    }

    /// <summary>
    /// When the SDK is already initialized, the share link is posted immediately. Otherwise it is
    /// deferred to InitCallback through isShare.
    /// </summary>
    public void Share() {
        if (!FB.IsInitialized) {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity, null);
            isShare = true;
        }
        else {
            Uri picture = new Uri("https://ludo-games.example/games/Ultimate_Ludo/ParchisiStarsTitle.png");
            Uri link = new Uri("https://fb.me/your-app-link");
            Debug.Log("Share link called");
            FB.ShareLink(link, "Parchisi Live", "Hey, want to join me playing this game?", picture,null);
        }
    }
}
