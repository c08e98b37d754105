// Stand-in for Heyzap's HZBannerAd (banner ads): showing and hiding are logged.
using UnityEngine;

namespace Heyzap
{
    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions showOptions)
        {
            Debug.Log("HZBannerAd.ShowWithOptions " + showOptions.Position);
        }

        public static void Hide()
        {
            Debug.Log("HZBannerAd.Hide");
        }
    }
}
