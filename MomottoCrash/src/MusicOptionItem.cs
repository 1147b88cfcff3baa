/*
 * One row of the music options screen, bound to a category. It shows the localized label and the
 * current value from the save data. When selected or deselected it switches cursor sprites and
 * text colors from the shared config. On a value change it steps the high speed rate or the timing
 * offset within the database's limits, saves, and redraws the value.
 */
using MornLocalize;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class MusicOptionItem : MonoBehaviour
    {
        public enum musicOptionCategory
        {
            highspeed,
            timing,
            fastslow,
            soulVoice,
        }

        [SerializeField] private OptionDatabase _optionDatabase;

        [SerializeField] private MornLocalizeString _keyItem;

        [SerializeField] private MornLocalizeString _keyDescription;

        [SerializeField] private OptionSelectConfig _config;

        [SerializeField] private TextMeshProUGUI _textItem;

        [SerializeField] private TextMeshProUGUI _textValue;

        [SerializeField] private Image _cursorLeft;

        [SerializeField] private Image _cursorRight;

        [SerializeField] private musicOptionCategory _category;

        [Inject] private SaveManager _saveManager;


        private void Start()
        {
            _textItem.text = _keyItem.Get(_saveManager.Current.Language);
            SetValue();
        }

        /// <summary>
        /// Returns the localized description instead of setting it, so the controller can show it
        /// in its shared description text.
        /// </summary>
        public string OnSelect()
        {
            _cursorLeft.sprite = _config._selectedCursor;
            // SetNativeSize makes each cursor image take the size of its newly assigned sprite.
            _cursorLeft.SetNativeSize();
            _cursorRight.sprite = _config._selectedCursor;
            _cursorRight.SetNativeSize();

            _textItem.color = _config._selectedColor;
            // The value text is optional here, so rows without one can still be highlighted.
            if (_textValue != null) _textValue.color = _config._selectedColor;

            return _keyDescription.Get(_saveManager.Current.Language);
        }

        public void OnDeselect()
        {
            _cursorLeft.sprite = _config._deselectedCursor;
            _cursorLeft.SetNativeSize();
            _cursorRight.sprite = _config._deselectedCursor;
            _cursorRight.SetNativeSize();

            _textItem.color = _config._deselectedColor;
            if (_textValue != null) _textValue.color = _config._deselectedColor;
        }

        public void OnValueChange(bool isUp)
        {
            switch (_category)
            {
                case musicOptionCategory.highspeed:
                    // The new rate is computed on a copy. If it would leave the range from Min to
                    // Max, the method returns before saving or redrawing, so the stored value
                    // never steps out of range. For example, with a step of 0.5 and a max of 3,
                    // 2.5 goes to 3.0 and the next press is refused.
                    var highSpeedRate = _saveManager.Current.HighSpeedRate;
                    if (isUp)
                    {
                        highSpeedRate += _optionDatabase.HighSpeedRateStep;
                    }
                    else
                    {
                        highSpeedRate -= _optionDatabase.HighSpeedRateStep;
                    }

                    if (highSpeedRate < _optionDatabase.HighSpeedRateMin ||
                        highSpeedRate > _optionDatabase.HighSpeedRateMax)
                    {
                        return;
                    }

                    _saveManager.Current.HighSpeedRate = highSpeedRate;
                    break;
                case musicOptionCategory.timing:
                    Debug.Log(_saveManager.Current.TimingOffset);
                    var timingOffset = _saveManager.Current.TimingOffset;
                    if (isUp)
                    {
                        timingOffset += _optionDatabase.TimingOffsetRateStep;
                    }
                    else
                    {
                        timingOffset -= _optionDatabase.TimingOffsetRateStep;
                    }

                    // The same bounds check as for the high speed rate, using the timing offset
                    // limits.
                    if (timingOffset < _optionDatabase.TimingOffsetRateMin ||
                        timingOffset > _optionDatabase.TimingOffsetRateMax)
                    {
                        return;
                    }

                    _saveManager.Current.TimingOffset = timingOffset;
                    break;
            }

            // Reached only when the value was changed or the category has no case above;
            // out-of-range steps have already returned.
            _saveManager.Save();
            SetValue();
        }

        public void SetValue()
        {
            switch (_category)
            {
                case musicOptionCategory.highspeed:
                    // Shown with one decimal place, so a rate of 1.5 appears as x1.5.
                    _textValue.text = "x" + _saveManager.Current.HighSpeedRate.ToString("F1");
                    break;
                case musicOptionCategory.timing:
                    // The offset is multiplied by 1000 and shown in whole ms with an explicit
                    // sign: 0.015 gives +15ms, -0.02 gives -20ms, and exactly zero gives -+0ms.
                    if (_saveManager.Current.TimingOffset == 0)
                    {
                        _textValue.text = "-+" + (_saveManager.Current.TimingOffset * 1000).ToString("F0") + "ms";
                    }
                    else if (_saveManager.Current.TimingOffset > 0)
                    {
                        _textValue.text = "+" + (_saveManager.Current.TimingOffset * 1000).ToString("F0") + "ms";
                    }
                    else
                    {
                        _textValue.text = (_saveManager.Current.TimingOffset * 1000).ToString("F0") + "ms";
                    }

                    break;
            }
        }
    }
}
