/*
 * Plays a cut-scene video with a frame counter and subtitles on top, and a skip input that jumps
 * ahead to chapter start frames. LoadAsync must run first. It assigns the clip, reads chapter
 * start frames and subtitle frame ranges from the localization settings, resets both texts, and
 * waits for the player to be prepared. PlayStart begins playback and sets IsPlaying. PlayUpdate is
 * then called each frame: it handles skip, refreshes the texts, and stops once the last frame is
 * reached. Subtitles are shown through one cursor that only moves forward, so they appear in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using MornEditor;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash.CutScene
{
    public sealed class CutSceneController : MonoBehaviour
    {
        /// <summary>
        /// Registered in CutSceneService by the skip handler and the cut-scene states when the
        /// service holds no info.
        /// </summary>
        [SerializeField]
        private CutSceneInfo _debugCutScene;

        [SerializeField]
        private AudioClip _skipSe;

        [Header("Settings")]
        [SerializeField]
        private VideoPlayer _videoPlayer;

        [SerializeField]
        private TMP_Text _frameText;

        [SerializeField]
        private TMP_Text _subtitleText;

        /// <summary>
        /// The fields below are inspector-only mirrors of the loaded state. They are rebuilt by
        /// LoadAsync and read while playing.
        /// </summary>
        [Header("Preview")]
        [SerializeField]
        [ReadOnly]
        private CutSceneInfo _current;

        [SerializeField]
        [ReadOnly]
        private int _subtitleIndex;

        [SerializeField]
        [ReadOnly]
        private List<int> _skipFrames;

        [SerializeField]
        [ReadOnly]
        private List<CutSceneSubtitle> _subtitles;

        [Inject]
        private SaveManager _saveManager;

        [Inject]
        private InputUtil _input;

        [Inject]
        private CommonSeSource _seSource;

        [Inject]
        private FirebaseService _firebaseService;

        [Inject]
        private CutSceneService _service;

        public CutSceneInfo DebugCutScene => _debugCutScene;

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// When the info or its clip is null, this logs and returns without preparing the player. A
        /// key that fails to look up or parse is logged and skipped, so the remaining entries still
        /// load.
        /// </summary>
        public async UniTask LoadAsync(CutSceneInfo cutSceneInfo, CancellationToken ct)
        {
            if (cutSceneInfo == null)
            {
                Debug.LogError("CutSceneInfo is null.");
                return;
            }

            _current = cutSceneInfo;

            _videoPlayer.clip = _current.Video;
            if (_videoPlayer.clip == null)
            {
                Debug.LogError("Video clip is null in CutSceneInfo.");
                return;
            }

            // One start frame per chapter key, taken from the "startFrame" column. Keys that fail
            // are left out, so a skip lands on the next chapter that did parse.
            _skipFrames.Clear();
            foreach (var chapter in _current.ChapterKeys)
            {
                try
                {
                    var text = MornGlobal.MornGlobalBase<MornLocalize.MornLocalizeGlobal>.I.Settings.Get("startFrame", chapter);
                    _skipFrames.Add(int.Parse(text));
                }
                catch (Exception ex)
                {
                    Debug.LogError($"チャプターの変換中にエラー発生 '{chapter}': {ex.Message}");
                }
            }

            _subtitleIndex = 0;
            _subtitles.Clear();
            foreach (var cutSceneTextKey in _current.TextKeys)
            {
                try
                {
                    var subtitleSource = MornGlobal.MornGlobalBase<MornLocalize.MornLocalizeGlobal>.I.Settings.Get(_saveManager.Current.Language, cutSceneTextKey);
                    // Replaces the wave dash character with the fullwidth tilde before the text is
                    // stored.
                    subtitleSource = subtitleSource.Replace("〜", "～");
                    var startFrameText = MornGlobal.MornGlobalBase<MornLocalize.MornLocalizeGlobal>.I.Settings.Get("startFrame", cutSceneTextKey);
                    var endFrameText = MornGlobal.MornGlobalBase<MornLocalize.MornLocalizeGlobal>.I.Settings.Get("endFrame", cutSceneTextKey);
                    // Start and end are inclusive bounds used by PlaySubtitle. If either one fails
                    // to parse, the whole subtitle is dropped.
                    var subtitle = new CutSceneSubtitle(int.Parse(startFrameText), int.Parse(endFrameText), subtitleSource);
                    _subtitles.Add(subtitle);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"字幕の変換中にエラー発生 '{cutSceneTextKey}': {ex.Message}");
                }
            }

            // Rewinds to frame 0 and blanks both texts, so a controller that is loaded again
            // starts from a clean display.
            _videoPlayer.playOnAwake = false;
            _videoPlayer.isLooping = false;
            _videoPlayer.frame = 0;
            _frameText.text = "Frame: 0";
            _subtitleText.text = string.Empty;

            // Prepare completes asynchronously, so the loop polls once per frame. Cancelling ct
            // ends the wait by throwing out of the yield.
            _videoPlayer.Prepare();
            while (!_videoPlayer.isPrepared)
            {
                await UniTask.Yield(ct);
            }
        }

        public void PlayStart()
        {
            if (_videoPlayer.clip == null)
            {
                Debug.LogError("Video clip is not set.");
                return;
            }

            _videoPlayer.Play();
            IsPlaying = true;
        }

        /// <summary>
        /// Does nothing until PlayStart has set IsPlaying. It also returns at once after
        /// StopCutScene.
        /// </summary>
        public void PlayUpdate()
        {
            if (!IsPlaying)
            {
                return;
            }

            var frame = _videoPlayer.frame;

            if (_input.OptionPressed)
            {
                _seSource.Play(_skipSe);
                // Example: with skip frames [0, 300, 900] at frame 450, Find returns 900. At frame
                // 950 nothing is greater, so Find returns 0 and the else branch is taken.
                var nextFrame = _skipFrames.Find(f => f > frame);
                if (nextFrame != 0)
                {
                    _videoPlayer.frame = nextFrame;
                    // The local frame is set too, so the text, subtitle and end check below use
                    // the seek target within this same call.
                    frame = nextFrame;
                }
                else
                {
                    // The cast to long avoids unsigned arithmetic on frameCount. Landing on the
                    // last frame makes the end check below true, so playback stops in this call.
                    _videoPlayer.frame = (long)_videoPlayer.frameCount - 1;
                    frame = (long)_videoPlayer.frameCount - 1;
                }

                // Falls back to the debug cut scene when none was set, so the skip timestamp
                // always has a name to use.
                var cutSceneInfo = _service.CutSceneInfo;
                if (cutSceneInfo == null)
                {
                    _service.SetCutSceneInfo(DebugCutScene);
                    cutSceneInfo = _service.CutSceneInfo;
                }

                _firebaseService.SetTimeStamp($"CutScene_{cutSceneInfo.name}_Skip");
            }

            _frameText.text = $"Frame: {frame}";

            PlaySubtitle((int)frame);

            // The last frame index is frameCount - 1. Once it is reached, IsPlaying turns false
            // and later PlayUpdate calls return at once.
            if (frame >= (long)_videoPlayer.frameCount - 1)
            {
                StopCutScene();
            }
        }

        private void StopCutScene()
        {
            IsPlaying = false;
            _videoPlayer.Stop();
        }

        /// <summary>
        /// Shows the subtitle at _subtitleIndex while frame is within its inclusive range. Once
        /// frame passes the end, the method advances the cursor, clears the text and recurses, so
        /// one large skip walks past every elapsed subtitle. Example: with subtitles [10–50, 60–90]
        /// at frame 70, index 0 has ended, so the text is cleared, the cursor moves to 1, and 60 ≤
        /// 70 ≤ 90 shows the second subtitle. Before a subtitle's start frame nothing changes.
        /// Recursion stops when the cursor runs past the list.
        /// </summary>
        private void PlaySubtitle(int frame)
        {
            var subtitle = _subtitles.Count > _subtitleIndex ? _subtitles[_subtitleIndex] : null;

            if (subtitle == null)
            {
                return;
            }

            var startFrame = subtitle.StartFrame;
            var endFrame = subtitle.EndFrame;

            if (startFrame <= frame && frame <= endFrame)
            {
                if (_subtitleText.text != subtitle.Subtitle)
                {
                    _subtitleText.text = subtitle.Subtitle;
                }
            }
            else if (frame > endFrame)
            {
                _subtitleIndex++;
                _subtitleText.text = string.Empty;
                PlaySubtitle(frame);
            }
        }

        /// <summary>
        /// Marked Serializable so the subtitle list appears in the inspector preview.
        /// </summary>
        [Serializable]
        private class CutSceneSubtitle
        {
            public int StartFrame;
            public int EndFrame;
            public string Subtitle;

            public CutSceneSubtitle(int startFrame, int endFrame, string subtitle)
            {
                StartFrame = startFrame;
                EndFrame = endFrame;
                Subtitle = subtitle;
            }
        }
    }
}
