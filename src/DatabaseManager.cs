/*
 * Talks to a remote PHP backend through WebClient. On Start it requests the server version code
 * and an advertisement, and on demand it fetches random player records or posts a player
 * registration. Responses arrive as callbacks that parse JSON with SimpleJSON, store values in
 * public fields and pass some of them on to GameManager. Each parser reads an "info" array under a
 * top-level key. The players field is reused by every parser, so it holds whichever response was
 * parsed last.
 */
using SimpleJSON;
using System.Net;
using UnityEngine;
using gartaren.eleven.ludo;
using System;

public class DatabaseManager : MonoBehaviour {
    public WebClient myWC;
    JSONArray players, leaders;
    public GameManager GM;
    string RankID;
    string[] Fbids;
    int CurrentRecord = 0;

    public string[] fakePlayerNames;
    public string[] fakePlayerModes;
    public int[] fakePlayerLevels;
    public int[] fakePlayerPhotoID;
    public string[] fakePlayerID;
    public string ServerCode;
    public string adPhotoURL;
    public string adAppURL;
	/// <summary>
	/// Both requests are issued at once and their callbacks are independent, so either response may
	/// be handled first.
	/// </summary>
	void Start () {
		GetLatestVersion();
		GetAdvertisement();
	}
    void GetAdvertisement() {
        string url = "https://www.ludo-games.example/games/Ultimate_Ludo/UpdateManager.php?command=GetAdvertisement";
        myWC.GET(url, AdvertisementFetched);
    }

    public void GetLatestVersion() {
        string url = "https://www.ludo-games.example/games/Ultimate_Ludo/UpdateManager.php?command=GetServerCode_AndroidStars";
        myWC.GET(url, ServerCodeFetched);
    }

    /// <summary>
    /// Expects {"Ad":{"info":[{"photo":…,"link":…}]}}, and only the first entry is used. An empty
    /// array or a parse exception leaves adPhotoURL and adAppURL unchanged and loads no ad.
    /// </summary>
    void AdvertisementFetched(string res) {
        try {
            JSONNode node = JSON.Parse(res);
            players = node["Ad"]["info"].AsArray;
            int count = players.Count;
            if (count > 0) {
                adPhotoURL = players[0]["photo"].Value;
                adAppURL = players[0]["link"].Value;
                GM._screenManager.LoadIngameAd(adPhotoURL);
            }
        }
        catch (Exception ex) {

        }
    }

    /// <summary>
    /// The version string of the first entry goes to GM.UpdateApp, which decides what to do with
    /// it. An empty array or an exception makes no call.
    /// </summary>
    void ServerCodeFetched(string res) {
        try {
            JSONNode node = JSON.Parse(res);
            players = node["Server"]["info"].AsArray;
            int count = players.Count;
            if(count > 0) {
                ServerCode = players[0]["version"].Value;
                GM.UpdateApp(ServerCode);
            }
            else {

            }
        }
        catch(Exception ex) {

        }
    }

    public void GetRandomPlayers(string ID) {
        Debug.Log("Getting random players");
        string url = "https://www.ludo-games.example/games/Ultimate_Ludo/DatabaseManager.php?command=GetRandomID&playerid=" + ID;
        myWC.GET(url, WcRespRanCallback);
    }

    /// <summary>
    /// The five arrays are replaced only when the response has entries, so an empty list keeps the
    /// previous players. If int.Parse throws partway, the arrays are already replaced, and entries
    /// from the failing one onward keep partial or default values.
    /// </summary>
    void WcRespRanCallback(string res) {
        Debug.Log(res);
        try {
            JSONNode node = JSON.Parse(res);
            players = node["Players"]["info"].AsArray;
            int count = players.Count;
            if (count > 0) {
                fakePlayerNames = new string[count];
                fakePlayerModes = new string[count];
                fakePlayerLevels = new int[count];
                fakePlayerPhotoID = new int[count];
                fakePlayerID = new string[count];

                for (int i = 0; i < count; i++) {
                    fakePlayerNames[i] = players[i]["name"].Value;
                    fakePlayerModes[i] = players[i]["mode"].Value;
                    // Level is exp divided by 1000 with integer division, so an exp of "2500"
                    // gives level 2 and "999" gives 0.
                    fakePlayerLevels[i] = int.Parse(players[i]["exp"].Value) / 1000;
                    fakePlayerPhotoID[i] = int.Parse(players[i]["photoID"].Value);
                    fakePlayerID[i] = players[i]["playerid"].Value;
                }
            }
            else {

            }
        }
        catch(Exception ex) {

        }
    }

    /// <summary>
    /// The "command" field tells the server which action to perform. The POST is sent without a
    /// response callback, so this class never sees the outcome.
    /// </summary>
    public void RegisterPlayer(string ID,string name,string mode,int photoID,int wins,int loses,int gold,int exp) {
        string url = "https://www.ludo-games.example/games/Ultimate_Ludo/DatabaseManager.php";
        Debug.Log("Registering : " + name + " " + ID + " " + mode + " " + photoID + " " + wins + " " + loses + " " + gold + " " + exp);
        WWWForm form = new WWWForm();
        form.AddField("command", "RegisterID");
        form.AddField("playerid", ID);
        form.AddField("name", name);
        form.AddField("mode", mode);
        form.AddField("photoIndex", photoID);
        form.AddField("wins", wins);
        form.AddField("loses", loses);
        form.AddField("gold", gold);
        form.AddField("exp", exp);
        myWC.POST(url, form);
    }

}
