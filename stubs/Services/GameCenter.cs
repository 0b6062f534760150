// Stand-in for Unity's Game Center reporter (UnityEngine.SocialPlatforms.GameCenter): reports achievements through Social.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GKAchievementReporter
    {
        /// <summary>Reports the achievement's progress to the active platform; the completion banner is a log line.</summary>
        public static void ReportAchievement(string achievementID, float percentCompleted, bool showsCompletionBanner)
        {
            Social.ReportProgress(achievementID, percentCompleted, success =>
            {
                if (!success)
                {
                    Debug.Log("Game Center: could not report achievement '" + achievementID + "'");
                }
                else if (showsCompletionBanner && percentCompleted >= 100f)
                {
                    Debug.Log("Game Center: achievement completed: " + achievementID);
                }
            });
        }
    }
}
