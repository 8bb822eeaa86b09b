// Not part of any SDK: the one setting the sign-in stand-ins (Facebook, Google Play Games, VK and
// Unity's Social.localUser) read. NARDI_SOCIAL_USER names the player every network signs in; when
// it is empty each of them refuses through its own failure path.
using System;

namespace SignIn
{
    public static class SocialUser
    {
        /// <summary>Where the profile pictures are served (the servers' stand-in); set with the game's addresses.</summary>
        public static string PictureHost = string.Empty;

        /// <summary>The player's name, read at each sign-in; empty when nobody signs in.</summary>
        public static string Name
        {
            get { return (Environment.GetEnvironmentVariable("NARDI_SOCIAL_USER") ?? string.Empty).Trim(); }
        }

        /// <summary>The part of the name before its first space.</summary>
        public static string FirstName
        {
            get { return Name.Split(' ')[0]; }
        }

        /// <summary>The rest of the name, empty for a one-word name.</summary>
        public static string LastName
        {
            get { return Name.Substring(FirstName.Length).Trim(); }
        }

        /// <summary>A positive number made from the name (FNV-1a), the same at every run.</summary>
        public static int Id
        {
            get
            {
                uint hash = 2166136261;
                foreach (char c in Name)
                    hash = (hash ^ c) * 16777619;
                return (int)(hash & 0x7fffffff);
            }
        }

        public static string PictureUrl
        {
            get { return PictureHost + "avatar/" + Id + ".png"; }
        }
    }
}
