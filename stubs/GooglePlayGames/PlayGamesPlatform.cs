// Stand-in for the Google Play Games plugin (GooglePlayGames). Play Games sign-in is not rebuilt:
// the local user is the engine stand-in's Social.localUser, the player named by NARDI_SOCIAL_USER
// (authentication answers false when it is empty), with a picture on the servers' stand-in.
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

        /// <summary>Empty until the user has signed in.</summary>
        public string GetUserImageUrl()
        {
            return localUser.id.Length > 0 ? SignIn.SocialUser.PictureUrl : string.Empty;
        }
    }
}
