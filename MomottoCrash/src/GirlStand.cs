/*
 * Maps a GirlStandState to a named clip on SimpleAnimation and remembers the last state set.
 */
using UnityEngine;

namespace MomottoCrash
{
    public class GirlStand : MonoBehaviour
    {
        [SerializeField] private SimpleAnimation _animation;

        /// <summary>
        /// Last state passed to SetState; it is updated after every call, including calls with a
        /// state the switch does not match.
        /// </summary>
        private GirlStandState _prevState;

        public void SetState(GirlStandState state)
        {
            switch (state)
            {
                case GirlStandState.Wait:
                    _animation.Play("Default");
                    break;
                case GirlStandState.Press:
                    // Only a repeated Press or Kick calls Rewind on that clip. A first Press or
                    // Kick, and every other state, calls Play.
                    if (_prevState != state)
                    {
                        _animation.Play("Press");
                    }
                    else
                    {
                        _animation.Rewind("Press");
                    }

                    break;
                case GirlStandState.PressRelease:
                    _animation.Play("PressRelease");
                    break;
                case GirlStandState.Kick:
                    if (_prevState != state)
                    {
                        _animation.Play("Kick");
                    }
                    else
                    {
                        _animation.Rewind("Kick");
                    }

                    break;
                case GirlStandState.KickRelease:
                    _animation.Play("KickRelease");
                    break;
                case GirlStandState.Cat:
                    _animation.Play("Cat");
                    break;
                case GirlStandState.CatRelease:
                    _animation.Play("CatRelease");
                    break;
            }

            // Recorded last, so the checks above compare against the state from the previous call.
            _prevState = state;
        }
    }
}
