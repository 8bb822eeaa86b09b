// Stand-in for the Facebook SDK for Unity (Facebook.Unity). Facebook sign-in is not rebuilt: Init
// succeeds, login logs in the player named by NARDI_SOCIAL_USER (SignIn.SocialUser) and Graph
// "/me" answers that player's profile; with the setting empty login leaves nobody logged in and
// Graph calls answer with an error result. Callbacks arrive on the next frame
// (UnityEngine.Engine.Post), as the SDK's native answers do.
using System.Collections.Generic;
using SignIn;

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
            public string Error { get; set; }
            public string RawResult { get; set; } = string.Empty;
        }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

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
            IsLoggedIn = SocialUser.Name.Length > 0;
            Result result = IsLoggedIn ? new Result() : new Result { Error = "Facebook login refused: NARDI_SOCIAL_USER is empty" };
            UnityEngine.Engine.Post(() => callback(result));
        }

        /// <summary>Answers GET "/me" for a logged-in player: id, first and last name, picture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            if (!IsLoggedIn || SocialUser.Name.Length == 0)
                result.Error = "Facebook " + method + " " + query + ": not logged in";
            else if (query.Split('?')[0] != "/me")
                result.Error = "Facebook " + method + " " + query + ": unknown path";
            else
                result.RawResult = System.Text.Json.JsonSerializer.Serialize(new
                {
                    id = SocialUser.Id.ToString(),
                    first_name = SocialUser.FirstName,
                    last_name = SocialUser.LastName,
                    picture = new { data = new { url = SocialUser.PictureUrl } }
                });
            UnityEngine.Engine.Post(() => callback(result));
        }
    }
}
