/*
 * Thin wrappers that send a Unity Analytics custom event, either with an empty parameter
 * dictionary or with one string parameter.
 */
using System.Collections.Generic;

public static class AnalyticsManager
{
    public static void LogEvent(string name)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(name, new Dictionary<string, object>());
    }

    public static void LogEvent(string name, string parameter, string value)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add(parameter, value);
        UnityEngine.Analytics.Analytics.CustomEvent(name, data);
    }
}
