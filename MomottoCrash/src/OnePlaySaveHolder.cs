/*
 * Holds the state of the current play session, which other code sets and reads: the chosen
 * character, difficulty and mode, the music, map progress and the latest result values. The
 * constructor seeds LatestMusic from the global default, restores a debug skip toggle from
 * PlayerPrefs and registers a debug GUI that writes the toggle back only when it changes.
 */
using MornDebug;
using MornGlobal;
using MornUtil;
using UnityEngine;

namespace MomottoCrash
{
    public sealed class OnePlaySaveHolder
    {
        public OnePlaySaveHolder()
        {
            LatestMusic = MornGlobalBase<MomottoGlobal>.I.DefaultMusicMemo;
            var key = nameof(DebugForceResultSkip);
            // The toggle is stored as 1 or 0 under the property's name; a missing key reads as 0,
            // so the skip starts off.
            DebugForceResultSkip = PlayerPrefs.GetInt(key, 0) == 1;
            MornDebugCore.RegisterGUI("チート/リザルト強制通過", () =>
            {
                var prev = DebugForceResultSkip;
                DebugForceResultSkip = GUILayout.Toggle(DebugForceResultSkip, "リザルト強制成功");
                if (prev != DebugForceResultSkip)
                {
                    PlayerPrefs.SetInt(key, DebugForceResultSkip ? 1 : 0);
                }
            }, MornApp.QuitToken);
        }
        
        public MapStepType CurrentMapStep;
        public int CurrentMapIndex = 0;
        public bool MapClearFlag = false;
        public bool DebugForceResultSkip { get; private set; }
        public MusicMemo LatestMusic { get; private set; }
        public MusicMemo CachedMusic { get; private set; }
        public CharacterType SelectedCharacter { get; set; }
        public DifficultyType SelectedDifficulty { get; set; }
        public MusicRank LatestMusicRank { get; set; }
        public MusicClearType LatestMusicClearType { get; set; }
        public float LatestGaugePercent { get; set; }
        public GameMode CurrentGameMode { get; set; }
        public CutScene.CutSceneInfo ClearCutSceneInfo = null;
        public bool IsFreePlayMode => CurrentGameMode == GameMode.FreePlay;
        public bool IsStoryMode => CurrentGameMode == GameMode.Story;
        /// <summary>
        /// The affinity controller adds this to the character's points, and it overwrites the value
        /// with 10 on a failed rank-D play.
        /// </summary>
        public int LatestAddCharacterAffinityPoint { get; set; }
        public int LatestSelectMainmenuIndex { get; set; }
        public bool NeedTitleCall { get; set; }
        
        public int UpdateRecordScore { get; set; }

        public void SetMusic(MusicMemo music)
        {
            LatestMusic = music;
            CachedMusic = null;
        }
        
        /// <summary>
        /// LatestMusic takes the tutorial while CachedMusic keeps the other memo; SetMusic clears
        /// CachedMusic again.
        /// </summary>
        public void SetTutorial(MusicMemo tutorial , MusicMemo music)
        {
            LatestMusic = tutorial;
            CachedMusic = music;
        }
    }
}
