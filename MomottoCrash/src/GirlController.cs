/*
 * Keeps one of three Girl objects and its stand on screen, following
 * GameService.OnCharacterChanged, and forwards input actions to the current girl. Awake hides and
 * deactivates everything, then subscribes. Each change slides the old girl out and the new one in,
 * while the stands swap by horizontal scale.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class GirlController : MonoBehaviour
    {
        [SerializeField] private Girl _daia;
        [SerializeField] private Girl _hikaru;
        [SerializeField] private Girl _seika;

        [SerializeField] private GirlStand _daiaStand;
        [SerializeField] private GirlStand _hikaruStand;
        [SerializeField] private GirlStand _seikaStand;

        [Inject] private GameService _gameService;

        private const float _duration          = 0.4f;
        private const float _standAnimDuration = 0.2f;

        private Girl       _girl;
        private GameObject _stand;

        private void Awake()
        {
            _daia.HideImmediate();
            _hikaru.HideImmediate();
            _seika.HideImmediate();

            _daia.gameObject.SetActive(false);
            _hikaru.gameObject.SetActive(false);
            _seika.gameObject.SetActive(false);

            _daiaStand.gameObject.SetActive(false);
            _hikaruStand.gameObject.SetActive(false);
            _seikaStand.gameObject.SetActive(false);

            _girl = null;
            _stand = null;
            // AddTo(this) ends the subscription when this GameObject is destroyed.
            _gameService.OnCharacterChanged.Subscribe(UpdateCharacter).AddTo(this);
        }

        private void UpdateCharacter(CharacterType character)
        {
            // Any value other than Daia or Hikaru falls through to Seika, so unlike
            // FaceController's lookups this switch never throws.
            var    girl      = character switch
                               {
                                   CharacterType.Daia   => _daia,
                                   CharacterType.Hikaru => _hikaru,
                                   _                    => _seika
                               };
            var    stand = character switch
                                 {
                                     CharacterType.Daia   => _daiaStand.gameObject,
                                     CharacterType.Hikaru => _hikaruStand.gameObject,
                                     _                    => _seikaStand.gameObject
                                 };
            var    prevGirl = _girl;
            _girl = girl;
            _girl.gameObject.SetActive(true);
            // The first selection snaps into place. Later ones hide the previous girl over 0.4 s
            // and start the new one 0.2 s in, so the two overlap for 0.2 s. Reselecting the same
            // girl makes Show kill the Hide, so its OnComplete never runs and she stays active.
            if (prevGirl == null)
            {
                _girl.ShowImmediate();
            }
            else
            {
                prevGirl.Hide(_duration, 0f).OnComplete(() => { prevGirl.gameObject.SetActive(false); });
                _girl.Show(_duration, _duration / 2f);
            }

            var prevStand = _stand;
            _stand = stand;
            if (prevStand == null)
            {
                _stand.SetActive(true);
            }
            else
            {
                // The old stand shrinks to zero width over 0.2 s; the new one is reset to zero
                // width and then grows to X scale 2 after a 0.2 s delay.
                prevStand.transform.DOScaleX(0, _standAnimDuration).OnComplete(() => { prevStand.SetActive(false); });
                _stand.gameObject.SetActive(true);
                _stand.transform.DOScaleX(0, 0);
                _stand.transform.DOScaleX(2, _standAnimDuration).SetDelay(_standAnimDuration);
            }
        }

        /// <summary>
        /// _girl stays null until the first character notification, so these forwards need one to
        /// have arrived.
        /// </summary>
        public void Press()
        {
            _girl.Press();
        }

        public void Release()
        {
            _girl.Release();
        }

        public void Kick()
        {
            _girl.Kick();
        }

        public void KickRelease()
        {
            _girl.KickRelease();
        }

        public void Cat()
        {
            _girl.Cat();
        }
    }
}
