// Service stand-in (plain): Steamworks; SteamAPI.Init fails unless a test sets SteamAPI.InitSucceeds.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default,
        k_EActivateGameOverlayToWebPageMode_Modal,
    }

    public static class SteamAPI
    {
        static SteamAPI()
        {
            EngineLoop.OnReset += () =>
            {
                InitSucceeds = false;
                IsInitialized = false;
            };
        }

        /// <summary>Stand-in only: whether Init succeeds. False (refuse) by default and after Reset.</summary>
        public static bool InitSucceeds { get; set; }

        /// <summary>Stand-in only: true after a successful Init.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Answers <see cref="InitSucceeds"/>.</summary>
        public static bool Init() => IsInitialized = InitSucceeds;
    }

    public static class SteamUserStats
    {
        private static readonly HashSet<string> _achievements = new();
        private static readonly HashSet<string> _stored = new();

        static SteamUserStats()
        {
            EngineLoop.OnReset += () =>
            {
                _achievements.Clear();
                _stored.Clear();
            };
        }

        /// <summary>Stand-in only: achievements set in memory.</summary>
        public static IReadOnlyCollection<string> Achievements => _achievements;

        /// <summary>Stand-in only: achievements as of the last StoreStats.</summary>
        public static IReadOnlyCollection<string> StoredAchievements => _stored;

        /// <summary>Sets an achievement in memory; false when Steam is not initialised.</summary>
        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.IsInitialized) return false;
            _achievements.Add(name);
            return true;
        }

        /// <summary>Commits the in-memory achievements; false when Steam is not initialised.</summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.IsInitialized) return false;
            _stored.Clear();
            _stored.UnionWith(_achievements);
            return true;
        }

        /// <summary>Clears the in-memory achievements (when asked to); StoreStats commits the reset.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamAPI.IsInitialized) return false;
            if (bAchievementsToo) _achievements.Clear();
            return true;
        }
    }

    public static class SteamUtils
    {
        static SteamUtils()
        {
            EngineLoop.OnReset += () => UILanguage = "english";
        }

        /// <summary>Stand-in only: the language GetSteamUILanguage answers.</summary>
        public static string UILanguage { get; set; } = "english";

        public static string GetSteamUILanguage() => UILanguage;
    }

    public static class SteamFriends
    {
        private static readonly List<string> _openedPages = new();

        static SteamFriends()
        {
            EngineLoop.OnReset += () => _openedPages.Clear();
        }

        /// <summary>Stand-in only: the pages opened in the overlay, oldest first.</summary>
        public static IReadOnlyList<string> OpenedWebPages => _openedPages;

        /// <summary>Records the page instead of opening it.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode) =>
            _openedPages.Add(pchURL);
    }
}
