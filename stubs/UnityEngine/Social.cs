// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in is not
// rebuilt; the local user is the player named by NARDI_SOCIAL_USER (SignIn.SocialUser), and
// authentication answers false when that setting is empty.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public sealed class Social
    {
        static readonly ISocialPlatform platform = new LocalPlatform();

        public static ISocialPlatform Active
        {
            get { return platform; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    sealed class LocalPlatform : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUser();
    }

    /// <summary>Id and name are empty until Authenticate succeeds; there is no picture.</summary>
    sealed class LocalUser : ILocalUser
    {
        bool authenticated;

        public string id
        {
            get { return authenticated ? SignIn.SocialUser.Id.ToString() : string.Empty; }
        }

        public string userName
        {
            get { return authenticated ? SignIn.SocialUser.Name : string.Empty; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = SignIn.SocialUser.Name.Length > 0;
            callback(authenticated);
        }
    }
}
