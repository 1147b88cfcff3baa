/*
 * Asset for one cut scene. It holds the video, the chapter and subtitle keys the controller looks
 * up in the localization settings, a save flag marking it as read, a localized title, and a
 * last-movie marker. The debug fields are used only by the AutoAdd editor button, which rebuilds
 * both key lists from numbered ranges.
 */
using System.Collections.Generic;
using MomottoCrash;
using MornEditor;
using MornLocalize;
using MornSave;
using UnityEngine;
using UnityEngine.Video;

namespace MomottoCrash.CutScene
{
    [CreateAssetMenu(fileName = "CutSceneInfo", menuName = "MomottoCrash/CutSceneInfo")]
    public class CutSceneInfo : ScriptableObject
    {
        [SerializeField]
        private VideoClip _video;

        // このムービーに登場するチャプター
        [SerializeField]
        private List<string> _chapterKeys;

        // このムービーで表示する字幕
        [SerializeField]
        private List<string> _textKeys;

        [SerializeField]
        private MornSaveFlag _readSaveFlag;

        [SerializeField]
        private MornLocalizeString _titleKey;

        [SerializeField]
        private bool _isLastMovie;

        [Header("Debug")]
        [SerializeField]
        private string _debugPrefix;

        [SerializeField]
        private Vector2Int _chapterRange;

        [SerializeField]
        private Vector2Int _textRange;

        public VideoClip Video => _video;
        public IReadOnlyList<string> ChapterKeys => _chapterKeys;
        public IReadOnlyList<string> TextKeys => _textKeys;
        public bool IsLastMovie => _isLastMovie;

        /// <summary>
        /// Ranges are inclusive at both ends. Example: prefix "op_", chapter range (1, 3) and text
        /// range (1, 2) give op_chapter1, op_chapter2, op_chapter3 and op_1, op_2. If x is greater
        /// than y, that list is left empty.
        /// </summary>
        [Button]
        private void AutoAdd()
        {
            _chapterKeys ??= new List<string>();
            _textKeys ??= new List<string>();
            _chapterKeys.Clear();
            _textKeys.Clear();

            for (var i = _chapterRange.x; i <= _chapterRange.y; i++)
            {
                _chapterKeys.Add($"{_debugPrefix}chapter{i}");
            }

            for (var i = _textRange.x; i <= _textRange.y; i++)
            {
                _textKeys.Add($"{_debugPrefix}{i}");
            }

            MomottoGlobal.SetDirty(this);
        }

        /// <summary>
        /// IsRead and OnRead both use _readSaveFlag. CutSceneEndState calls OnRead, and map
        /// branching checks IsRead.
        /// </summary>
        public bool IsRead(SaveData saveData)
        {
            return saveData.IsRegistered(_readSaveFlag);
        }

        public void OnRead(SaveData saveData)
        {
            saveData.RegisterFlag(_readSaveFlag);
        }

        public string GetTitle(string language)
        {
            return _titleKey.Get(language);
        }
    }
}
