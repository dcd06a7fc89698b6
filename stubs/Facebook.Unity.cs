// Stand-in for the Facebook SDK (Facebook.Unity), used for sign-in and sharing: nothing leaves the
// machine. Init initializes and calls back; LogInWithReadPermissions logs in and calls back with no
// error; ShareLink prints the link, title and text and calls back with no error.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IShareResult : IResult { }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            Console.WriteLine("[facebook] logged in with " + string.Join(", ", permissions));
            callback?.Invoke(new Result());
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL,
            FacebookDelegate<IShareResult> callback)
        {
            Console.WriteLine("[facebook] shared " + contentURL + " \"" + contentTitle + "\": " + contentDescription);
            callback?.Invoke(new Result());
        }

        private class Result : ILoginResult, IShareResult
        {
            public string Error { get { return null; } }
        }
    }
}
