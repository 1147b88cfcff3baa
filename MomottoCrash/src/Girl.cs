/*
 * Plays one character's press and kick reactions: each action sets the GirlStand state, plays a
 * sound through the injected CommonSeSource and drives the Animator, while Show and Hide slide the
 * object between two serialized positions.
 */
using DG.Tweening;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public sealed class Girl : MonoBehaviour
    {
        [SerializeField] private Animator _girlAnimator;

        [SerializeField] private AudioClip _press;
        [SerializeField] private AudioClip _kick;

        [SerializeField] private GirlStand _girlStand;

        [Inject] private CommonSeSource _sound;

        /// <summary>
        /// Hashed once so the Animator calls skip string lookups.
        /// </summary>
        private static readonly int _pressingHash = Animator.StringToHash("Pressing");
        private static readonly int _kickHash     = Animator.StringToHash("Kicking");

        [SerializeField] private Vector3 _showPosition;
        [SerializeField] private Vector3 _hidePosition;

        public Tween Show(float duration, float delay)
        {
            // Killing first stops an earlier Show or Hide. The tween is returned so callers can
            // chain on it, as GirlController does with OnComplete.
            transform.DOKill();
            return transform.DOMove(_showPosition, duration).SetDelay(delay);
        }

        public void ShowImmediate()
        {
            transform.DOKill();
            transform.position = _showPosition;
        }

        public Tween Hide(float duration, float delay)
        {
            transform.DOKill();
            return transform.DOMove(_hidePosition, duration).SetDelay(delay);
        }

        public void HideImmediate()
        {
            transform.DOKill();
            transform.position = _hidePosition;
        }

        public void Press()
        {
            _girlStand.SetState(GirlStandState.Press);
            _sound.Play(_press, 1f);
            // Pressing and kicking exclude each other: each action clears the other's parameter
            // before setting its own.
            if (_girlAnimator.GetBool(_kickHash))
            {
                _girlAnimator.SetBool(_kickHash, false);
            }

            _girlAnimator.SetBool(_pressingHash, true);
        }

        public void Release()
        {
            // Release does nothing unless a press is active, so a stray release leaves the stand
            // state alone.
            if (_girlAnimator.GetBool(_pressingHash) == false)
            {
                return;
            }

            _girlStand.SetState(GirlStandState.PressRelease);
            _girlAnimator.SetBool(_pressingHash, false);
        }

        public void Kick()
        {
            _girlStand.SetState(GirlStandState.Kick);
            _sound.Play(_kick, 1f);
            if (_girlAnimator.GetBool(_pressingHash))
            {
                _girlAnimator.SetBool(_pressingHash, false);
            }

            // Kick fires Kicking as a trigger, while Press and KickRelease read and clear the same
            // parameter as a bool.
            _girlAnimator.SetTrigger(_kickHash);
        }

        public void KickRelease()
        {
            if (_girlAnimator.GetBool(_kickHash) == false)
            {
                return;
            }

            _girlStand.SetState(GirlStandState.KickRelease);
            _girlAnimator.SetBool(_kickHash, false);
        }

        public void Cat()
        {
            _girlStand.SetState(GirlStandState.Cat);
        }
    }
}
