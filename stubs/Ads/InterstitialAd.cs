// Stand-in for the ad network's interstitial ad: no ad service is reached and nothing is shown.
// A loaded ad "shows" and reports itself closed on the next frame; one never loaded reports so.
using System;
using UnityEngine;

namespace Ads
{
    public class InterstitialAd
    {
        public bool IsLoaded { get; private set; }

        public void Load()
        {
            Engine.Post(() => IsLoaded = true);
        }

        /// <summary>
        /// closed(true) once the shown ad is closed, closed(false) when none was loaded.
        /// </summary>
        public void Show(Action<bool> closed)
        {
            bool shown = IsLoaded;
            IsLoaded = false;
            Engine.Post(() => closed(shown));
        }
    }
}
