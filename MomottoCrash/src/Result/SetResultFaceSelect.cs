/*
 * Sets up the selected character's reaction on the result screen when the state begins. It shows
 * only that character's object and fetches the character's voice settings. From the latest clear
 * type, rank and difficulty, it then picks a voice clip, a scream sound effect and a localized
 * comment. Both audio sources are started, and the comment goes to the result info controller.
 */
using System;
using Arbor;
using MornLocalize;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Result
{
    public class SetResultFaceSelect : StateBehaviour
    {
        [SerializeField] private GameObject _daia;
        [SerializeField] private GameObject _hikaru;
        [SerializeField] private GameObject _seika;
        [SerializeField] private AudioSource _voiceSource;
        [SerializeField] private AudioSource _seSource;
        [Inject] private OnePlaySaveHolder _saveHolder;
        [Inject] private SaveManager _saveManager;
        [Inject] private IVoiceGetter _voiceGetter;
        [SerializeField] private AudioClip _screamGood;
        [SerializeField] private AudioClip _screamGreat;

        [SerializeField] private ResultInfoSettingController _resultInfo;

        public override void OnStateBegin()
        {
            // Each object is active only when its character is the selected one.
            _daia?.SetActive(_saveHolder.SelectedCharacter == CharacterType.Daia);
            _hikaru?.SetActive(_saveHolder.SelectedCharacter == CharacterType.Hikaru);
            _seika?.SetActive(_saveHolder.SelectedCharacter == CharacterType.Seika);

            // Voice clips and comment keys come from this per-character config; each key is
            // resolved in the current save's language.
            var girlVoiceConfig = _voiceGetter.Get(_saveHolder.SelectedCharacter);
            var comment = "";

            // The great scream is the default. Only a failed play, or a plain clear with rank C, B
            // or A, switches it to the good scream.
            _seSource.clip = _screamGreat;

            switch (_saveHolder.LatestMusicClearType)
            {
                case MusicClearType.Failed:
                    _seSource.clip = _screamGood;
                    _voiceSource.clip = girlVoiceConfig.ResultBad;
                    comment = girlVoiceConfig.KeyResultBad.Get(_saveManager.Current.Language);
                    break;
                case MusicClearType.Clear:
                    // A plain clear splits on rank: C, B and A get the normal voice and comment,
                    // and every other rank gets the good voice with the great scream.
                    switch (_saveHolder.LatestMusicRank)
                    {
                        case MusicRank.C:
                        case MusicRank.B:
                        case MusicRank.A:
                            _voiceSource.clip = girlVoiceConfig.ResultNormal;
                            _seSource.clip = _screamGood;
                            comment = girlVoiceConfig.KeyResultNormal.Get(_saveManager.Current.Language);
                            break;
                        default:
                            _voiceSource.clip = girlVoiceConfig.ResultGood;
                            comment = girlVoiceConfig.KeyResultGood.Get(_saveManager.Current.Language);
                            break;
                    }

                    break;
                // Full combo and perfect split on difficulty instead of rank.
                case MusicClearType.FullCombo:

                    switch (_saveHolder.SelectedDifficulty)
                    {
                        case DifficultyType.Easy:
                            _voiceSource.clip = girlVoiceConfig.FullComboEasy;
                            comment = girlVoiceConfig.KeyFullComboEasy.Get(_saveManager.Current.Language);
                            break;
                        case DifficultyType.Normal:
                            _voiceSource.clip = girlVoiceConfig.FullComboNormal;
                            comment = girlVoiceConfig.KeyFullComboNormal.Get(_saveManager.Current.Language);
                            break;
                        case DifficultyType.Hard:
                            _voiceSource.clip = girlVoiceConfig.FullComboHard;
                            comment = girlVoiceConfig.KeyFullComboHard.Get(_saveManager.Current.Language);
                            break;
                        // VeryHard reuses the Hard voice and comment key here; the perfect branch
                        // below does the same.
                        case DifficultyType.VeryHard:
                            _voiceSource.clip = girlVoiceConfig.FullComboHard;
                            comment = girlVoiceConfig.KeyFullComboHard.Get(_saveManager.Current.Language);
                            break;
                        default:
                            // A difficulty outside the four handled values throws before anything
                            // is played.
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                case MusicClearType.Perfect:

                    switch (_saveHolder.SelectedDifficulty)
                    {
                        case DifficultyType.Easy:
                            _voiceSource.clip = girlVoiceConfig.AllPerfectEasy;
                            comment = girlVoiceConfig.KeyAllPerfectEasy.Get(_saveManager.Current.Language);
                            break;
                        case DifficultyType.Normal:
                            _voiceSource.clip = girlVoiceConfig.AllPerfectNormal;
                            comment = girlVoiceConfig.KeyAllPerfectNormal.Get(_saveManager.Current.Language);
                            break;
                        case DifficultyType.Hard:
                            _voiceSource.clip = girlVoiceConfig.AllPerfectHard;
                            comment = girlVoiceConfig.KeyAllPerfectHard.Get(_saveManager.Current.Language);
                            break;
                        case DifficultyType.VeryHard:
                            _voiceSource.clip = girlVoiceConfig.AllPerfectHard;
                            comment = girlVoiceConfig.KeyAllPerfectHard.Get(_saveManager.Current.Language);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
            }

            // A clear type not matched above leaves the comment empty and the voice source holding
            // whatever clip it already had, yet both sources still play.
            _voiceSource.Play();
            _seSource.Play();
            _resultInfo.ShowCharacterComment(comment);
        }
    }
}
