// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms): the interfaces the game calls and an in-memory local platform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A place that signs the player in and keeps achievements and leaderboard scores.</summary>
    public interface ISocialPlatform
    {
        /// <summary>
        /// Unity's ISocialPlatform also declares other members, such as LoadUsers,
        /// CreateLeaderboard and CreateAchievement; this stub keeps only these.
        /// </summary>
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string board, Action<IScore[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The player on this device.</summary>
    public interface ILocalUser
    {
        /// <summary>
        /// Unity's ILocalUser extends IUserProfile (userName, id, state and others) and adds
        /// friends and underage; here only these two members exist, so userName can be reached only
        /// on the private LocalUser class.
        /// </summary>
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>The player's progress on one achievement.</summary>
    public interface IAchievement
    {
        /// <summary>
        /// Unity's IAchievement also has hidden and ReportProgress; this stub has only these four
        /// read-only members.
        /// </summary>
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        DateTime lastReportedDate { get; }
    }

    /// <summary>What an achievement is called and how it is described.</summary>
    public interface IAchievementDescription
    {
        /// <summary>
        /// Unity's IAchievementDescription also carries image, hidden and points.
        /// </summary>
        string id { get; }
        string title { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
    }

    /// <summary>One score on a leaderboard.</summary>
    public interface IScore
    {
        /// <summary>
        /// Unity's IScore also gives leaderboardID, userID, date, rank and formattedValue; this
        /// stub gives only the value.
        /// </summary>
        long value { get; }
    }

    /// <summary>
    /// An in-memory platform: the local user signs in at once, reported progress is kept per
    /// achievement (completed at 100 or more), the best score is kept per leaderboard.
    /// Callbacks run at once; ReportProgress's may be null.
    /// </summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser _user;
        private readonly Dictionary<string, AchievementRecord> _achievements = new Dictionary<string, AchievementRecord>();
        private readonly Dictionary<string, ScoreRecord> _scores = new Dictionary<string, ScoreRecord>();

        public Local()
        {
            _user = new LocalUser(this);
        }

        public ILocalUser localUser
        {
            get { return _user; }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            _user.authenticated = true;
            Debug.Log("Social: " + _user.userName + " signed in");
            callback(true);
        }

        /// <summary>One description for each achievement reported so far (the platform knows no others).</summary>
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            IAchievementDescription[] descriptions = _achievements.Keys
                .Select(id => (IAchievementDescription)new AchievementDescription(id))
                .ToArray();
            callback(descriptions);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] achievements = _achievements.Values.Cast<IAchievement>().ToArray();
            callback(achievements);
        }

        /// <summary>Keeps the highest progress reported for the achievement.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            AchievementRecord record;
            if (!_achievements.TryGetValue(achievementID, out record))
            {
                record = new AchievementRecord(achievementID);
                _achievements.Add(achievementID, record);
            }

            record.percentCompleted = Math.Max(record.percentCompleted, progress);
            record.lastReportedDate = DateTime.Now;
            callback?.Invoke(true);
        }

        /// <summary>Keeps the best score reported to the board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            ScoreRecord best;
            if (!_scores.TryGetValue(board, out best) || score > best.value)
            {
                _scores[board] = new ScoreRecord(board, score);
            }
            callback(true);
        }

        /// <summary>The scores kept on the board: the local user's best, or none.</summary>
        public void LoadScores(string board, Action<IScore[]> callback)
        {
            ScoreRecord best;
            IScore[] scores = _scores.TryGetValue(board, out best)
                ? new IScore[] { best }
                : new IScore[0];
            callback(scores);
        }

        /// <summary>
        /// This only writes the kept records to the log, as ShowLeaderboardUI does; Unity's Social
        /// opens the platform's own window where the platform has one.
        /// </summary>
        public void ShowAchievementsUI()
        {
            var text = new StringBuilder("Achievements (" + _achievements.Count + "):");
            foreach (AchievementRecord record in _achievements.Values)
            {
                text.Append("\n\t" + record.id + " " + record.percentCompleted + "%" + (record.completed ? " completed" : string.Empty));
            }
            Debug.Log(text.ToString());
        }

        public void ShowLeaderboardUI()
        {
            var text = new StringBuilder("Leaderboards (" + _scores.Count + "):");
            foreach (ScoreRecord score in _scores.Values)
            {
                text.Append("\n\t" + score.leaderboardID + " " + score.value);
            }
            Debug.Log(text.ToString());
        }

        private class LocalUser : ILocalUser
        {
            private readonly Local _platform;

            public LocalUser(Local platform)
            {
                _platform = platform;
            }

            public bool authenticated { get; set; }

            public string userName
            {
                get { return "Local User"; }
            }

            public void Authenticate(Action<bool> callback)
            {
                _platform.Authenticate(this, callback);
            }
        }

        private class AchievementRecord : IAchievement
        {
            public AchievementRecord(string id)
            {
                this.id = id;
            }

            public string id { get; }
            public double percentCompleted { get; set; }
            public bool completed
            {
                get { return percentCompleted >= 100.0; }
            }
            public DateTime lastReportedDate { get; set; }
        }

        private class AchievementDescription : IAchievementDescription
        {
            public AchievementDescription(string id)
            {
                this.id = id;
            }

            public string id { get; }

            public string title
            {
                get { return id; }
            }

            public string achievedDescription
            {
                get { return id + " (achieved)"; }
            }

            public string unachievedDescription
            {
                get { return id + " (not achieved yet)"; }
            }
        }

        private class ScoreRecord : IScore
        {
            public ScoreRecord(string leaderboardID, long value)
            {
                this.leaderboardID = leaderboardID;
                this.value = value;
            }

            public string leaderboardID { get; }
            public long value { get; }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>The active social platform and shortcuts that forward to it.</summary>
    public static class Social
    {
        private static ISocialPlatform _active;

        /// <summary>The platform in use; a fresh local platform until one is set (setting null goes back to that).</summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (_active == null)
                {
                    _active = new Local();
                }
                return _active;
            }
            set { _active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            Active.LoadAchievementDescriptions(callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void LoadScores(string board, Action<IScore[]> callback)
        {
            Active.LoadScores(board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
