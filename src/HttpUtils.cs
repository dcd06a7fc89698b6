/*
 * Builds Unity WWW requests from form fields. When PrivateKey is set, both request methods add a
 * token, the SHA-1 hex of the current Unix-seconds timestamp followed by the key, plus the
 * timestamp itself, so a receiver holding the same key can recompute it.
 */
using UnityEngine;
using System.Collections.Generic;

public class HttpUtils
{   
    public static string PrivateKey { get; set; }
    
    public HttpUtils()
    {
    
    }

    public static WWW PostData(string url, Dictionary<string, string> data)
    {
        WWWForm form = new WWWForm();
        foreach(var kvp in data)
        {
            form.AddField(kvp.Key, kvp.Value);
        }

        if(PrivateKey != null)
        {
            var timestamp = DateUtils.TimeStampNow().ToString();
            // Example: timestamp 100 and key "k" hash the string "100k".
            var tokenStr = timestamp + PrivateKey;
            var token = HashUtils.Sha1Sum(tokenStr);

            form.AddField("token", token);
            form.AddField("timestamp", timestamp);
        }

        WWW www = new WWW(url, form);

        return www;
    }

    public static WWW RequestGet(string url)
    {
        WWWForm form = new WWWForm();

        if(PrivateKey != null)
        {
            var timestamp = DateUtils.TimeStampNow().ToString();
            var tokenStr = timestamp + PrivateKey;
            var token = HashUtils.Sha1Sum(tokenStr);

            form.AddField("token", token);
            form.AddField("timestamp", timestamp);
        }

        // Passing a form makes WWW send a POST, carrying only the token fields or an empty form
        // when PrivateKey is null.
        WWW www = new WWW(url, form);
        return www;
    }

    public static bool IsConnectedToInternet()
    {
        return true;
    }
}
