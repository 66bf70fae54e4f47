using UnityEngine;

/// <summary>
/// Sends the game's events to the analytics plug-in. Made on first use and kept across scenes.
/// </summary>
public class AnalyticsLogger : Singleton<AnalyticsLogger>
{
    private const string gameCategory = "Game";

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The event's name is the action, under the "Game" category, with the value as label and
    /// value. For example, LevelAttempt with 3 sends ("Game", "LevelAttempt", "3", 3).
    /// </summary>
    public void LogAnalytics(AnalyticsLog log, int value)
    {
        PluginInterface.GoogleAnalyticsInstance.LogEvent(gameCategory, log.ToString(), value.ToString(), value);
    }

    public void LogAnalytics(string category, string action, string label)
    {
        PluginInterface.GoogleAnalyticsInstance.LogEvent(category, action, label, 0);
    }
}
