/*
 * Sends a player's score to a leaderboard URL and fetches the ranked score list, tagging each
 * request with a platform string. Both methods are coroutines, so they must be run through
 * StartCoroutine for the yield on the WWW request to wait until it completes. Outcomes are only
 * passed to Utils.LogOnlyInDebug.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class HighScore {

	/// <summary>
	/// Platform tag shared by both requests, set once by InitPlatform.
	/// </summary>
	private static string _platform;

	public static IEnumerator PostScore(string name, int score) {

        InitPlatform();

        Dictionary<string, string> data = new Dictionary<string, string>();
        data["name"] = name;
        data["score"] = score.ToString();
        data["platform"] = _platform;

		WWW www = HttpUtils.PostData(Global.PostScoreUrl,data);
		yield return www;
		if (www.error != null) {
			Utils.LogOnlyInDebug("There was an error posting the high score: " + www.error);
		}
		else{
			string response = www.text;
            JSONObject jsonResponse = new JSONObject(response);
            string success = jsonResponse.GetField("success").str;
            // A save counts only when the "success" field equals "OK"; any other value is ignored
            // without a log.
            if (success.Equals("OK")){
                int rankSavedId = (int) jsonResponse.GetField("rankId").n;
                Utils.LogOnlyInDebug("Rank saved with id " + rankSavedId);
            }
		}
	}

	public static IEnumerator GetScores() {

        InitPlatform();
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["platform"] = _platform;

		WWW www = HttpUtils.PostData(Global.HighScoreUrl,data);
		yield return www;
		if (www.error != null) {
			Utils.LogOnlyInDebug("There was an error getting the high score: " + www.error);
		}
		else{
			string response = www.text;
			JSONObject jsonResponse = new JSONObject(response);
			List<Rank> ranks = new List<Rank>();
			for (int i=0;i<jsonResponse.list.Count;i++){
				// Rank positions are 1-based and follow the server's list order, so the third
				// element becomes position 3.
				int position = i + 1;
				string name = jsonResponse.list[i].GetField("name").str;
				int score = (int) jsonResponse.list[i].GetField("score").n;
				string platform = jsonResponse.list[i].GetField("platform").str;
				string createdOn = jsonResponse.list[i].GetField("created_on").str;
				Rank r = new Rank(position, name, score, platform, createdOn);
				ranks.Add(r);
				Utils.LogOnlyInDebug(r.ToString());

			}
			
		}
	}

    private static void InitPlatform(){
        // The null check means detection runs once, and later calls reuse the cached tag.
        if (_platform == null){
            if (Application.platform == RuntimePlatform.Android){
			    _platform = "android";
		    }else if (Application.platform == RuntimePlatform.IPhonePlayer){
			    _platform = "ios";
	    	}else if (Application.platform == RuntimePlatform.WP8Player){
			    _platform = "winphone";
		    }else if (Application.platform == RuntimePlatform.OSXWebPlayer ||
                      Application.platform == RuntimePlatform.WindowsWebPlayer){
			    _platform = "webplayer";
            }else{
                // Any platform not matched above, including desktop standalone builds, reports
                // "editor".
                _platform = "editor";
            }
        }
    }
}
