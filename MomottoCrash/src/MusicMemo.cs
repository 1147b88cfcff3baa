/*
 * Holds per-song data as an asset. It stores a localized name, beat data with an optional story
 * override, a chart and level number for each of four difficulties, and lines with durations. It
 * also holds flags, images and a preview clip. GetMusicName and TryGetSerif return localized text
 * in the language passed in.
 */
using System.Collections.Generic;
using MornBeat;
using MornEditor;
using MornLocalize;
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "MusicMemo", menuName = "MusicMemo")]
    public sealed class MusicMemo : ScriptableObject
    {
        [SerializeField, MornEditor.Label("ストーリー時の上書きがあれば")] public MornBeatMemoSo StoryBeatMemo;

        [SerializeField] private MornLocalizeString key;

        [System.Serializable]
        private class SerifInfo
        {
            public MornLocalizeString Serif;
            public float Duration;
        }

        [SerializeField] private List<SerifInfo> _serifs = new();

        /// <summary>
        /// Looks up a line by its position in _serifs and returns its text in the given language
        /// together with its stored duration.
        /// </summary>
        public bool TryGetSerif(int index, string language, out string text, out float duration)
        {
            // An out-of-range index yields empty text, a zero duration and false; this covers any
            // negative index and any index on an empty list. Callers can therefore step the index
            // upward until the method returns false.
            if (index < 0 || index >= _serifs.Count)
            {
                text = string.Empty;
                duration = 0f;
                return false;
            }

            var serif = _serifs[index];
            text = serif.Serif.Get(language);
            duration = serif.Duration;
            return true;
        }

        [SerializeField] public MornBeatMemoSo BeatMemo;

        [SerializeField] public TextAsset EasyMusicScore;
        [SerializeField] public int EasyDifficulity;
        [SerializeField] public TextAsset NormalMusicScore;
        [SerializeField] public int NormalDifficulity;
        [SerializeField] public TextAsset HardMusicScore;
        [SerializeField] public int HardDifficulity;
        [SerializeField] public TextAsset VeryHardMusicScore;
        [SerializeField] public int VeryHardDifficulity;

        [SerializeField] public string SaveKey;
        [SerializeField] public bool isTutorial;
        [SerializeField] public bool isDbg;
        [SerializeField] public bool isDestroyMode;

        [Header("画像系")]
        [SerializeField] public Sprite Jacket;

        [SerializeField] public Sprite JacketHidden;

        [SerializeField] public Sprite Background;
        
        [Header("楽曲プレビュー")]
        [SerializeField] public AudioClip Preview;

        public string GetMusicName(string language) => key.Get(language);
    }
}
