// Stand-in for Heyzap's HZInterstitialAd (full-screen ads): Show is logged.
using UnityEngine;

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        public static void Show()
        {
            Debug.Log("HZInterstitialAd.Show");
        }
    }
}
