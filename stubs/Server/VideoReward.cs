// Stand-in for the game server's side of rewarded videos (a part of stubs/Server): the ad network
// reports each completed view of a V4VC video to the backend's address, path v4vc, with the
// player's uuid (uid) and the view's id; the player is credited VideoReward.Reward coins.
using System;
using System.Collections.Generic;

namespace NardiServer
{
    public static class VideoReward
    {
        /// <summary>The coins a completed video earns.</summary>
        public static int Reward = 50;

        public static void Start()
        {
            Backend.Commands["v4vc"] = Credit;
        }

        private static object Credit(Dictionary<string, string> fields)
        {
            Player player = Players.Get(fields["uid"]);
            player.Balance += Reward;
            Console.WriteLine("server: " + Reward + " coins for the video " + fields["id"] + " to " + player.Uuid + ", balance " + player.Balance);
            return new { status = "OK", cmd = "v4vc", amount = Reward, balance = player.Balance };
        }
    }
}
