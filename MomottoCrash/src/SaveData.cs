/*
 * Serializable save record holding settings, per-song scores, character affinity, story flags,
 * unlocked songs and map progress. Setters for language, full screen, resolution and timing store
 * the value and then push it into subjects handed in through SetSubject, and SaveVolume does the
 * same for volume keys. Lookups for volumes, scores and affinities add and store a default entry
 * when the key is missing, so reading can grow the lists. SaveData_Map keeps cleared step indices
 * per route and decides which steps may be played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MornEnum;
using MornSave;
using UnityEngine;
using MornSound;
using UniRx;
using MornUtil;

namespace MomottoCrash
{
    [Serializable]
    public class SaveData
    {
        [SerializeField] public string SaveVer;                       //バージョン
        [SerializeField] public string LastSaveTime;                  //最終保存日時
        [SerializeField] public string FirebaseUserId; // Firebase UserId

        [SerializeField] private bool _systemLanguageConfirmed;
        [SerializeField] private string _language;
        [SerializeField] private bool _fullScreen;
        [SerializeField] private Vector2Int _resolution;
        [SerializeField] private float _highSpeedRate;
        [SerializeField] private float _timingOffset;
        /// <summary>
        /// VolumeKeyList and VolumeValueList are parallel: the value at index i belongs to the key
        /// at index i, so both must change together.
        /// </summary>
        [SerializeField] public List<string> VolumeKeyList = new();
        [SerializeField] public List<float> VolumeValueList = new();
        /// <summary>
        /// The seed is drawn once in CreateNew and exposed read-only through PanelPeaceSeed.
        /// </summary>
        [SerializeField] private int _panelPeaceSeed;
        [SerializeField] public List<SaveMusicResult> ScoreList = new();
        [SerializeField] public List<SaveCharacterAffinity> CharacterAffinityList = new();
        [SerializeField] public List<string> SaveFlagList = new();

        [SerializeField] public List<string> UnlockMusicList = new();
        [SerializeField] public SaveData_Map MapData = new();

        public int PanelPeaceSeed => _panelPeaceSeed;

        /// <summary>
        /// The subjects are private and lack SerializeField, so they are not saved and stay null
        /// until SetSubject; the setters use ?., so changes made before that notify no one.
        /// </summary>
        private ISubject<string> _onLocalizeChanged;
        private ISubject<bool> _onFullScreenChanged;
        private ISubject<Vector2> _onResolutionChanged;
        private ISubject<float> _onTimingChanged;
        private ISubject<MornSoundVolumeType> _onVolumeChanged;

        /// <summary>
        /// Debug view: GUI.enabled is turned off so the fields show as read-only and is restored
        /// afterwards; list entries are joined with commas, and score and affinity entries print
        /// through ToString.
        /// </summary>
        public void DrawInspector()
        {
            var beforeEnabled = GUI.enabled;
            GUI.enabled = false;
            GUILayout.BeginVertical();

            GUILayout.Label($"SaveVer: {SaveVer}");
            GUILayout.Label($"{nameof(_systemLanguageConfirmed)}: {_systemLanguageConfirmed}");
            GUILayout.Label($"_language: {_language}");
            GUILayout.Label($"{nameof(_fullScreen)}: {_fullScreen}");
            GUILayout.Label($"{nameof(_resolution)}: {_resolution}");
            GUILayout.Label($"{nameof(_highSpeedRate)}: {_highSpeedRate}");
            GUILayout.Label($"{nameof(_timingOffset)}: {_timingOffset}");

            var volumeText = "VolumeKeyList: " + string.Join(", ", VolumeKeyList);
            GUILayout.TextArea(volumeText);

            var volumeValueText = "VolumeValueList: " + string.Join(", ", VolumeValueList);
            GUILayout.TextArea(volumeValueText);

            var scoreText = "ScoreList: " + string.Join(", ", ScoreList);
            GUILayout.TextArea(scoreText);
            var charaAffinityText = "CharacterAffinityList: " + string.Join(", ", CharacterAffinityList);
            GUILayout.TextArea(charaAffinityText);

            GUILayout.Label($"{nameof(_panelPeaceSeed)}: {_panelPeaceSeed}");

            GUI.enabled = beforeEnabled;
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Builds fresh data with full screen on, high-speed rate 1, timing offset 0 and the
        /// language not yet confirmed; SaveFlagList, UnlockMusicList and MapData keep their field
        /// initializers.
        /// </summary>
        public static SaveData CreateNew(string saveVer, string language,Vector2Int resolution)
        {
            // Random.Range with int arguments excludes the upper bound, so the seed lies in 0 to
            // int.MaxValue - 1.
            return new SaveData
            {
                //メタデータ
                SaveVer = saveVer,

                _systemLanguageConfirmed = false,
                _language = language,
                _fullScreen = true,
                _resolution = resolution,
                _highSpeedRate = 1f,
                _timingOffset = 0f,

                VolumeKeyList = new List<string>(),
                VolumeValueList = new List<float>(),

                ScoreList = new List<SaveMusicResult>(),

                CharacterAffinityList = new List<SaveCharacterAffinity>(),

                _panelPeaceSeed = UnityEngine.Random.Range(0, int.MaxValue),
            };
        }

        /// <summary>
        /// Unlike Language, this property raises no notification.
        /// </summary>
        public bool SystemLanguageConfirmed
        {
            get => _systemLanguageConfirmed;
            set => _systemLanguageConfirmed = value;
        }
        /// <summary>
        /// The value is stored before OnNext, so a listener that reads Language back sees the new
        /// value.
        /// </summary>
        public string Language
        {
            get => _language;
            set
            {
                _language = value;
                _onLocalizeChanged?.OnNext(value);
            }
        }

        public bool FullScreen
        {
            get => _fullScreen;
            set
            {
                _fullScreen = value;
                _onFullScreenChanged?.OnNext(value);
            }
        }

        /// <summary>
        /// The subject carries Vector2, so the Vector2Int converts implicitly, e.g. 1920x1080 is
        /// sent as (1920.0, 1080.0).
        /// </summary>
        public Vector2Int Resolution
        {
            get => _resolution;

            set
            {
                _resolution = value;
                _onResolutionChanged?.OnNext(value);
            }
        }

        /// <summary>
        /// High-speed rate has no subject and notifies no one when changed.
        /// </summary>
        public float HighSpeedRate
        {
            get => _highSpeedRate;
            set => _highSpeedRate = value;
        }

        public float TimingOffset
        {
            get => _timingOffset;
            set
            {
                _timingOffset = value;
                _onTimingChanged?.OnNext(value);
            }
        }


        /// <summary>
        /// Needed on every loaded or newly created instance because the subjects are not saved;
        /// SaveManager calls it after Load and in ResetData.
        /// </summary>
        public void SetSubject(
            ISubject<string> onLocalizeChanged,
            ISubject<bool> onFullScreenChanged,
            ISubject<Vector2> onResolutionChanged,
            ISubject<float> onTimingChanged,
            ISubject<MornSoundVolumeType> onVolumeChanged)
        {
            _onLocalizeChanged = onLocalizeChanged;
            _onFullScreenChanged = onFullScreenChanged;
            _onResolutionChanged = onResolutionChanged;
            _onTimingChanged = onTimingChanged;
            _onVolumeChanged = onVolumeChanged;
        }

        /// <summary>
        /// A missing key is added with Const.DefaultVolume, so the first read grows both lists and
        /// later reads return that stored value. IndexOf finds the first matching key.
        /// </summary>
        public float LoadVolume(MornSoundVolumeType key)
        {
            var index = VolumeKeyList.IndexOf(key.Key);
            if (index >= 0) return VolumeValueList[index];

            VolumeKeyList.Add(key.Key);
            VolumeValueList.Add(Const.DefaultVolume);
            return Const.DefaultVolume;
        }

        /// <summary>
        /// Updates the pair in place or appends a new one, then notifies with the key rather than
        /// the value, so listeners read the volume back to learn it.
        /// </summary>
        public void SaveVolume(MornSoundVolumeType key,float volumeRate)
        {
            var index = VolumeKeyList.IndexOf(key.Key);
            if (index >= 0)
            {
                VolumeValueList[index] = volumeRate;
            }
            else
            {
                VolumeKeyList.Add(key.Key);
                VolumeValueList.Add(volumeRate);
            }
            _onVolumeChanged?.OnNext(key);
        }

        /// <summary>
        /// The entry with the same MusicName is replaced as a whole, not merged, so callers pass a
        /// complete result; unknown songs are appended.
        /// </summary>
        public void RegisterResult(SaveMusicResult result)
        {
            var currentIndex = ScoreList.FindIndex(s => s.MusicName == result.MusicName);

            if (currentIndex >= 0)
            {
                ScoreList[currentIndex] = result;
                return;
            }

            ScoreList.Add(result);
        }

        /// <summary>
        /// Results are keyed by the MusicMemo asset's name. A missing song gets a new result with
        /// four empty difficulty statuses, stored before it is returned, so changes to the returned
        /// object change the saved list.
        /// </summary>
        public SaveMusicResult GetResult(MusicMemo musicMemo)
        {
            var musicName = musicMemo.name;
            var currentIndex = ScoreList.FindIndex(s => s.MusicName == musicName);

            if (currentIndex >= 0)
            {
                return ScoreList[currentIndex];
            }

            var newResult = new SaveMusicResult
            {
                MusicName = musicName,
                Easy = new SaveMusicResult.ResultStatus(),
                Normal = new SaveMusicResult.ResultStatus(),
                Hard = new SaveMusicResult.ResultStatus(),
                VeryHard = new SaveMusicResult.ResultStatus()
            };
            ScoreList.Add(newResult);
            return newResult;
        }

        /// <summary>
        /// Creates no entry; it is true only if a stored result for this name has any difficulty
        /// cleared.
        /// </summary>
        public bool HasCleared(MusicMemo musicMemo)
        {
            var musicName = musicMemo.name;
            return ScoreList.Any(x => x.MusicName == musicName && x.HasClearAny);
        }

        /// <summary>
        /// A prefixed key is stored rather than the bare name, and the IsUnlocked check keeps each
        /// key in the list at most once.
        /// </summary>
        public void Unlock(MusicMemo musicMemo)
        {
            if(IsUnlocked(musicMemo)) return;
            
            var key = "IsMusicUnlocked_" + musicMemo.name;
            UnlockMusicList.Add(key);
        }

        public bool IsUnlocked(MusicMemo musicMemo)
        {
            var key = "IsMusicUnlocked_" + musicMemo.name;
            return UnlockMusicList.Contains(key);
        }

        /// <summary>
        /// Same replace-or-append rule as RegisterResult, matched by CharacterName.
        /// </summary>
        public void RegisterCharacterAffinity(SaveCharacterAffinity charaAffinity)
        {
            var currentIndex = CharacterAffinityList.FindIndex(s => s.CharacterName == charaAffinity.CharacterName);

            if (currentIndex >= 0)
            {
                CharacterAffinityList[currentIndex] = charaAffinity;
                return;
            }

            CharacterAffinityList.Add(charaAffinity);
        }

        /// <summary>
        /// A missing character gets a new affinity that is stored before it is returned.
        /// </summary>
        public SaveCharacterAffinity GetCharacterAffinity(string characterName)
        {
            var currentIndex = CharacterAffinityList.FindIndex(c => c.CharacterName == characterName);

            if (currentIndex >= 0)
            {
                return CharacterAffinityList[currentIndex];
            }

            var newCharacterAffinity = new SaveCharacterAffinity(characterName);
            CharacterAffinityList.Add(newCharacterAffinity);
            return newCharacterAffinity;
        }

        /// <summary>
        /// Three reserved keys never touch the list: "None" and "FALSE" read as false and "TRUE" as
        /// true; any other key counts as registered when SaveFlagList contains it.
        /// </summary>
        public bool IsRegistered(MornSaveFlag saveFlag)
        {
            if (saveFlag.Key == "None") return false;
            if (saveFlag.Key == "TRUE") return true;
            if (saveFlag.Key == "FALSE") return false;
            return SaveFlagList.Contains(saveFlag.Key);
        }

        /// <summary>
        /// Reserved keys are never stored, and a key already present is not added again.
        /// </summary>
        public void RegisterFlag(MornSaveFlag saveFlag)
        {
            if (saveFlag.Key == "None") return;
            if (saveFlag.Key == "TRUE") return;
            if (saveFlag.Key == "FALSE") return;
            if (IsRegistered(saveFlag)) return;

            SaveFlagList.Add(saveFlag.Key);
        }
    }
    
    /// <summary>
    /// Each of the four routes keeps its own list of cleared step indices; the Last fields are
    /// plain values with no logic here.
    /// </summary>
    [Serializable]
    public class SaveData_Map
    {
        [SerializeField] private List<int> _seikaClearStageNum = new();
        [SerializeField] private List<int> _hikaruClearStageNum = new();
        [SerializeField] private List<int> _daiaClearStageNum = new();
        [SerializeField] private List<int> _otherClearStageNum = new();
        
        public int LastSeikaStep;
        public int LastHikaruStep;
        public int LastDaiaStep;
        public CharacterType LastFocusChara;

        /// <summary>
        /// An enum value outside the four routes throws ArgumentOutOfRangeException, as in
        /// CanExecute and ClearStep.
        /// </summary>
        public bool StepCleared(MapStepType stepType, int index)
        {
            return stepType switch
            {
                MapStepType.Seika => _seikaClearStageNum.Contains(index),
                MapStepType.Hikaru => _hikaruClearStageNum.Contains(index),
                MapStepType.Daia => _daiaClearStageNum.Contains(index),
                MapStepType.Other => _otherClearStageNum.Contains(index),
                _ => throw new ArgumentOutOfRangeException(nameof(stepType), stepType, null)
            };
        }

        /// <summary>
        /// On the three character routes step 0 is always open and step n needs n - 1 cleared on
        /// the same route. Other has no step-0 exception and needs index - 1 cleared on all three
        /// character routes, not on its own list; e.g. Other step 2 opens once Seika, Hikaru and
        /// Daia each have step 1 cleared.
        /// </summary>
        public bool CanExecute(MapStepType stepType, int index)
        {
            return stepType switch
            {
                MapStepType.Seika => index == 0 || _seikaClearStageNum.Contains(index - 1),
                MapStepType.Hikaru => index == 0 || _hikaruClearStageNum.Contains(index - 1),
                MapStepType.Daia => index == 0 || _daiaClearStageNum.Contains(index - 1),
                MapStepType.Other => _seikaClearStageNum.Contains(index - 1) &&
                                     _hikaruClearStageNum.Contains(index - 1) &&
                                     _daiaClearStageNum.Contains(index - 1),
                _ => throw new ArgumentOutOfRangeException(nameof(stepType), stepType, null)
            };
        }
        
        /// <summary>
        /// Each index is added once, so repeating a clear changes nothing; list order is the order
        /// of clearing, not index order.
        /// </summary>
        public void ClearStep(MapStepType stepType, int index)
        {
            switch (stepType)
            {
                case MapStepType.Seika:
                    if (!_seikaClearStageNum.Contains(index))
                        _seikaClearStageNum.Add(index);
                    break;
                case MapStepType.Hikaru:
                    if (!_hikaruClearStageNum.Contains(index))
                        _hikaruClearStageNum.Add(index);
                    break;
                case MapStepType.Daia:
                    if (!_daiaClearStageNum.Contains(index))
                        _daiaClearStageNum.Add(index);
                    break;
                case MapStepType.Other:
                    if (!_otherClearStageNum.Contains(index))
                        _otherClearStageNum.Add(index);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stepType), stepType, null);
            }
        }
    }
}
