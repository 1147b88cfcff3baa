/*
 * Builds the app-wide VContainer scope. Inspector-assigned scene objects are registered as shared
 * instances, plain helpers and services are constructed here and registered the same way, and
 * global player settings are applied once. The SaveManager is the shared state: the flag service,
 * volume core, localization, screen resolution and Firebase user id all read it. Its change
 * streams keep the screen mode and the language in step with the save data for the scope's
 * lifetime. Firebase is registered at once but initializes in the background, so its early writes
 * may be skipped with a warning.
 */
using System;
using Cysharp.Threading.Tasks;
using MornBeat;
using MornDebug;
using MornFlag;
using MornInput;
using MornLocalize;
using MornScreenFade;
using MornSound;
using MornSteam;
using MornTransition;
using MornUGUI;
using MornUtil;
using MornSave;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using VContainer;

namespace MomottoCrash
{
    /// <summary>
    /// Root dependency container for the whole app, wiring save, audio, input, Firebase, screen and
    /// localization services.
    /// </summary>
    public sealed class RootLifetimeScope : MornLifetimeScope
    {
        [SerializeField] private MornBeatControllerMono _beatController;
        [SerializeField] private MornDebugUI _mornDebugUI;
        [SerializeField] private MornTransitionCtrl _transitionCtrl;
        [SerializeField] private CommonBgmSource _bgmSource;
        [SerializeField] private CommonSeSource _seSource;
        [SerializeField] private CommonVoiceSource _voiceSource;
        [SerializeField] private MornScreenFadeImage _screenFade;
        [SerializeField] private MornInputSolver _inputSolver;
        [SerializeField] private GirlVoiceConfig _voiceConfigDaia;
        [SerializeField] private GirlVoiceConfig _voiceConfigHikaru;
        [SerializeField] private GirlVoiceConfig _voiceConfigSeika;
        [SerializeField] private MornUGUICtrl _uguiCtrl;
        [SerializeField] private OptionDatabase _optionDatabase;
        [SerializeField] private AudioMixer _audioMixer;
        [SerializeField] private SaveManager _saveManager;

        private MornLocalizeCore _localizeCore;
        private InputUtil _inputUtil;
        private GameInputCalculator _gameInputCalculator;

        protected override void Configure(IContainerBuilder builder)
        {
            // Save runs first because the resolution, volume, localization and Firebase setup all
            // read _saveManager.
            SetUpSave(builder);
            // AsImplementedInterfaces exposes DebugCtrl only under its interfaces such as
            // IPostTickable, so it cannot be resolved as DebugCtrl itself.
            builder.Register<DebugCtrl>(Lifetime.Singleton).AsImplementedInterfaces();
            // One singleton registration serves both interfaces, so flag reads and writes go
            // through the same MornFlagCore instance.
            builder.Register<MornFlagCore>(Lifetime.Singleton).As<IMornFlagGetter>().As<IMornFlagSetter>();
            builder.Register<Result.ResultHolder>(Lifetime.Singleton);
            builder.Register<AchievementService>(Lifetime.Singleton);
            builder.Register<CutScene.CutSceneService>(Lifetime.Singleton);

            // Default selection for a new session: Daia on Easy.
            var onePlaySaveHolder = new OnePlaySaveHolder();
            onePlaySaveHolder.SelectedCharacter = CharacterType.Daia;
            onePlaySaveHolder.SelectedDifficulty = DifficultyType.Easy;
            
            builder.RegisterInstance(_beatController);
            builder.RegisterInstance(_mornDebugUI);
            builder.RegisterInstance(_transitionCtrl);
            builder.RegisterInstance(_bgmSource);
            builder.RegisterInstance(_seSource);
            builder.RegisterInstance(_voiceSource);
            // Registered as an instance, so every consumer shares and mutates this one holder
            // object.
            builder.RegisterInstance(onePlaySaveHolder);
            builder.RegisterInstance(_uguiCtrl);
            // Registered only as IMornInput, so consumers must ask for the interface rather than
            // MornInputSolver.
            builder.RegisterInstance<IMornInput>(_inputSolver);
            builder.RegisterInstance<IMornScreenFade>(_screenFade);

            var voiceGetter = new VoiceGetter(_voiceConfigDaia, _voiceConfigHikaru, _voiceConfigSeika);
            builder.RegisterInstance<IVoiceGetter>(voiceGetter);
            builder.RegisterInstance(_optionDatabase);

            // InputUtil and GameInputCalculator wrap the same solver, so they read the same input
            // state.
            _inputUtil = new InputUtil(_inputSolver);
            builder.RegisterInstance(_inputUtil);

            _gameInputCalculator = new GameInputCalculator(_inputSolver);
            builder.RegisterInstance(_gameInputCalculator);

            // Global settings that apply to the whole process, not just this scope.
            DebugManager.instance.enableRuntimeUI = false;
            Application.targetFrameRate = GameConstants.TARGET_FRAME_RATE;
            Cursor.visible = false;

            // Registration happens synchronously before the first await, so FirebaseService is
            // available to inject while initialization is still in progress.
            SetUpFirebaseAsync(builder).Forget();
            SetUpResolution(builder);
            SetUpVolume(builder);
            SetUpLocalize(builder);
        }

        /// <summary>
        /// InputAsync catches its own exceptions, so the AppStart stamp below runs after either
        /// outcome; after a failed init SetTimeStamp only logs a warning.
        /// </summary>
        private async UniTask SetUpFirebaseAsync(IContainerBuilder builder)
        {
            var firebaseService = new FirebaseService(_saveManager);
            builder.RegisterInstance(firebaseService);
            await firebaseService.InitializeAsync(MornApp.QuitToken);
            firebaseService.SetTimeStamp("AppStart");
        }

        private void SetUpSave(IContainerBuilder builder)
        {
            // Must run before anything reads _saveManager.Current, including the lambdas and
            // setups below.
            _saveManager.Initialize();

            // The lambdas read _saveManager.Current on each call rather than capturing it now, so
            // the flag service follows whatever object Current returns at that moment.
            var flagService = new MornSaveFlagService(
                x => _saveManager.Current.IsRegistered(x),
                x => _saveManager.Current.RegisterFlag(x)
            );
            builder.RegisterInstance(flagService);
            builder.RegisterInstance(_saveManager);
        }

        private void SetUpResolution(IContainerBuilder builder)
        {
            // Re-applied whenever either setting changes; subscriptions end when this scope is
            // destroyed.
            _saveManager.OnFullScreenChanged.Subscribe(_ => UpdateResolution()).AddTo(this);
            _saveManager.OnResolutionChanged.Subscribe(_ => UpdateResolution()).AddTo(this);
            // Applies the saved screen state now, at startup, in addition to reacting to later
            // changes.
            UpdateResolution();
        }
        
        /// <summary>
        /// Full screen always uses the monitor's current resolution and ignores the saved size.
        /// Windowed mode uses the saved size.
        /// </summary>
        private void UpdateResolution()
        {
            var data = _saveManager.Current;
            if (data.FullScreen)
            {
                var resolution = Screen.currentResolution;
                // FullScreenWindow is Unity's borderless full-screen window mode, sized here to
                // the monitor's current resolution, e.g. a 2560x1440 monitor gives 2560x1440
                // regardless of the saved size.
                Screen.SetResolution(resolution.width, resolution.height, FullScreenMode.FullScreenWindow);
            }
            else
            {
                var resolution = data.Resolution;
                // The saved size is a Vector2Int-style pair, e.g. 1280x720 opens a 1280 by 720
                // window.
                Screen.SetResolution(resolution.x, resolution.y, FullScreenMode.Windowed);
            }
        }

        private void SetUpVolume(IContainerBuilder builder)
        {
            var volumeCore = new MornSoundVolumeCore(_saveManager);
            builder.RegisterInstance(volumeCore);
        }

        private void SetUpLocalize(IContainerBuilder builder)
        {
            // The starting language comes from save data; the subscription below handles later
            // changes.
            _localizeCore = new MornLocalizeCore(_saveManager.Current.Language);
            builder.RegisterInstance(_localizeCore);
            // Keeps the localizer in sync with language changes in the save data.
            _saveManager.OnLocalizeChanged.Subscribe(x => _localizeCore.ChangeLanguage(x)).AddTo(this);
        }

        protected override void OnDestroy()
        {
            // Clears the Steam manager's static fields when the root scope is destroyed, so a
            // later scope does not start with values left from this one.
            MornSteamManager.ResetStaticField();
        }

        /// <summary>
        /// Maps each character to its voice config; built once in Configure from the three
        /// serialized configs.
        /// </summary>
        private class VoiceGetter : IVoiceGetter
        {
            private readonly GirlVoiceConfig _voiceConfigDaia;
            private readonly GirlVoiceConfig _voiceConfigHikaru;
            private readonly GirlVoiceConfig _voiceConfigSeika;

            public VoiceGetter(GirlVoiceConfig voiceConfigDaia,
                GirlVoiceConfig voiceConfigHikaru, GirlVoiceConfig voiceConfigSeika)
            {
                _voiceConfigDaia = voiceConfigDaia;
                _voiceConfigHikaru = voiceConfigHikaru;
                _voiceConfigSeika = voiceConfigSeika;
            }

            /// <summary>
            /// Unknown characters get null, so callers must handle a missing config.
            /// </summary>
            GirlVoiceConfig IVoiceGetter.Get(CharacterType characterType)
            {
                // Implemented explicitly, so Get is reachable only through an IVoiceGetter
                // reference, which is how it is registered above.
                return characterType switch
                {
                    CharacterType.Daia => _voiceConfigDaia,
                    CharacterType.Hikaru => _voiceConfigHikaru,
                    CharacterType.Seika => _voiceConfigSeika,
                    _ => null,
                };
            }
        }
    }
}
