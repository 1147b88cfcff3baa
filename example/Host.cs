using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Arbor;
using MomottoCrash;
using MornBeat;
using MornUtil;
using UnityEngine;
using VContainer;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The host's part: builds what the engine would load from scenes, then lets EngineLoop run it.
    /// </summary>
    public static class Host
    {
        /// <summary>Clears the world and points the save folder at the given one, or a fresh temp folder.</summary>
        public static void NewWorld(string dataPath = null)
        {
            EngineLoop.Reset();
            Application.persistentDataPath = dataPath ??
                Path.Combine(Path.GetTempPath(), "MomottoCrash", Guid.NewGuid().ToString("N"));
        }

        /// <summary>Builds the root scope's objects under DontDestroyOnLoad and boots them.</summary>
        public static RootLifetimeScope BootRoot()
        {
            var go = new GameObject("Root");
            var scope = go.AddComponent<RootLifetimeScope>();
            Object.DontDestroyOnLoad(go);
            // The root scene holds a source for each shared audio channel.
            foreach (var channel in new[] { typeof(CommonBgmSource), typeof(CommonSeSource), typeof(CommonVoiceSource) })
            {
                var channelObject = new GameObject(channel.Name, channel, typeof(AudioSource));
                channelObject.transform.SetParent(go.transform);
                Set(channelObject.GetComponent(channel), "_audioSource", channelObject.GetComponent<AudioSource>());
            }

            SceneBlanks.Fill(go);
            EngineLoop.Tick();
            return scope;
        }

        public static T Resolve<T>(RootLifetimeScope root) => root.Container.Resolve<T>();

        /// <summary>
        /// Builds a scene: its scope (a plain MornLifetimeScope unless one is given) and a state machine
        /// holding the given behaviours, the first one as the start state. The caller fills the blanks
        /// (SceneBlanks.Fill) before the first frame.
        /// </summary>
        public static ArborFSM Scene(out GameObject root, params Type[] states) =>
            Scene<MornLifetimeScope>(out root, states);

        public static ArborFSM Scene<TScope>(out GameObject root, params Type[] states) where TScope : MornLifetimeScope
        {
            root = new GameObject("Scene");
            root.AddComponent<TScope>();
            var fsmObject = new GameObject("FSM");
            fsmObject.transform.SetParent(root.transform);
            var fsm = fsmObject.AddComponent<ArborFSM>();
            foreach (var type in states)
            {
                fsm.AddState(type.Name, (StateBehaviour)fsmObject.AddComponent(type));
            }

            return fsm;
        }

        /// <summary>
        /// Builds the game scene: GameLifetimeScope, the objects it registers (blanks filled, notes at 10 units/s)
        /// and its state machine GamePrepare → GameStart → GameUpdate, whose pause link goes to GamePauseInitial →
        /// GamePauseCountDown → back to GameUpdate and whose exit link to an empty "End" state.
        /// </summary>
        public static ArborFSM GameScene(out GameObject root)
        {
            var fsm = Scene<GameLifetimeScope>(out root, typeof(GamePrepareState), typeof(GameStartState),
                typeof(GameUpdateState), typeof(GamePauseInitialState), typeof(GamePauseCountDownState));
            var s = fsm.states;
            Link(s[0].behaviours[0], "_exitStateLink", s[1]);
            Link(s[1].behaviours[0], "_nextState", s[2]);
            Link(s[2].behaviours[0], "_exitStateLink", fsm.AddState("End"));
            Link(s[2].behaviours[0], "_pauseStateLink", s[3]);
            Link(s[3].behaviours[0], "_resumeStateLink", s[4]);
            Link(s[4].behaviours[0], "_resumeStateLink", s[2]);
            SceneBlanks.Fill(root);
            Get<GameSettings>(root.GetComponent<GameLifetimeScope>(), "_gameSettings").DefaultNotesSpeed = 10;
            return fsm;
        }

        /// <summary>
        /// A song whose chart (every difficulty) is the given text and whose beat memo times tick i at i * step
        /// seconds, for as many ticks as the chart has, on a clip as long as that.
        /// </summary>
        public static MusicMemo Song(string chart, float step = 0.125f)
        {
            var ticks = chart.Count(c => c is not (' ' or '\r' or '\n'));
            var memo = ScriptableObject.CreateInstance<MornBeatMemoSo>();
            Set(memo, "_clip", new AudioClip { length = ticks * step });
            memo.OverrideTimingList(Enumerable.Range(0, ticks).Select(i => i * step).ToList());
            var music = ScriptableObject.CreateInstance<MusicMemo>();
            music.BeatMemo = memo;
            music.EasyMusicScore = music.NormalMusicScore = music.HardMusicScore = new TextAsset(chart);
            music.name = music.SaveKey = "song";
            return music;
        }

        /// <summary>Connects a behaviour's serialized link (by field name) to a state.</summary>
        public static void Link(object behaviour, string field, State target) =>
            ((StateLink)Field(behaviour, field).GetValue(behaviour) ?? Set(behaviour, field, new StateLink())).Target = target;

        /// <summary>Sets a serialized field, as the scene file would.</summary>
        public static T Set<T>(object target, string field, T value)
        {
            Field(target, field).SetValue(target, value);
            return value;
        }

        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        private static FieldInfo Field(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return f;
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
