/*
 * Enumerates analytics event kinds, from level attempts and failures to purchases and first
 * launch.
 */
using UnityEngine;

public enum AnalyticsLog
{
    LevelAttempt,
    LevelComplete,
    GameOpen,
    CarBought,
    LevelFailed,
    FirstLaunch,
}
