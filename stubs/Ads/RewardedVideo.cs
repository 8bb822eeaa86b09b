// Stand-in for the ad network's rewarded videos and for its server's reward callback: no ad service
// is reached and nothing is shown. A video is ready once loaded (the frame after the last one
// ended); showing it prints that it played, and for a V4VC zone the stand-in, as the network's
// server would, reports the completed view to RewardUrl (the game's server, the callback the network
// is set up with) before the game hears that the video ended.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Ads
{
    public class RewardedVideo
    {
        /// <summary>
        /// Where a V4VC zone's completed views are reported: uid = the custom id given to Show,
        /// id = the view's own id.
        /// </summary>
        public static string RewardUrl = "http://127.0.0.1:4540/v4vc";

        private static readonly HttpClient http = new HttpClient();

        public bool IsReady { get; private set; } = true;

        /// <summary>
        /// zone: the zone's type; customId: the player's id, handed back in the report.
        /// finished(true) once the video has played to its end, finished(false) when none was ready.
        /// </summary>
        public void Show(string zone, string customId, Action<bool> finished)
        {
            if (!IsReady)
            {
                Engine.Post(() => finished(false));
                return;
            }
            IsReady = false;
            Debug.Log("ad network: a rewarded video played (" + zone + " zone)");
            Task.Run(async () =>
            {
                string report = "not reported";
                if (zone == "V4VC")
                {
                    try
                    {
                        report = "reported, the game's server answered " + await http.GetStringAsync(RewardUrl + "?uid=" + Uri.EscapeDataString(customId) + "&id=" + Guid.NewGuid().ToString("N"));
                    }
                    catch (HttpRequestException e)
                    {
                        report = "report failed: " + e.Message;
                    }
                }
                Engine.Post(() =>
                {
                    Debug.Log("ad network: view " + report);
                    IsReady = true;
                    finished(true);
                });
            });
        }
    }
}
