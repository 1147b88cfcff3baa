/*
 * MonoBehaviour that owns the live SaveData, loading it on the first read of Current and routing
 * its change notifications to observables others subscribe to. Load reads the stored file or else
 * creates defaults and saves them at once, and every instance it keeps gets SetSubject. Initialize
 * registers debug GUI entries once; ResetData and ResetStoryData replace parts of the data and
 * write it back. It also acts as the sound system's volume store by forwarding to SaveData.
 */
using System;
using System.IO;
using MornDebug;
using MornSave;
using MornSound;
using MornUtil;
using UniRx;
using UnityEngine;
using VContainer;
using Object = UnityEngine.Object;

namespace MomottoCrash
{
    public sealed class SaveManager : MonoBehaviour, IMornSoundVolumeSaver
    {
        /// <summary>
        /// The subjects live here rather than in SaveData, so subscriptions to the observables
        /// below survive when ResetData swaps in a new SaveData.
        /// </summary>
        private readonly ISubject<string> _onLocalizeChanged = new Subject<string>();
        private readonly ISubject<bool> _onFullScreenChanged = new Subject<bool>();
        private readonly ISubject<Vector2> _onResolutionChanged = new Subject<Vector2>();
        private readonly ISubject<float> _onTimingChanged = new Subject<float>();
        private readonly ISubject<MornSoundVolumeType> _onVolumeChanged = new Subject<MornSoundVolumeType>();

        private bool _isInitialized;

        private SaveData _current;
        /// <summary>
        /// The first read calls Load, which assigns _current itself; later reads return the cached
        /// instance.
        /// </summary>
        public SaveData Current => _current ??= Load();

        public IObservable<string> OnLocalizeChanged => _onLocalizeChanged;
        public IObservable<bool> OnFullScreenChanged => _onFullScreenChanged;
        public IObservable<Vector2> OnResolutionChanged => _onResolutionChanged;
        public IObservable<float> OnTimingChanged => _onTimingChanged;
        public IObservable<MornSoundVolumeType> OnVolumeChanged => _onVolumeChanged;

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// The flag makes repeated calls, such as a manual call and Awake, register the debug GUI
        /// only once; each entry is tied to this object's destroyCancellationToken.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized) return;
            _isInitialized = true;

            MornDebugCore.RegisterGUI("セーブマネージャ/データ確認",
                () => { Current.DrawInspector(); }, destroyCancellationToken);

            MornDebugCore.RegisterGUI("セーブマネージャ/データコピー", () =>
            {
                if (GUILayout.Button("クリップボードにコピー"))
                {
                    // This reads _current directly, so it serializes whatever is loaded without
                    // triggering a load.
                    GUIUtility.systemCopyBuffer = JsonUtility.ToJson(_current);
                    Debug.Log("セーブデータをクリップボードに貼り付けました");
                }
            }, destroyCancellationToken);

            // Deletes the save directory and all PlayerPrefs, resets achievements, then quits; a
            // failed directory delete is only logged and the remaining steps still run.
            MornDebugCore.RegisterGUI("セーブマネージャ/データ完全削除", () =>
            {
                if (GUILayout.Button("実績を含む完全初期化 & ゲーム終了"))
                {
                    try
                    {
                        var dirPath = MornSaveUtil.GetSaveDirPath();
                        if (Directory.Exists(dirPath))
                        {
                            Directory.Delete(dirPath, true);
                            Debug.Log($"セーブディレクトリを削除しました: {dirPath}");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"セーブディレクトリの削除に失敗: {e.Message}");
                    }

                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                    Debug.Log("PlayerPrefsを削除しました");

                    AchievementService.ResetAchievement();

                    MornApp.Quit();
                }
            }, destroyCancellationToken);
        }

        private SaveData CreateInstance()
        {
            // New data always starts at 1920x1080 with language "jp".
            var nativeSafeAreaSize = new Vector2Int(1920, 1080);

            return SaveData.CreateNew(Const.SaveVer,
                "jp",
                nativeSafeAreaSize);
        }

        private SaveData Load()
        {
            // TryLoad writes straight into _current and leaves null on failure, so defaults are
            // created and saved right away.
            if (!SaveManagerUtil.TryLoad(out _current))
            {
                _current = CreateInstance();
                Save();
            }

            _current.SetSubject(_onLocalizeChanged, _onFullScreenChanged, _onResolutionChanged, _onTimingChanged,
                _onVolumeChanged);
            return _current;
        }

        public void Save()
        {
            SaveManagerUtil.Save(_current);
        }

        /// <summary>
        /// Keeps version, language confirmation, language, full screen, resolution, timing offset
        /// and volumes, and drops everything else; HighSpeedRate is not copied, so it goes back to
        /// 1, and the panel seed is drawn anew.
        /// </summary>
        public void ResetData()
        {
            var lastData = Current;
            _current = CreateInstance();
            _current.SaveVer = lastData.SaveVer;
            _current.SystemLanguageConfirmed = lastData.SystemLanguageConfirmed;
            // The new instance has no subjects until SetSubject below, so these property
            // assignments raise no notifications.
            _current.Language = lastData.Language;
            _current.FullScreen = lastData.FullScreen;
            _current.Resolution = lastData.Resolution;
            _current.TimingOffset = lastData.TimingOffset;
            // The volumes are copied into the new instance's own lists, so the old and new data
            // share no list.
            _current.VolumeKeyList.Clear();
            _current.VolumeKeyList.AddRange(lastData.VolumeKeyList);
            _current.VolumeValueList.Clear();
            _current.VolumeValueList.AddRange(lastData.VolumeValueList);
            _current.SetSubject(_onLocalizeChanged, _onFullScreenChanged, _onResolutionChanged, _onTimingChanged,
                _onVolumeChanged);

            // The whole save directory is deleted recursively before Save writes the core file
            // again, so anything else stored there is removed as well.
            try
            {
                var dirPath = MornSaveUtil.GetSaveDirPath();
                if (Directory.Exists(dirPath))
                {
                    Directory.Delete(dirPath, true);
                    Debug.Log($"セーブディレクトリを削除しました: {dirPath}");
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"セーブディレクトリの削除に失敗: {e.Message}");
            }

            Save();
        }

        /// <summary>
        /// Reading Current loads the save first if nothing has read it yet.
        /// </summary>
        public void ResetStoryData()
        {
            // Clears story flags and map progress but keeps scores, unlocks, affinities and
            // settings.
            Current.SaveFlagList.Clear();
            _current.MapData = new  SaveData_Map();
            Save();
        }

        /// <summary>
        /// The explicit interface members go through Current, so a volume read or write loads the
        /// save if nothing has yet.
        /// </summary>
        float IMornSoundVolumeSaver.Load(MornSoundVolumeType key)
        {
            return Current.LoadVolume(key);
        }

        void IMornSoundVolumeSaver.Save(MornSoundVolumeType key, float volumeRate)
        {
            Current.SaveVolume(key, volumeRate);
        }
    }
}
