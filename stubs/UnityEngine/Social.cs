// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): sign-in is not
// rebuilt, so the local user never authenticates.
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

    /// <summary>Not signed in: no id, no name, no picture; Authenticate answers false.</summary>
    sealed class LocalUser : ILocalUser
    {
        public string id
        {
            get { return string.Empty; }
        }

        public string userName
        {
            get { return string.Empty; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}
