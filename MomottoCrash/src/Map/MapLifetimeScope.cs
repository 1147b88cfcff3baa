/*
 * Registers one inspector-serialized MapService with the DI container and defines MapStepMono, a
 * single stage node of the map. A step's status comes from two sources: the save's map data,
 * looked up by step type and index, and its own open and clear save flags. From that status each
 * step switches its child objects between locked, opened, cleared and focused looks. ToClearAsync
 * plays the clear effect and, if a neighbour is executable but lacks its clear flag, moves the
 * camera there and awaits that neighbour's ToOpenAsync. The immediate variants set the same looks
 * without tweens. ShowStep asks each neighbour's CanStep to decide which direction arrows a
 * character sees.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MornDebug;
using MornEditor;
using MornLocalize;
using MornSave;
using MornScene;
using MornScreenFade;
using TMPro;
using Unity.Cinemachine;
using MomottoCrash.CutScene;
using UniRx;
using UnityEngine;
using VContainer;
using Component = UnityEngine.Component;

namespace MomottoCrash.Map
{
    /// <summary>
    /// マップのスコープ
    /// </summary>
    public sealed class MapLifetimeScope : MornUtil.MornLifetimeScope
    {
        [SerializeField] private MapService _mapService = new();

        /// <summary>
        /// The base registrations run first. Then the serialized MapService instance is registered,
        /// so every [Inject] field of type MapLifetimeScope.MapService, as in MapStepMono and
        /// MapTutorialUI, receives this same object.
        /// </summary>
        protected override void Configure(VContainer.IContainerBuilder builder)
        {
            base.Configure(builder);
            builder.RegisterInstance(_mapService);
        }

        /// <summary>
        /// Bundle of sounds, scene references, character and step objects, tutorial strings and
        /// reactive selection values, filled in the inspector and shared by every injectee.
        /// </summary>
        [System.Serializable]
        public class MapService
        {
            // 移動できました時
            public AudioClip CharaMove;

            public AudioClip StageClear;

            // 道ができた時
            public AudioClip RoadCreate;

            // 解禁音
            public AudioClip NormalUnlocked;
            public AudioClip BossUnlocked;
            public AudioClip BossSpawn;
            public AudioClip CharaChange;
            public AudioClip Submit;

            public AudioClip DaiaStart;
            public AudioClip HikaruStart;
            public AudioClip SeikaStart;

            public MornSceneType MenuScene;
            public CinemachineCamera Camera;
            public Vector3 PosOffset;
            /// <summary>
            /// Defaults to 0.5; a value set in the inspector replaces it.
            /// </summary>
            public float MoveTime = 0.5f;


            public MapCharaMono Seika;
            public MapCharaMono Hikaru;
            public MapCharaMono Daia;

            public List<MapStepMono> SeikaSteps;
            public List<MapStepMono> HikaruSteps;
            public List<MapStepMono> DaiaSteps;
            public MapStepMono BossStep;

            /// <summary>
            /// Lazily yields the Seika, Hikaru and then Daia steps, in that order. BossStep is not
            /// part of the sequence, and each of the three lists must be non-null when enumerated.
            /// </summary>
            public IEnumerable<MapStepMono> AllSteps {
                get {
                    foreach (var step in SeikaSteps) yield return step;
                    foreach (var step in HikaruSteps) yield return step;
                    foreach (var step in DaiaSteps) yield return step;
                }
            }

            // 保持
            public ReactiveProperty<MapCharaMono> CurrentChara;
            /// <summary>
            /// MapTutorialUI reads CurrentChara.Value directly, so CurrentChara and its value must
            /// be assigned before its SetUp methods run.
            /// </summary>
            public ReactiveProperty<MapStepMono> CurrentStepRp;

            // 参照
            public MapFrameUI Frame;
            /// <summary>
            /// The 1 strings are read by MapTutorialUI.SetUpQuestion and the 2 strings by
            /// SetUpAnswer, one pair per character.
            /// </summary>
            public MornLocalizeString TutorialDaia1;
            public MornLocalizeString TutorialDaia2;
            public MornLocalizeString TutorialHikaru1;
            public MornLocalizeString TutorialHikaru2;
            public MornLocalizeString TutorialSeika1;
            public MornLocalizeString TutorialSeika2;
        }
    }

    /// <summary>
    /// マップのステップ
    /// </summary>
    public sealed class MapStepMono : MonoBehaviour
    {
        #region パラメータ

        /// <summary>
        /// Step type and index together are the key for CanExecute and IsCleared in the save's map
        /// data. The open and clear flags are separate save flags, registered at the end of
        /// ToOpenAsync and ToClearAsync respectively.
        /// </summary>
        [Header("Parameters")]
        [SerializeField] private AchievementType _achievementType;
        [SerializeField] private MapStepType _stepType;

        [SerializeField] private MornSaveFlag _clearFlag;
        [SerializeField] private MornSaveFlag _openFlag;

        public bool NeedClearAnim;

        public MapStepType StepType => _stepType;
        public MornSaveFlag OpenFlag => _openFlag;

        /* 移動可能判定 */
        public bool CanUp() => _dirUObj.activeInHierarchy;
        /// <summary>
        /// Movement checks read the arrow objects' activeInHierarchy rather than recomputing
        /// CanStep. The answer therefore reflects the last ShowStep or WaitStep call, and an arrow
        /// under an inactive ancestor counts as blocked.
        /// </summary>
        public bool CanRight() => _dirRObj.activeInHierarchy;
        public bool CanLeft() => _dirLObj.activeInHierarchy;
        public bool CanDown() => _dirDObj.activeInHierarchy;

        /// <summary>
        /// Position of this step within its step type, paired with _stepType for every save lookup.
        /// </summary>
        [SerializeField] private int _index;

        public int Index => _index;

        public MapStepMono UpStep => _upStep;
        public MapStepMono RightStep => _rightStep;
        public MapStepMono LeftStep => _leftStep;
        public MapStepMono DownStep => _downStep;

        [SerializeField] private CutSceneInfo _cutSceneInfo;
        [SerializeField] private CutSceneInfo _cutSceneEndInfo;

        public CutSceneInfo CutSceneInfo => _cutSceneInfo;
        public CutSceneInfo CutSceneEndInfo => _cutSceneEndInfo;

        [SerializeField] private MusicMemo _musicMemo;
        [SerializeField] private MusicMemo _tutorialMusicMemo;


        public MusicMemo MusicMemo => _musicMemo;
        public MusicMemo TutorialMusicMemo => _tutorialMusicMemo;

        /* 行き先 */
        [SerializeField] private bool _dirU;
        /// <summary>
        /// Each neighbour reference is only shown in the inspector when its bool is on. ShowStep
        /// needs both the bool and a non-null reference. GetCanPlayButNoPlayArroundStep,
        /// CanShowRoad and ToOpenAsync look only at the reference.
        /// </summary>
        [ShowIf("_dirU"), SerializeField] private MapStepMono _upStep;
        [SerializeField] private bool _dirR;
        [ShowIf("_dirR"), SerializeField] private MapStepMono _rightStep;
        [SerializeField] private bool _dirL;
        [ShowIf("_dirL"), SerializeField] private MapStepMono _leftStep;
        [SerializeField] private bool _dirD;
        [ShowIf("_dirD"), SerializeField] private MapStepMono _downStep;

        /// <summary>
        /// Z rotation in degrees, applied to _rotator by ApplyResource.
        /// </summary>
        [SerializeField] private float _dir;

        /* 素材 */
        [SerializeField] private Sprite _icon;

        /// <summary>
        /// Stage-name sprites per language, one of which ApplyResource picks from the save's
        /// language code.
        /// </summary>
        [SerializeField] private Sprite _text_Jp;
        [SerializeField] private Sprite _text_En;
        [SerializeField] private Sprite _text_Cn;
        [SerializeField] private Sprite _text_Tw;
        [SerializeField] private Sprite _text_Ko;

        [SerializeField] private Sprite _numberOff;
        [SerializeField] private Sprite _numberOn;

        #endregion

        #region 参照

        /* ベース */
        [Header("Base")]
        [SerializeField] private GameObject[] _stepOff;
        [SerializeField] private GameObject[] _stepOn;

        /// <summary>
        /// Shown by ShowStep only while the step is executable, open-flagged and not cleared.
        /// Hidden by LockImmediate and during the destroy-mode open effect.
        /// </summary>
        [SerializeField] private GameObject[] _canExecuteNotClear;
        [SerializeField] private GameObject _clear;

        [SerializeField] private GameObject _thisP; // 現在地
        [SerializeField] private GameObject _dirUObj;
        [SerializeField] private GameObject _dirRObj;
        [SerializeField] private GameObject _dirLObj;
        [SerializeField] private GameObject _dirDObj;
        [SerializeField] private GameObject _dirParent;
        [SerializeField] private Transform _dFrame;
        [SerializeField] private Transform _locked;

        [SerializeField] private Transform _soul;
        [SerializeField] private Transform _rotator;
        [SerializeField] private Transform _roadScaler;

        [SerializeField] private GameObject _textHatena;
        [SerializeField] private GameObject _textStageName;
        [SerializeField] private GameObject _fukidashiHatena;
        [SerializeField] private GameObject _fukidashiStageName;

        [SerializeField] private SpriteRenderer _iconRenderer;
        [SerializeField] private SpriteRenderer[] _stageNameRenderers;
        [SerializeField] private SpriteRenderer _numberOffRenderer;
        [SerializeField] private SpriteRenderer _numberOnRenderer;

        /// <summary>
        /// Per-character placement offsets on this step, read through GetCharaOffset.
        /// </summary>
        [SerializeField] private Vector3 _daiaOffset;
        [SerializeField] private Vector3 _hikaruOffset;
        [SerializeField] private Vector3 _seikaOffset;

        /// <summary>
        /// A character without its own offset gets Vector3.zero.
        /// </summary>
        public Vector3 GetCharaOffset(CharacterType character) => character switch
        {
            CharacterType.Daia    => _daiaOffset,
            CharacterType.Hikaru  => _hikaruOffset,
            CharacterType.Seika   => _seikaOffset,
            _                     => Vector3.zero,
        };

        /// <summary>
        /// These stay null until VContainer injects them. ApplyResource in Awake checks
        /// _saveManager for that reason.
        /// </summary>
        [Inject] private AchievementService _achievementService;
        [Inject] private SaveManager _saveManager;
        [Inject] private CommonSeSource _seSource;
        [Inject] private MapLifetimeScope.MapService _service;

        #endregion

        /// <summary>
        /// そもそも移動可能なステップか
        /// </summary>
        private bool CanStep(CharacterType character)
        {
            // Save-side executability is checked first. After that, a step accepts a character
            // when it is typed for that character or is Other. For example, Hikaru cannot enter an
            // executable Daia step, and an unlisted character is always refused.
            if (CanExecute() == false) return false;
            return character switch
            {
                CharacterType.Seika => _stepType is MapStepType.Seika or MapStepType.Other,
                CharacterType.Hikaru => _stepType is MapStepType.Hikaru or MapStepType.Other,
                CharacterType.Daia => _stepType is MapStepType.Daia or MapStepType.Other,
                _ => false,
            };
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // ApplyResource is private and only called here, so the language sprite is chosen
            // once. If _saveManager is not yet injected at Awake, the Japanese sprite is used.
            ApplyResource();
        }

        /// <summary>
        /// 実行可能マップかを返す
        /// </summary>
        public bool CanExecute() => _saveManager.Current.MapData.CanExecute(_stepType, _index);

        /// <summary>
        /// クリア済みかを返す(StepTypeがOtherの場合も確認)
        /// </summary>
        public bool IsCleared() => _saveManager.Current.MapData.StepCleared(_stepType, _index);

        /// <summary>
        /// 周囲のステップのうち、実行可能状態であるが、初回を行っていないステップを返す
        /// </summary>
        private MapStepMono GetCanPlayButNoPlayArroundStep()
        {
            // Neighbours are tried in the fixed order up, right, left, down, and the first
            // executable one without a clear flag wins. With two such neighbours, only the earlier
            // one gets the open effect from ToClearAsync.
            if (_upStep != null && _upStep.CanExecute() && _upStep.IsClearFlagRegistered() == false) return _upStep;
            if (_rightStep != null && _rightStep.CanExecute() && _rightStep.IsClearFlagRegistered() == false) return _rightStep;
            if (_leftStep != null && _leftStep.CanExecute() && _leftStep.IsClearFlagRegistered() == false) return _leftStep;
            if (_downStep != null && _downStep.CanExecute() && _downStep.IsClearFlagRegistered() == false) return _downStep;
            return null;
        }

        /// <summary>
        /// 周囲のステップが，道を表示できる状態化を返す
        /// </summary>
        private bool CanShowRoad()
        {
            // 新規解禁の場合のみ.
            // 新規でない場合、解禁演出の場合のみ呼ばれる前提
            var arroundStep = GetCanPlayButNoPlayArroundStep();
            // A newly executable neighbour makes the road show, unless it is in destroy mode and
            // not yet open-flagged. In that case control falls through to the cleared checks
            // below.
            if (arroundStep != null)
            {
                if (arroundStep.MusicMemo.isDestroyMode)
                {
                    if (arroundStep.IsOpenFlagRegistered()) return true;
                }
                else
                {
                    return true;
                }
            }

            // 余計な道表示を防ぐ
            if (_upStep != null && _upStep.IsCleared() == false) return false;
            if (_rightStep != null && _rightStep.IsCleared() == false) return false;
            if (_leftStep != null && _leftStep.IsCleared() == false) return false;
            if (_downStep != null && _downStep.IsCleared() == false) return false;
            return true;
        }

        /// <summary>
        /// クリアする
        /// </summary>
        public async UniTask ToClearAsync(CinemachineCamera focusCamera)
        {
            // 解禁演出のリセット
            _dFrame.gameObject.SetActive(true);
            // The frame and soul shrink to nothing. The clear mark, current marker and icon start
            // at zero scale, so the 0.2 s delay does not flash them at full size before they grow
            // over 0.5 s.
            _dFrame.DOScale(Vector3.zero, 1f);
            _locked.gameObject.SetActive(false);

            _soul.gameObject.SetActive(true);
            _soul.DOScale(Vector3.zero, 0.5f);

            _clear.gameObject.SetActive(true);
            _clear.transform.localScale = Vector3.zero;

            _clear.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f);

            _thisP.gameObject.SetActive(true);
            _thisP.transform.localScale = Vector3.zero;

            _thisP.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f);

            _iconRenderer.gameObject.SetActive(true);
            _iconRenderer.transform.localScale = Vector3.zero;

            _iconRenderer.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.2f);

            // 解禁
            _seSource.Play(_service.StageClear);
            // This search runs before ClearFlagApply, so only the neighbours' clear flags matter,
            // not this step's own.
            var nextStep = GetCanPlayButNoPlayArroundStep();
            if (nextStep != null)
            {
                if (nextStep.MusicMemo.isDestroyMode == false)
                {
                    // The road scale on X goes from 0 to 1 as a horizontal reveal. Non-destroy
                    // timing: 1 s wait, 1 s grow with sound, 0.3 s, then the camera move.
                    _roadScaler.localScale = new Vector3(0,1,1);
                    // Every delay uses destroyCancellationToken. Destroying the object
                    // mid-sequence cancels the rest, including ClearFlagApply.
                    await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: destroyCancellationToken);
                    _roadScaler.DOScale(Vector3.one, 1.0f);
                    _seSource.Play(_service.RoadCreate);
                    await UniTask.Delay(TimeSpan.FromSeconds(0.3f), cancellationToken: destroyCancellationToken);
                }
                else
                {
                    // In destroy mode this road is not grown here; the neighbour's ToOpenAsync
                    // animates the roads of its own neighbours instead.
                    await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: destroyCancellationToken);
                }
                // The camera is left following the neighbour; nothing here points it back.
                focusCamera.Follow = nextStep.transform;
                await UniTask.Delay(TimeSpan.FromSeconds(0.5f), cancellationToken: destroyCancellationToken);
                // Awaiting the neighbour's open effect means its open flag is registered before
                // this step's clear flag.
                await nextStep.ToOpenAsync();
            }
            else
            {
                // No newly opened neighbour: the road shows as ClearImmediate would show it; the
                // 2 s wait roughly matches the other branch's timing.
                _roadScaler.localScale = CanShowRoad() ? Vector3.one : new Vector3(0,1,1);
                await UniTask.Delay(TimeSpan.FromSeconds(2), cancellationToken: destroyCancellationToken);
            }

            // 解禁演出など終了
            _dFrame.gameObject.SetActive(false);
            _soul.gameObject.SetActive(false);

            // The clear flag is registered last, so a cancelled sequence leaves it unregistered.
            ClearFlagApply();
        }

        /// <summary>
        /// オープンフラグ登録済みか
        /// </summary>
        public bool IsOpenFlagRegistered() => _saveManager.Current.IsRegistered(_openFlag);

        /// <summary>
        /// クリアフラグ登録済みか
        /// </summary>
        public bool IsClearFlagRegistered() => _saveManager.Current.IsRegistered(_clearFlag);

        /// <summary>
        /// クリアフラグを登録する
        /// </summary>
        public void ClearFlagApply() => _saveManager.Current.RegisterFlag(_clearFlag);


        /// <summary>
        /// Passes this step's inspector-set achievement type to the injected service.
        /// </summary>
        public void UnlockAchievement()
        {
            _achievementService.UnlockAchievement(_achievementType);
        }

        private async UniTask ShowCharaAsync(float delay)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: destroyCancellationToken);
            // Only character-typed steps reveal a character; Other and any remaining step types
            // reveal none.
            var chara = _stepType switch
            {
                MapStepType.Daia => _service.Daia,
                MapStepType.Hikaru => _service.Hikaru,
                MapStepType.Seika => _service.Seika,
                _ => null,
            };
            if (chara != null) chara.gameObject.SetActive(true);
        }

        /// <summary>
        /// 即座にクリア状態にする
        /// </summary>
        public void ClearImmediate()
        {
            // Sets the same active states as the end of ToClearAsync, without tweens, with the
            // road decided by CanShowRoad.
            _dFrame.gameObject.SetActive(false);
            _locked.gameObject.SetActive(false);

            _soul.gameObject.SetActive(false);

            _clear.gameObject.SetActive(true);

            _thisP.gameObject.SetActive(true);

            _iconRenderer.gameObject.SetActive(true);


            if (CanShowRoad())
            {
                _roadScaler.localScale = new Vector3(1,1,1);
            }
            else
            {
                _roadScaler.localScale = new Vector3(0,1,1);
            }
        }

        /// <summary>
        /// オープン演出
        /// </summary>
        public async UniTask ToOpenAsync()
        {
            // 演出前のリセット
            _dFrame.gameObject.SetActive(true);
            _locked.gameObject.SetActive(true);

            _soul.gameObject.SetActive(true);

            _clear.gameObject.SetActive(false);

            _thisP.gameObject.SetActive(false);

            _iconRenderer.gameObject.SetActive(false);

            _roadScaler.localScale = new Vector3(0,1,1);

            // 解禁演出
            var otherSteps = new List<MapStepMono>();
            if (_upStep != null) otherSteps.Add(_upStep);
            if (_rightStep != null) otherSteps.Add(_rightStep);
            if (_leftStep != null) otherSteps.Add(_leftStep);
            if (_downStep != null) otherSteps.Add(_downStep);

            // Destroy-mode timeline: 0.5 s, road sound and neighbour roads grow over 1.5 s, 1 s,
            // boss-unlocked sound and the lock closes over 0.5 s, 1.8 s, then the boss reveal and
            // 1.5 s. That is 4.8 s awaited in total.
            if (_musicMemo.isDestroyMode)
            {
                foreach (var obj in _canExecuteNotClear) obj.SetActive(false);
                foreach (var step in otherSteps)
                {
                    // Killing first stops any running tween on that road, so it cannot overwrite
                    // the zero scale.
                    step._roadScaler.DOKill();
                    step._roadScaler.localScale = new Vector3(0,1,1);
                }
                await UniTask.Delay(TimeSpan.FromSeconds(0.5f), cancellationToken: destroyCancellationToken);
                _seSource.Play(_service.RoadCreate);

                foreach (var step in otherSteps)
                {
                    // Kill and reset again after the 0.5 s wait, so each grow starts from zero.
                    step._roadScaler.DOKill();
                    step._roadScaler.localScale = new Vector3(0,1,1);
                    step._roadScaler.DOScale(Vector3.one, 1.5f);
                }

                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: destroyCancellationToken);

                _seSource.Play(_service.BossUnlocked);
                HideLockedAsync(0.5f).Forget();
                await UniTask.Delay(TimeSpan.FromSeconds(1.8f), cancellationToken: destroyCancellationToken);

                _seSource.Play(_service.BossSpawn);
                _dFrame.gameObject.SetActive(false);
                _soul.gameObject.SetActive(false);
                _iconRenderer.gameObject.SetActive(true);

                _textStageName.gameObject.SetActive(true);
                foreach (var obj in _canExecuteNotClear) obj.SetActive(true);
                await UniTask.Delay(TimeSpan.FromSeconds(1.5f), cancellationToken: destroyCancellationToken);

                // Not awaited, so the open flag is registered about 0.7 s before the character
                // appears.
                ShowCharaAsync(0.7f).Forget();
            }
            else
            {
                // Normal timeline: 0.5 s, unlock sound and the lock closes, then a 1 s wait that
                // runs alongside the character reveal. That is 1.5 s awaited in total.
                await UniTask.Delay(TimeSpan.FromSeconds(0.5), cancellationToken: destroyCancellationToken);

                _seSource.Play(_service.NormalUnlocked);
                HideLockedAsync(0.5f).Forget();

                // 先に実行する
                ShowCharaAsync(1).Forget();

                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: destroyCancellationToken);
            }
            // Reached only if no delay was cancelled. Otherwise IsOpenFlagRegistered stays false
            // for CanShowRoad and ShowStep.
            _saveManager.Current.RegisterFlag(_openFlag);
        }

        /// <summary>
        /// LockedをScaleでとじるようにして待つ
        /// </summary>
        private async UniTask HideLockedAsync(float duration)
        {
            // Killing the previous scale tween keeps two tweens from fighting over _locked. The
            // returned task ends after duration, but both callers Forget it.
            _locked.DOKill();
            _locked.DOScale(Vector3.zero, duration);
            await UniTask.Delay(TimeSpan.FromSeconds(duration), cancellationToken: destroyCancellationToken);
        }

        /// <summary>
        /// 解禁演出を即座に終了させる
        /// </summary>
        public void OpenImmediate()
        {
            // Mirrors the end of ToOpenAsync. A destroy-mode step shows its icon with the frame
            // and soul hidden, while a normal step keeps the frame and soul and hides the icon.
            if (_musicMemo.isDestroyMode)
            {
                _dFrame.gameObject.SetActive(false);
                _soul.gameObject.SetActive(false);
                _iconRenderer.gameObject.SetActive(true);
            }
            else
            {
                _dFrame.gameObject.SetActive(true);
                _soul.gameObject.SetActive(true);
                _iconRenderer.gameObject.SetActive(false);
            }
            _locked.gameObject.SetActive(false);

            _clear.gameObject.SetActive(false);

            _thisP.gameObject.SetActive(false);

            _roadScaler.localScale = new Vector3(0,1,1);
        }

        /// <summary>
        /// ページ移動前に次ページのステージを仕込んでおく。即時。
        /// </summary>
        public void LockImmediate()
        {
            // Same locked look as the start of ToOpenAsync, plus _canExecuteNotClear hidden.
            _dFrame.gameObject.SetActive(true);
            _locked.gameObject.SetActive(true);

            _soul.gameObject.SetActive(true);

            _clear.gameObject.SetActive(false);

            _thisP.gameObject.SetActive(false);

            _iconRenderer.gameObject.SetActive(false);

            _roadScaler.localScale = new Vector3(0,1,1);

            foreach (var obj in _canExecuteNotClear)
            {
                obj.SetActive(false);
            }
        }

        /// <summary>
        /// 待機状態にする
        /// </summary>
        public void WaitStep()
        {
            // Everything hidden except the off look. Because CanUp and its siblings read these
            // arrows, all of them return false afterwards.
            foreach (var obj in _stepOff) obj.SetActive(true);
            foreach (var obj in _stepOn) obj.SetActive(false);
            _fukidashiHatena.SetActive(false);
            _fukidashiStageName.SetActive(false);
            _textHatena.SetActive(false);
            _textStageName.SetActive(false);
            _dirUObj.SetActive(false);
            _dirRObj.SetActive(false);
            _dirLObj.SetActive(false);
            _dirDObj.SetActive(false);
            _dirParent.SetActive(false);
        }

        /// <summary>
        /// ON/OFFを設定する。
        /// </summary>
        public void ShowStep(bool onStep, CharacterType? charaType)
        {
            // IsCleared is read once and reused for every decision below.
            foreach (var obj in _stepOff) obj.SetActive(!onStep);
            foreach (var obj in _stepOn) obj.SetActive(onStep);

            var cleared = IsCleared();

            _fukidashiHatena.SetActive(onStep && !cleared);
            _fukidashiStageName.SetActive(onStep && cleared);

            // A destroy-mode step never shows the question-mark text and shows its stage name
            // whenever the step is off, cleared or not.
            if (_musicMemo.isDestroyMode)
            {
                _textHatena.SetActive(false);
                _textStageName.SetActive(!onStep);
            }
            else
            {
                _textHatena.SetActive(!onStep && !cleared);
                _textStageName.SetActive(!onStep && cleared);
            }


            foreach (var obj in _canExecuteNotClear)
            {
                // Example: an executable, open-flagged, uncleared step shows these markers; once
                // cleared, or before its open effect registers the flag, they are hidden.
                obj.SetActive(!cleared && CanExecute() && IsOpenFlagRegistered());
            }

            // A null charaType hides every arrow. Example: Seika standing on a step whose right
            // neighbour is Hikaru-typed gets no right arrow, even when that neighbour is
            // executable.
            _dirUObj.SetActive(
                _dirU
                && charaType.HasValue
                && _upStep != null
                && _upStep.CanStep(charaType.Value)
            );
            _dirRObj.SetActive(
                _dirR
                && charaType.HasValue
                && _rightStep != null
                && _rightStep.CanStep(charaType.Value)
            );
            _dirLObj.SetActive(
                _dirL
                && charaType.HasValue
                && _leftStep != null
                && _leftStep.CanStep(charaType.Value)
            );
            _dirDObj.SetActive(
                _dirD
                && charaType.HasValue
                && _downStep != null
                && _downStep.CanStep(charaType.Value)
            );

            // Arrows are still computed when onStep is false; only their parent's activity follows
            // onStep.
            _dirParent.SetActive(onStep);
        }

        /// <summary>
        /// データ反映
        /// </summary>
        private void ApplyResource()
        {
            // Save language codes map to sprites, and any unlisted code falls back to Japanese.
            _iconRenderer.sprite = _icon;
            Sprite textSprite;
            if (_saveManager == null)
                textSprite = _text_Jp;
            else
                textSprite = _saveManager.Current.Language switch
                {
                    "jp" => _text_Jp,
                    "en" => _text_En,
                    "zh-CN" => _text_Cn,
                    "zh-TW" => _text_Tw,
                    "ko" => _text_Ko,
                    _ => _text_Jp
                };

            foreach (var renderer in _stageNameRenderers) renderer.sprite = textSprite;

            _numberOffRenderer.sprite = _numberOff;
            _numberOnRenderer.sprite = _numberOn;
            // Z rotation only, in degrees.
            _rotator.localRotation = Quaternion.Euler(0, 0, _dir);
        }
    }
}
