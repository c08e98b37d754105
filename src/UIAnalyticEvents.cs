/*
 * Sends analytics events through AnalyticsManager; ClickFrom stores a shared origin label that
 * later purchase and rewarded-video events attach as context.
 */
using UnityEngine;

public class UIAnalyticEvents : MonoBehaviour
{
    public static string whereIt;
    public void Click(string value)
    {
        AnalyticsManager.LogEvent("Click" + value);
    }

    public void ClickFrom(string value)
    {
        whereIt = value;
    }

    public static void CompleteBuy(string value)
    {
        AnalyticsManager.LogEvent("IAPs", value, whereIt);
    }

    public static void CompleteRewarded(string value)
    {
        AnalyticsManager.LogEvent("Rewarded", value, whereIt);
    }
}
