// Stand-in for Google Play Games: PlayGamesPlatform is the in-memory local social platform, made active by Activate.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>Play Games as a social platform: signs in, keeps achievements and scores in memory.</summary>
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform _instance;

        private PlayGamesPlatform()
        {
        }

        /// <summary>Makes the (single) Play Games platform the active one and returns it.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
            }

            Social.Active = _instance;
            Debug.Log("Play Games: platform activated");
            return _instance;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// AndroidPlatform imports this namespace but uses nothing from it;
    /// this empty type only makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
