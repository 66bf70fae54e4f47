using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the progress of the achievements listed in Keys.json (GameServices/Achievements) and
/// unlocks each one through the game services once its progress reaches its target. Made on first
/// use and kept across scenes. Progress lives for the session; the totals that matter (stars,
/// tracks complete) are handed in again after every race.
/// </summary>
public class AVAchievementManager : Singleton<AVAchievementManager>
{
    private class AchievementProgress
    {
        public AVAchievementID id;
        public int progress;
        public bool unlocked;
    }

    private List<AchievementProgress> achievements = new List<AchievementProgress>();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        LoadAchievements();
    }

    private void LoadAchievements()
    {
        Newtonsoft.Json.Linq.JArray list = PluginInterface.GetArray("GameServices/Achievements");
        foreach (Newtonsoft.Json.Linq.JToken child in list.Children())
        {
            AVAchievementID id = new AVAchievementID
            {
                Name = (string)child["Name"],
                AndroidID = (string)child["AndroidID"],
                iOSID = (string)child["iOSID"],
                AmazonID = (string)child["AmazonID"],
                type = (AVAchievementID.AchievementType)Enum.Parse(typeof(AVAchievementID.AchievementType), (string)child["type"]),
                target = (int)child["target"],
                oneRun = (bool)child["oneRun"]
            };
            achievements.Add(new AchievementProgress { id = id });
        }
    }

    /// <summary>
    /// Sets the progress of every achievement of that type to value. One that reaches its target
    /// is unlocked; if the game services can't take it yet (signing in), a later call tries again.
    /// </summary>
    public void ChangeProgressAchievement(AVAchievementID.AchievementType type, int value)
    {
        foreach (AchievementProgress achievement in achievements)
        {
            if (achievement.id.type != type)
            {
                continue;
            }

            achievement.progress = value;
            if (!achievement.unlocked && achievement.progress >= achievement.id.target)
            {
                Debug.Log("achievement reached: " + achievement.id.Name);
                achievement.unlocked = PluginInterface.GameServicesInstance.UnlockAchievement(achievement.id);
            }
        }
    }

    public void ResetOneRunAchievements()
    {
        foreach (AchievementProgress achievement in achievements)
        {
            if (achievement.id.oneRun)
            {
                achievement.progress = 0;
            }
        }
    }
}
