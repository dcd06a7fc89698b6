/*
 * Holds mutable static string settings for web service addresses, credits, sharing and store
 * links, and identifiers.
 */
using UnityEngine;

public static class Global
{
    public static string WSKey = "YOUR_WS_KEY";
    public static string WSUrl = "http://flydasher.makers.example/";
    /// <summary>
    /// Static initializers run in textual order, so WSUrl must stay declared above these; assigning
    /// WSUrl later does not update the URLs built here.
    /// </summary>
    public static string PostScoreUrl = Global.WSUrl + "post/";
    public static string HighScoreUrl = Global.WSUrl + "highscore/";

    public static string ZalvetiaUrl = "http://www.makers.example";
    public static string DimUrl = "http://www.artist.example/";
    public static string SylelixUrl = "https://soundcloud.com/example-composer";

    public static string SharePictureUrl = "http://static.makers.example/flydasher/banner.png";

    public static string LeaderboardId = "YOUR_LEADERBOARD_ID";
    public static string ShareStoreName = "Play Store";
    public static string ShareStoreUrl = "http://bit.ly/flydasher";
    public static string PremiumStoreUrl = "https://play.google.com/store/apps/details?id=com.zalvetiastudio.flydasher";

    public static string UnityProjectId = "YOUR_UNITY_PROJECT_ID";
}
