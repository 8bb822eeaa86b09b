// Stand-in for the Google Play Games plugin (GooglePlayGames). Play Games sign-in is not rebuilt:
// the local user is the engine stand-in's anonymous Social.localUser, so authentication answers false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        public ILocalUser localUser
        {
            get { return Social.localUser; }
        }

        public void Authenticate(Action<bool> callback)
        {
            localUser.Authenticate(callback);
        }

        public string GetUserImageUrl()
        {
            return string.Empty;
        }
    }
}
