/*
 * Records play analytics for this install in Firebase Realtime Database under users/<id>.
 * InitializeAsync must finish first: it checks Firebase dependencies, reuses the user id stored in
 * the save data or creates one with Push and saves it, builds the user reference, then counts the
 * launch and stamps it. Every writer first calls CheckInitialized, so calls made before
 * initialization, or after it failed, are logged as warnings and dropped. Writes are
 * fire-and-forget: the tasks returned by SetValueAsync and RunTransaction are not awaited, so each
 * catch block sees only errors thrown while a write is being started.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Firebase;
using Firebase.Database;
using UnityEngine;

namespace MomottoCrash
{
    public sealed class FirebaseService
    {
        private readonly SaveManager _saveManager;

        private DatabaseReference _userRef;
        private string _userId;
        private bool _initialized;

        public FirebaseService(SaveManager saveManager)
        {
            _saveManager = saveManager;
        }

        public async UniTask InitializeAsync(CancellationToken ct)
        {
            try
            {
                var dependencyStatus = await FirebaseApp.CheckAndFixDependenciesAsync();
                if (dependencyStatus != DependencyStatus.Available)
                {
                    Debug.LogError($"Firebaseの依存関係が利用できません: {dependencyStatus}");
                    return;
                }

                var rootRef = FirebaseDatabase.DefaultInstance.RootReference;
                _userId = _saveManager.Current.FirebaseUserId;

                // First launch: Push produces a new unique child key that becomes the persistent
                // user id. It is saved at once so later launches reuse the same node.
                if (string.IsNullOrEmpty(_userId))
                {
                    var newUserRef = rootRef.Child("users").Push();
                    _userId = newUserRef.Key;
                    _saveManager.Current.FirebaseUserId = _userId;
                    _saveManager.Save();
                }

                _userRef = rootRef
                    .Child("users")
                    .Child(_userId);

                // Set before the launch writes below, because those writes go through
                // CheckInitialized.
                _initialized = true;

                AddIntValue("launch_count", 1);

                SetTimeStamp("launch");
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceの初期化に失敗: " + e.Message);
                // Any exception leaves the service disabled, so every later write becomes a logged
                // no-op.
                _initialized = false;
            }
        }

        private bool CheckInitialized()
        {
            if (!_initialized)
            {
                Debug.LogWarning("FirebaseServiceが初期化されていません。");
            }

            return _initialized;
        }

        // 値設定メソッド（同じkeyがあった場合は上書きされます）
        public void SetIntValue(string key, int value)
        {
            if (!CheckInitialized())
            {
                return;
            }

            try
            {
                _userRef.Child(key).SetValueAsync(value);
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceのSetIntValueでエラー: " + e.Message);
            }
        }

        public void AddIntValue(string key, int increment)
        {
            if (!CheckInitialized())
            {
                return;
            }

            try
            {
                // The update runs as a transaction so it works from the value held on the server.
                // A missing or non-integer value counts as 0, so a stored 3 plus 1 gives 4, while
                // an absent key plus 1 gives 1.
                _userRef.Child(key).RunTransaction(mutableData =>
                {
                    var currentValue = 0;
                    if (mutableData.Value != null)
                    {
                        int.TryParse(mutableData.Value.ToString(), out currentValue);
                    }

                    mutableData.Value = currentValue + increment;

                    return TransactionResult.Success(mutableData);
                });
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceのAddIntValueでエラー: " + e.Message);
            }
        }

        public void SetBoolValue(string key, bool value)
        {
            if (!CheckInitialized())
            {
                return;
            }

            try
            {
                _userRef.Child(key).SetValueAsync(value);
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceのSetBoolValueでエラー: " + e.Message);
            }
        }

        public void SetStringValue(string key, string value)
        {
            if (!CheckInitialized())
            {
                return;
            }

            try
            {
                _userRef.Child(key).SetValueAsync(value);
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceのSetStringValueでエラー: " + e.Message);
            }
        }

        public void SendPlayData(
            CharacterType characterType,
            SaveCharacterAffinity affinity,
            DifficultyType difficultyType,
            SaveMusicResult result,
            int maxScore,
            int clearRate,
            bool isStory)
        {
            if (!CheckInitialized())
            {
                return;
            }

            // Picks the record for the played difficulty; any value other than Easy, Normal or
            // Hard falls through to VeryHard.
            var musicResult = difficultyType switch
            {
                DifficultyType.Easy => result.Easy,
                DifficultyType.Normal => result.Normal,
                DifficultyType.Hard => result.Hard,
                _ => result.VeryHard,
            };

            var playMode = "FreePlay";
            if (isStory)
            {
                playMode = "Story";
            }

            // Play count across all four difficulties of this music, sent as totalPlayCount next
            // to the per-difficulty playCount.
            var allPlayCount = result.Easy.PlayCount
                               + result.Normal.PlayCount
                               + result.Hard.PlayCount
                               + result.VeryHard.PlayCount;

            try
            {
                var gameType = result.MusicName;
                SetTimeStamp("GameEnd_" + gameType);
                var now = DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss-fff");
                var data = new Dictionary<string, object>
                {
                    { "gameType", gameType },
                    { "playMode", playMode },
                    { "character", characterType.ToString() },
                    { "difficulty", difficultyType.ToString() },
                    { "clearType", musicResult.ClearType.ToString() },
                    { "score", musicResult.Score },
                    { "maxScore", maxScore },
                    { "clearRank", musicResult.LatestRank.ToString() },
                    { "clearRate", clearRate },
                    { "playCount", musicResult.PlayCount },
                    { "totalPlayCount", allPlayCount },
                    { "affinityLevel", affinity.Level },
                    { "affinityMidLevel", affinity.MidLevel },
                };
                // The child key joins a UTC time with millisecond precision, the music name and
                // the difficulty, so successive plays normally land in separate entries under
                // results.
                _userRef
                    .Child("results")
                    .Child($"{now}_{gameType}_{difficultyType}")
                    .SetValueAsync(data);
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceのSendPlayDataでエラー: " + e.Message);
            }
        }

        public void SendSettingsData(float bgm, float movie, float se, float voice)
        {
            if (!CheckInitialized())
            {
                return;
            }

            var data = _saveManager.Current;
            try
            {
                SetTimeStamp("OptionExit");
                var now = DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss-fff");
                // Resolution is flattened to "WxH" text, for example 1920 and 1080 become
                // "1920x1080". Volumes are rounded to one decimal, so 0.76 is stored as 0.8.
                var setData = new Dictionary<string, object>
                {
                    { "isFullScreen", data.FullScreen },
                    { "Resolution", data.Resolution.x + "x" + data.Resolution.y },
                    { "bgm", (float)Math.Round(bgm, 1) },
                    { "movie", (float)Math.Round(movie, 1) },
                    { "se", (float)Math.Round(se, 1) },
                    { "voice", (float)Math.Round(voice, 1) },
                    { "settingLanguage", data.Language },
                };

                _userRef
                    .Child("option")
                    .Child(now)
                    .SetValueAsync(setData);
            }
            catch (Exception e)
            {
                Debug.LogError("FirebaseServiceのSendPlayDataでエラー: " + e.Message);
            }
        }

        public void SetTimeStamp(string stamp)
        {
            if (!CheckInitialized())
            {
                return;
            }

            // The stamp label is the value and the UTC time is the key, so the timeStamp node
            // keeps a chronological log of events such as launch, OptionExit and GameEnd_<music>.
            var now = DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss-fff");
            _userRef
                .Child("timeStamp")
                .Child(now)
                .SetValueAsync(stamp);
        }
    }
}
