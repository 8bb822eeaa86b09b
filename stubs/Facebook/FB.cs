// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Facebook sign-in is not rebuilt: Init
// succeeds, nobody is ever logged in, and login and Graph API calls answer with an error result.
// Callbacks arrive on the next frame (UnityEngine.Engine.Post), as the SDK's native answers do.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public static class FB
    {
        class Result : ILoginResult, IGraphResult
        {
            public Result(string asked)
            {
                Error = "Facebook " + asked + " is not available here";
            }

            public string Error { get; private set; }
            public string RawResult { get { return string.Empty; } }
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            UnityEngine.Engine.Post(() => onInitComplete());
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            UnityEngine.Engine.Post(() => callback(new Result("login")));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            UnityEngine.Engine.Post(() => callback(new Result(method + " " + query)));
        }
    }
}
