// Stand-in for Heyzap's HZIncentivizedAd (rewarded video): Fetch makes a video available; Show of an available video reports "incentivized_result_complete" to the display listener on the next frame.
using UnityEngine;

namespace Heyzap
{
    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static bool available;
        static AdDisplayListener listener;

        static HZIncentivizedAd()
        {
            Engine.OnReset += Clear;
        }

        static void Clear()
        {
            available = false;
            listener = null;
        }

        public static void Fetch()
        {
            Debug.Log("HZIncentivizedAd.Fetch");
            available = true;
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Show()
        {
            if (!available)
            {
                Debug.Log("HZIncentivizedAd.Show: no video fetched");
                return;
            }
            available = false;
            Debug.Log("HZIncentivizedAd.Show");
            // The video is watched to the end; the SDK answers after it, on a later frame.
            AdDisplayListener current = listener;
            Engine.Post(() =>
            {
                if (current != null)
                {
                    current("incentivized_result_complete", "default");
                }
            });
        }
    }
}
