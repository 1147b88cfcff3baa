/*
 * Starts the video on Start and toggles pause and play with the space key.
 */
using UnityEngine;
using UnityEngine.Video;

namespace MomottoCrash
{
    public sealed class TestVideo : MonoBehaviour
    {
        [SerializeField] private VideoPlayer _player;
        
        private void Start()
        {
            _player.Play();
        }

        private void Update()
        {
            // The return keeps one press from pausing and then resuming in the same frame.
            if (Input.GetKeyDown(KeyCode.Space) && _player.isPlaying)
            {
                _player.Pause();
                return;
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                _player.Play();
            }
        }
    }
}
