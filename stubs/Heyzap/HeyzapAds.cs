// Stand-in for Heyzap's HeyzapAds (ads SDK): Start only logs; there is no ad network here.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            Debug.Log("HeyzapAds.Start " + publisherId + " options " + options);
        }
    }
}
