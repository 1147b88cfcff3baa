/*
 * Counts a result number up from zero to the value stored for its result type over a set duration.
 * Each step is shown in an image text, and elapsed time is reported as progress.
 */
using System;
using Arbor;
using DG.Tweening;
using MornArbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Result
{
    public class ResultSetProcess : ProcessBase
    {
        [SerializeField] private ImageText _imageText;
        [SerializeField] private ResultType _resultType;
        [SerializeField] private float _duration;

        [Inject] private ResultHolder _resultHolder;

        private float _startTime;
        private int _score;
        private Tween _tween;

        /// <summary>
        /// Elapsed time over duration, not clamped: with a 2 second duration, 1 second in gives 0.5
        /// and 3 seconds in gives 1.5.
        /// </summary>
        public override float Progress => (Time.time - _startTime) / _duration;

        public override void OnStateBegin()
        {
            _startTime = Time.time;
            _score = 0;
            _tween = DOTween.To(() => _score, x =>
                {
                    _score = x;
                    _imageText.Set(_score);
                },
                _resultHolder.GetResult(_resultType), _duration);
        }

        public override void OnStateEnd()
        {
            // Stops the count wherever it is and shows the target value, so leaving the state
            // early still ends on the full number.
            _tween?.Kill();
            _imageText.Set(_resultHolder.GetResult(_resultType));
        }
    }
}
