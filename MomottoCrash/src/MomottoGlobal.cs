/*
 * ScriptableObject asset, created from the MomottoCrash menu, that holds shared UI sound clips and
 * the default music memo through the MornGlobalBase<MomottoGlobal> base. The static Log,
 * LogWarning, LogError and SetDirty helpers forward to the matching internal methods through I, so
 * callers need no reference to the asset.
 */
using MornGlobal;
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "MomottoGlobal", menuName = "MomottoCrash/MomottoGlobal")]
    public sealed class MomottoGlobal : MornGlobalBase<MomottoGlobal>
    {
        [SerializeField] private AudioClip _buttonSougCursorClip;
        [SerializeField] private AudioClip _buttonValueChangeClip;
        [SerializeField] private AudioClip _buttonSubmitBigClip;
        [SerializeField] private AudioClip _buttonChangeClip;
        [SerializeField] private AudioClip _buttonNgClip;
        
        /// <summary>
        /// Module name passed to the base class.
        /// </summary>
        protected override string ModuleName => "MomottoGlobal";
        
        public AudioClip ButtonSougCursorClip => _buttonSougCursorClip;
        public AudioClip ButtonSubmitBigClip => _buttonSubmitBigClip;
        public AudioClip ButtonChangeClip => _buttonChangeClip;
        public AudioClip ButtonValueChangeClip => _buttonValueChangeClip;
        public AudioClip ButtonNgClip => _buttonNgClip;

        public MusicMemo DefaultMusicMemo;
        
        public static void Log(string message)
        {
            I.LogInternal(message);
        }

        public static void LogWarning(string message)
        {
            I.LogWarningInternal(message);
        }

        public static void LogError(string message)
        {
            I.LogErrorInternal(message);
        }

        public static void SetDirty(Object target)
        {
            I.SetDirtyInternal(target);
        }
    }
}
