/*
 * Drives the portrait's reaction to each hit judgement and plays the character's voice lines.
 * SetTiming is the main entry: it swaps the face and background sprites, toggles the miss volume
 * and overlay, plays press particles, and punches the face and the matching judgement label with
 * DOTween. Every sprite and voice lookup keys off _gameService.CurrentCharacter; voices come from
 * the GirlVoiceConfig that _voiceGetter returns for it. PlayVoice stamps _lastVoiceTime, which the
 * Bad and Miss voices check against a one-second gap.
 */
using System;
using DG.Tweening;
using MornUtil;
using UnityEngine;
using UnityEngine.Rendering;
using VContainer;

namespace MomottoCrash
{
    public class FaceController : MonoBehaviour
    {
        /// <summary>
        /// Punch settings shared by the face and the judgement label: scale offset, rotation in
        /// degrees on every axis, duration in seconds, and the vibrato passed to each punch.
        /// </summary>
        [SerializeField] private float _powerScale = 0.05f;
        [SerializeField] private float _powerEuler = 5f;
        [SerializeField] private float _powerDuration = 0.05f;
        [SerializeField] private int _powerFrequency = 1;

        [Header("Bad")]
        [SerializeField] private Sprite[] _badFace_Daia;
        [SerializeField] private Sprite[] _badFace_Hikaru;
        [SerializeField] private Sprite[] _badFace_Seika;

        [Header("Miss")]
        [SerializeField] private Sprite[] _missFace_Daia;
        [SerializeField] private Sprite[] _missFace_Hikaru;
        [SerializeField] private Sprite[] _missFace_Seika;

        [Header("Perfect")]
        [SerializeField] private Sprite[] _perfectFace_Daia;
        [SerializeField] private Sprite[] _perfectFace_Hikaru;
        [SerializeField] private Sprite[] _perfectFace_Seika;

        [Header("Good")]
        [SerializeField] private Sprite[] _goodFace_Daia;
        [SerializeField] private Sprite[] _goodFace_Hikaru;
        [SerializeField] private Sprite[] _goodFace_Seika;

        [Header("Default")]
        [SerializeField] private Sprite _defaultFace_Daia;
        [SerializeField] private Sprite _defaultFace_Hikaru;
        [SerializeField] private Sprite _defaultFace_Seika;

        [Header("Neko")]
        [SerializeField] private Sprite _nekoFace_Daia;
        [SerializeField] private Sprite _nekoFace_Hikaru;
        [SerializeField] private Sprite _nekoFace_Seika;

        [Header("Other")]
        [SerializeField] private SpriteRenderer _faceRenderer;
        [SerializeField] private SpriteRenderer _timingPerfect;
        [SerializeField] private SpriteRenderer _timingGood;
        [SerializeField] private SpriteRenderer _timingBad;
        [SerializeField] private SpriteRenderer _timingMiss;
        [SerializeField] private Volume _missVolume;
        [SerializeField] private SpriteRenderer _missEffect;
        [SerializeField] private ParticleSystem _pressEffect;

        [Inject] private GameService _gameService;
        [Inject] private IVoiceGetter _voiceGetter;
        [SerializeField] private AudioSource _voiceSource;

        /// <summary>
        /// Time.time of the most recent voice; it starts at -1, so the first Bad or Miss voice
        /// passes the interval check once Time.time exceeds 0.
        /// </summary>
        private float _lastVoiceTime = -1f;
        [SerializeField] private SpriteRenderer _backRenderer;
        [SerializeField] private Sprite _perfectBack;
        [SerializeField] private Sprite _missBack;

        [SerializeField] private UIGameCombo _uiGameCombo;

        private GirlVoiceConfig CurrentVoice => _voiceGetter.Get(_gameService.CurrentCharacter);
        /// <summary>
        /// Minimum seconds since the last voice before a Bad or Miss voice may play.
        /// </summary>
        private const float VoiceInterval = 1f;

        /// <summary>
        /// Label tweens are kept so the next SetTiming can complete them before starting new ones.
        /// </summary>
        private Tween _timingScaleTween;
        private Tween _timingRotationTween;
        private Tween _timingFadeTween;

        private Sprite GetBadFace()
        {
            // A CharacterType other than the three handled ones throws; the other five face
            // getters follow the same rule.
            return _gameService.CurrentCharacter switch
                   {
                       CharacterType.Daia   => _badFace_Daia.RandomValue(),
                       CharacterType.Hikaru => _badFace_Hikaru.RandomValue(),
                       CharacterType.Seika  => _badFace_Seika.RandomValue(),
                       _                    => throw new ArgumentOutOfRangeException()
                   };
        }

        private Sprite GetMissFace()
        {
            return _gameService.CurrentCharacter switch
                   {
                       CharacterType.Daia   => _missFace_Daia.RandomValue(),
                       CharacterType.Hikaru => _missFace_Hikaru.RandomValue(),
                       CharacterType.Seika  => _missFace_Seika.RandomValue(),
                       _                    => throw new ArgumentOutOfRangeException()
                   };
        }

        private Sprite GetPerfectFace()
        {
            return _gameService.CurrentCharacter switch
                   {
                       CharacterType.Daia   => _perfectFace_Daia.RandomValue(),
                       CharacterType.Hikaru => _perfectFace_Hikaru.RandomValue(),
                       CharacterType.Seika  => _perfectFace_Seika.RandomValue(),
                       _                    => throw new ArgumentOutOfRangeException()
                   };
        }

        private Sprite GetGoodFace()
        {
            return _gameService.CurrentCharacter switch
                   {
                       CharacterType.Daia   => _goodFace_Daia.RandomValue(),
                       CharacterType.Hikaru => _goodFace_Hikaru.RandomValue(),
                       CharacterType.Seika  => _goodFace_Seika.RandomValue(),
                       _                    => throw new ArgumentOutOfRangeException()
                   };
        }

        private Sprite GetDefaultFace()
        {
            return _gameService.CurrentCharacter switch
                   {
                       CharacterType.Daia   => _defaultFace_Daia,
                       CharacterType.Hikaru => _defaultFace_Hikaru,
                       CharacterType.Seika  => _defaultFace_Seika,
                       _                    => throw new ArgumentOutOfRangeException()
                   };
        }

        private Sprite GetNekoFace()
        {
            return _gameService.CurrentCharacter switch
                   {
                       CharacterType.Daia   => _nekoFace_Daia,
                       CharacterType.Hikaru => _nekoFace_Hikaru,
                       CharacterType.Seika  => _nekoFace_Seika,
                       _                    => throw new ArgumentOutOfRangeException()
                   };
        }

        private void Awake()
        {
            // Reads CurrentCharacter through the injected _gameService, so the service must
            // already be set when Awake runs.
            _faceRenderer.sprite = GetDefaultFace();
        }

        public void PlayNekoVoice()
        {
            _lastVoiceTime = 0;
            PlayVoice(CurrentVoice.Neko.RandomValue());
        }

        public void PlayBadVoice()
        {
            PlayVoice(CurrentVoice.Bad.RandomValue());
        }

        public void PlayPerfectVoice(int rareRate = 100)
        {
            _lastVoiceTime = 0;
            // Each rare clip weighs 1 and each normal clip weighs rareRate. Example: 2 rare and 3
            // normal clips with rareRate 100 give totalWeight 302; Range(0, 302) yields 0..301,
            // and only 0 or 1 pick the rare pool, a 2 in 302 chance.
            var totalWeight = CurrentVoice.PerfectRare.Length + (CurrentVoice.Perfect.Length * rareRate);
            var random      = UnityEngine.Random.Range(0, totalWeight);
            if (random < CurrentVoice.PerfectRare.Length)
            {
                PlayVoice(CurrentVoice.PerfectRare.RandomValue());
            }
            else
            {
                PlayVoice(CurrentVoice.Perfect.RandomValue());
            }
        }

        public void PlayMissVoice()
        {
            // Throttled by VoiceInterval: after any voice at t=10.0, a miss at 10.5 stays silent
            // (10.5 > 11.0 is false), while one at 11.2 plays.
            if (Time.time > _lastVoiceTime + VoiceInterval)
            {
                PlayVoice(CurrentVoice.Miss.RandomValue());
            }
        }

        public void PlayComboVoice(int comboCount)
        {
            Debug.Log($"ComboVoice {comboCount}");
            // A null result, from a count with no milestone clip or from an unassigned clip, falls
            // back to a perfect voice at the default rareRate and skips the combo animation.
            var voice = GetComboVoice(comboCount);
            if (voice != null)
            {
                PlayVoice(voice);
                _uiGameCombo.ComboAnim();
            }
            else
            {
                PlayPerfectVoice();
            }
        }

        private AudioClip GetComboVoice(int comboCount)
        {
            // Only multiples of 50 up to 1000 reach the switch, and of these only 50 and whole
            // hundreds have clips, so 0 or 150 return null, as does 1050 through the guard.
            if (comboCount % 50 == 0 && comboCount <= 1000)
            {
                return comboCount switch
                       {
                           50   => CurrentVoice.Combo50,
                           100  => CurrentVoice.Combo100,
                           200  => CurrentVoice.Combo200,
                           300  => CurrentVoice.Combo300,
                           400  => CurrentVoice.Combo400,
                           500  => CurrentVoice.Combo500,
                           600  => CurrentVoice.Combo600,
                           700  => CurrentVoice.Combo700,
                           800  => CurrentVoice.Combo800,
                           900  => CurrentVoice.Combo900,
                           1000 => CurrentVoice.Combo1000,

                           _    => null
                       };
            }

            return null;
        }

        public void PlayFullComboVoice()
        {
            Debug.Log("FullComboVoice");
            PlayVoice(CurrentVoice.CallFullCombo);
        }

        public void PlayPerfectFullComboVoice()
        {
            Debug.Log("AllPerfectVoice");
            PlayVoice(CurrentVoice.CallAllPerfect);
        }

        private void PlayVoice(AudioClip clip)
        {
            // Stamping the time here makes every voice, including perfect and combo lines, hold
            // off Bad and Miss voices for VoiceInterval. Assigning a clip and calling Play cuts
            // off any line still playing on this source.
            _lastVoiceTime = Time.time;
            _voiceSource.clip = clip;
            _voiceSource.Play();
        }

        public void SetTiming(TimingType timingType, TimingUIType uiType)
        {
            // Bad voices are gated by the same one-second gap that PlayMissVoice applies to miss
            // voices.
            if (Time.time > _lastVoiceTime + VoiceInterval
             && (timingType == TimingType.Bad))
            {
                _lastVoiceTime = Time.time;
                PlayBadVoice();
            }

            // The miss volume switches at once, while the overlay fades over 0.1 s; DOKill first
            // stops a still-running fade so two fades never fight over its alpha.
            _missVolume.weight = timingType == TimingType.Miss ? 1 : 0;
            _missEffect.DOKill();
            _missEffect.DOFade(timingType == TimingType.Miss ? 1 : 0, 0.1f);
            // Press particles play for every judgement except Miss.
            if(timingType != TimingType.Miss)
            {
                _pressEffect.Play();
            }

            // The switch also picks the label to animate; Miss and Bad use the miss background,
            // and Good and Perfect use the perfect one.
            SpriteRenderer timingSprite;
            switch (timingType)
            {
                case TimingType.Miss:
                    _faceRenderer.sprite = GetMissFace();
                    _backRenderer.sprite = _missBack;
                    timingSprite         = _timingMiss;
                    break;
                case TimingType.Bad:
                    _faceRenderer.sprite = GetBadFace();
                    _backRenderer.sprite = _missBack;
                    timingSprite         = _timingBad;
                    break;
                case TimingType.Good:
                    _faceRenderer.sprite = GetGoodFace();
                    _backRenderer.sprite = _perfectBack;
                    timingSprite         = _timingGood;
                    break;
                case TimingType.Perfect:
                    // During NekoStart or NekoEnd, a Perfect shows the neko face instead of a
                    // random perfect face.
                    _faceRenderer.sprite = uiType is TimingUIType.NekoStart or TimingUIType.NekoEnd ? GetNekoFace() : GetPerfectFace();
                    _backRenderer.sprite = _perfectBack;
                    timingSprite         = _timingPerfect;
                    break;
                // Reaching this throws after the voice, miss volume, overlay and particles above
                // have already been applied.
                default: throw new ArgumentOutOfRangeException(nameof(timingType), timingType, null);
            }

            // DOComplete snaps any running punch to its end pose first, so rapid hits don't stack
            // offsets onto a half-finished punch.
            _faceRenderer.transform.DOComplete();
            _faceRenderer.transform.DOPunchScale(Vector3.one * _powerScale, _powerDuration, _powerFrequency);
            _faceRenderer.transform.DOPunchRotation(Vector3.one * _powerEuler, _powerDuration, _powerFrequency);

            // Completing the previous label tweens puts that label in its final, faded-out state
            // before any label animates again.
            _timingScaleTween?.Complete();
            _timingRotationTween?.Complete();
            _timingFadeTween?.Complete();
            // On NekoStart the face still reacts, but no judgement label is shown.
            if(uiType == TimingUIType.NekoStart)
            {
                return;
            }
            _timingScaleTween = timingSprite.transform.DOPunchScale(Vector3.one * _powerScale, _powerDuration, _powerFrequency);
            _timingRotationTween = timingSprite.transform.DOPunchRotation(Vector3.one * _powerEuler, _powerDuration, _powerFrequency);
            // A zero-duration fade makes the label fully opaque at once; it then fades to
            // invisible over one second.
            timingSprite.DOFade(1, 0);
            _timingFadeTween = timingSprite.DOFade(0f, 1f);
        }
    }
}
