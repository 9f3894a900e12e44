// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity's social API) as the game uses them:
// the desktop "local" platform, which keeps the reported achievements in memory and loads them back.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        DateTime lastReportedDate { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
            public DateTime lastReportedDate { get; set; }
        }

        static readonly List<Achievement> s_achievements = new List<Achievement>();

        static Social()
        {
            EngineLoop.OnReset += () => s_achievements.Clear();
        }

        public static void LoadAchievements(Action<IAchievement[]> p_callback)
        {
            IAchievement[] loaded = s_achievements.ToArray();
            EasyMobile.NextFrame.Add(() => p_callback(loaded));
        }

        /// <summary>
        /// Unlike Unity's public ReportProgress, which also takes a callback for the result, this
        /// one is internal and reports nothing back.
        /// </summary>
        internal static void ReportProgress(string p_id, double p_percent)
        {
            Achievement achievement = s_achievements.Find(a => a.id == p_id);
            if (achievement == null)
            {
                achievement = new Achievement { id = p_id };
                s_achievements.Add(achievement);
            }
            achievement.percentCompleted = Math.Max(achievement.percentCompleted, p_percent);
            achievement.lastReportedDate = DateTime.Now;
        }
    }
}
