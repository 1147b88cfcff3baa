/*
 * Wraps IMornInput with fixed action names so callers read named properties instead of passing
 * strings. The Pressing properties query IsPressingAny and the Pressed ones query IsPressedAny.
 * Submit exposes both forms.
 */
using MornInput;

namespace MomottoCrash
{
    public class InputUtil
    {
        private readonly IMornInput _input;

        public bool UpPressing => _input.IsPressingAny("Up");
        public bool DownPressing => _input.IsPressingAny("Down");
        public bool LeftPressing => _input.IsPressingAny("Left");
        public bool RightPressing => _input.IsPressingAny("Right");
        public bool ChangePressed => _input.IsPressedAny("Change");
        public bool SubmitPressed => _input.IsPressedAny("Submit");
        public bool SubmitPressing => _input.IsPressingAny("Submit");
        public bool OptionPressed => _input.IsPressedAny("Option");
        public bool PausePressed => _input.IsPressedAny("Pause");
        public InputUtil(IMornInput input)
        {
            _input = input;
        }
    }
}
