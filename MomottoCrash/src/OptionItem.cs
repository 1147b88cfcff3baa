/*
 * One row of the settings screen that steps a bounded integer index through one setting and writes
 * the result straight into the save data. SetCurrentIndex derives the index and its upper bound
 * from the saved value. SetValue redraws the row from the saved value. OnValueChange moves the
 * index, converts it back into a setting, then saves and redraws. OnSelect and OnDeselect only
 * restyle the row from the shared OptionSelectConfig. Start must run SetCurrentIndex before
 * SetValue, because the resolution display compares the saved value with the list entry at the
 * current index.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;
using VContainer;

namespace MomottoCrash
{
    /// <summary>
    /// One adjustable row: it maps a bounded index 0.._maxIdx onto a saved setting and shows
    /// that setting.
    /// </summary>
    public class OptionItem : MonoBehaviour
    {
        public enum optionCategory
        {
            fullScreen = 0,
            resolution = 1,
            volumeBGM = 2,
            volumeMovie = 3,
            volumeSE = 4,
            volumeVoice = 5,
            language = 6
        }

        [SerializeField] private AudioMixer _audioMixer;

        [SerializeField] private OptionSelectConfig _config;

        [SerializeField] private TextMeshProUGUI _textItem;
        [SerializeField] private TextMeshProUGUI _textValue;

        [SerializeField] private Scrollbar _scrollbar;
        [SerializeField] private Image _sliderImage;

        [SerializeField] private Image _cursorLeft;
        [SerializeField] private Image _cursorRight;

        [SerializeField] private optionCategory _category;
        [Inject] private CommonVoiceSource _voiceSource;

        [Inject] private OptionDatabase _database;

        /// <summary>
        /// Position within 0.._maxIdx: for fullScreen, 0 means ON and 1 OFF; for resolution and
        /// language it indexes the database arrays; for volumes it counts steps.
        /// </summary>
        private int _currentIdx;
        private int _maxIdx;

        [Inject] private SaveManager _saveManager;

        public void Start()
        {
            SetCurrentIndex();
            SetValue();
        }

        public void OnSelect()
        {
            _cursorLeft.sprite = _config._selectedCursor;
            _cursorLeft.SetNativeSize();
            _cursorRight.sprite = _config._selectedCursor;
            _cursorRight.SetNativeSize();

            _textItem.color = _config._selectedColor;
            // Value text and slider image are optional per row, so they are null-checked; the item
            // label and both cursors are restyled in every case.
            if (_textValue != null) _textValue.color = _config._selectedColor;
            if (_sliderImage != null) _sliderImage.color = _config._selectedColor;
        }

        public void OnDeselect()
        {
            _cursorLeft.sprite = _config._deselectedCursor;
            _cursorLeft.SetNativeSize();
            _cursorRight.sprite = _config._deselectedCursor;
            _cursorRight.SetNativeSize();
            _textItem.color = _config._deselectedColor;
            if (_textValue != null) _textValue.color = _config._deselectedColor;
            if (_sliderImage != null) _sliderImage.color = _config._deselectedColor;
        }

        public void OnValueChange(bool isUp)
        {
            //最大値時に上か、最小値時に下だったら何もしない
            if (isUp && _currentIdx == _maxIdx || !isUp && _currentIdx == 0) return;

            // The guard above reads as (up at max) or (down at zero) because && binds tighter than
            // ||. Returning there skips the save, redraw and voice sample at the ends.
            if (isUp) _currentIdx++;
            else _currentIdx--;

            // Keeps the index in range even if SetCurrentIndex produced a value outside
            // 0.._maxIdx.
            _currentIdx = Mathf.Clamp(_currentIdx, 0, _maxIdx);

            switch (_category)
            {
                case optionCategory.fullScreen:
                    // Index 0 maps to fullscreen and any other index to windowed.
                    _saveManager.Current.FullScreen = _currentIdx == 0;
                    break;
                case optionCategory.resolution:
                    // Stores the list entry itself, so after a change the saved resolution matches
                    // an entry and SetValue shows it instead of dashes.
                    var resolutionX = (int)_database._resolution[_currentIdx].x;
                    var resolutionY = (int)_database._resolution[_currentIdx].y;
                    _saveManager.Current.Resolution = new Vector2Int(resolutionX, resolutionY);
                    break;
                case optionCategory.volumeBGM:
                    // Each step is a tenth of full volume: index 7 saves 0.7, and Clamp01 caps any
                    // index above 10 at 1.
                    _saveManager.Current.SaveVolume(_database.Bgm, Mathf.Clamp01(_currentIdx / 10f));
                    break;
                case optionCategory.volumeMovie:
                    _saveManager.Current.SaveVolume(_database.Movie, Mathf.Clamp01(_currentIdx / 10f));
                    break;
                case optionCategory.volumeSE:
                    _saveManager.Current.SaveVolume(_database.Se, Mathf.Clamp01(_currentIdx / 10f));
                    break;
                case optionCategory.volumeVoice:
                    _saveManager.Current.SaveVolume(_database.Voice, Mathf.Clamp01(_currentIdx / 10f));
                    break;
                case optionCategory.language:
                    _saveManager.Current.Language = _database._language[_currentIdx];
                    break;
            }

            // Saved after every single step; SetValue then redraws from the saved data, not from
            // the index.
            _saveManager.Save();
            SetValue();

            // A sample clip plays after each voice volume step so the new level can be heard.
            if (_category == optionCategory.volumeVoice) _voiceSource.Play(_database._sampleVoiceClip);
        }

        /// <summary>
        /// Redraws the row from SaveManager.Current; the language category has no case here, so
        /// this method leaves its value text as it is.
        /// </summary>
        public void SetValue()
        {
            switch (_category)
            {
                case optionCategory.fullScreen:
                    _textValue.text = _saveManager.Current.FullScreen ? "ON" : "OFF";
                    break;

                case optionCategory.resolution:
                    // If the saved resolution matches no list entry, SetCurrentIndex leaves the
                    // index unchanged, so this mismatch check keeps showing dashes until the
                    // player steps to an entry.
                    var resolutionSetting = _saveManager.Current.Resolution;
                    //一致を取っていない場合、"--"を表示
                    if (resolutionSetting.x != _database._resolution[_currentIdx].x
                        || resolutionSetting.y != _database._resolution[_currentIdx].y)
                    {
                        _textValue.text = " -- ";
                    }
                    else
                    {
                        _textValue.text = resolutionSetting.x + " x " + resolutionSetting.y;
                    }

                    break;

                case optionCategory.volumeBGM:
                    // The saved 0..1 volume is used directly as the scrollbar handle size, so 0.5
                    // fills half the track.
                    _scrollbar.size = _saveManager.Current.LoadVolume(_database.Bgm);
                    break;
                case optionCategory.volumeMovie:
                    _scrollbar.size = _saveManager.Current.LoadVolume(_database.Movie);
                    break;
                case optionCategory.volumeSE:
                    _scrollbar.size = _saveManager.Current.LoadVolume(_database.Se);
                    break;
                case optionCategory.volumeVoice:
                    _scrollbar.size = _saveManager.Current.LoadVolume(_database.Voice);
                    break;
            }
        }

        public void SetCurrentIndex()
        {
            switch (_category)
            {
                case optionCategory.fullScreen:
                    // Inverse of the mapping in OnValueChange: ON loads as index 0.
                    _currentIdx = _saveManager.Current.FullScreen ? 0 : 1;
                    _maxIdx = 1;
                    break;

                case optionCategory.resolution:
                    _maxIdx = _database._resolution.Length - 1;
                    var resolution = _saveManager.Current.Resolution;

                    // Linear search for the saved resolution; with no match, _currentIdx keeps its
                    // previous value, which is 0 on first use.
                    for (var i = 0; i < _database._resolution.Length; i++)
                    {
                        if (_database._resolution[i] != resolution) continue;
                        _currentIdx = i;
                        break;
                    }

                    break;

                case optionCategory.volumeBGM:
                    // Volume is turned back into a step count by rounding, e.g. a saved 0.66 times
                    // a length of 10 rounds to step 7.
                    _currentIdx = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Bgm) * Const.VolumeLength);
                    _maxIdx = Const.VolumeLength;
                    break;
                case optionCategory.volumeMovie:
                    _currentIdx = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Movie) * Const.VolumeLength);
                    _maxIdx = Const.VolumeLength;
                    break;
                case optionCategory.volumeSE:
                    _currentIdx = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Se) * Const.VolumeLength);
                    _maxIdx = Const.VolumeLength;
                    break;
                case optionCategory.volumeVoice:
                    _currentIdx = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Voice) * Const.VolumeLength);
                    _maxIdx = Const.VolumeLength;
                    break;
                case optionCategory.language:
                    // Same search as for resolution: an unlisted saved language leaves the index
                    // where it was.
                    _maxIdx = _database._language.Length - 1;
                    var language = _saveManager.Current.Language;

                    for (var i = 0; i < _database._language.Length; i++)
                    {
                        if (_database._language[i] != language) continue;
                        _currentIdx = i;
                        break;
                    }

                    break;
            }
        }
    }
}
