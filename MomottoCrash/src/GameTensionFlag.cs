/*
 * Moves and rotates a flag between a start pose and an end pose as a rate changes, shaping each
 * axis and the rotation with its own curve.
 */
using UnityEngine;

namespace MomottoCrash
{
    public class GameTensionFlag : MonoBehaviour
    {
        [SerializeField] private AnimationCurve _xCurve;
        [SerializeField] private AnimationCurve _yCurve;
        [SerializeField] private AnimationCurve _rotCurve;
        [SerializeField] private AnimationCurve _rateCurve;

        [SerializeField] Vector2 _startPos;
        [SerializeField] Vector2 _endPos;

        [SerializeField] float _startRot;
        [SerializeField] float _endRot;

        public void UpdateFlag(float rate)
        {
            // If any curve is missing, the transform is left unchanged.
            if (_xCurve == null || _yCurve == null || _rotCurve == null || _rateCurve == null)
            {
                return;
            }
            // The rate is remapped first, and then each curve shapes it again. For example, if the
            // rate curve gives 0.5 and the x curve gives 1 at 0.5, x becomes _endPos.x. Lerp
            // clamps its input to 0 to 1.
            rate = _rateCurve.Evaluate(rate);
            var pos = new Vector2(Mathf.Lerp(_startPos.x, _endPos.x, _xCurve.Evaluate(rate)),
                Mathf.Lerp(_startPos.y, _endPos.y, _yCurve.Evaluate(rate)));

            var rot = Mathf.Lerp(_startRot, _endRot, _rotCurve.Evaluate(rate));

            transform.localPosition = pos;
            transform.localRotation = Quaternion.Euler(0, 0, rot);
        }
    }
}
