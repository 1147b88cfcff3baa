/*
 * A process step that, on state entry, gathers every opening movie the player has unlocked across
 * the three characters and plays one of them at random. A movie is unlocked when its reward level
 * is at or below that character's saved affinity level. Progress tells the owning state machine
 * when playback is over.
 */
using System.Collections.Generic;
using MornArbor;
using MornEnum;
using UnityEngine;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash
{
        // ===== 再生用の Process（本流は “ビデオ動画再生” のみ） =====
        public class MomottoPlayRandomVideoProcess : ProcessBase
        {
            [SerializeField] private VideoPlayer _videoPlayer;
            [SerializeField] private CharacterAffinityPointConfig _characterAffinityPointConfig;

            [Inject] private SaveManager _saveManager;

            /// <summary>
            /// Reports playback from 0 to 1 as frame over frameCount; frame 150 of a 300-frame clip
            /// gives 0.5.
            /// </summary>
            public override float Progress
            {
                get
                {
                    // Requiring frame > 0 keeps a player that has not yet advanced from counting
                    // as finished just because it is not playing.
                    if (_videoPlayer && _videoPlayer.clip != null)
                    {
                        // ゴール判定（isPlaying が false かつ frame>0）を優先的に進捗=1へ
                        if (_videoPlayer.frame > 0 && !_videoPlayer.isPlaying)
                            return 1.0f;

                        // 通常は frame / frameCount
                        return Mathf.Clamp01(_videoPlayer.frame / (float)_videoPlayer.frameCount);
                    }
                    // With no player assigned, or no clip to play, the process reports itself
                    // complete at once.
                    return 1.0f;
                }
            }

            public override void OnStateBegin()
            {
                var characters = new[]
                {
                    (CharacterType.Daia, _characterAffinityPointConfig.OpMovieDaia),
                    (CharacterType.Hikaru, _characterAffinityPointConfig.OpMovieHikaru),
                    (CharacterType.Seika, _characterAffinityPointConfig.OpMovieSeika)
                };

                var clips = new List<VideoClip>();

                // 🔹 複数キャラ → 全部チェック
                foreach (var (character, movieList) in characters)
                {
                    // Affinity is looked up by the enum value's name used as a string key.
                    var affinity = _saveManager.Current.GetCharacterAffinity(character.ToString());
                    foreach (var reward in movieList)
                    {
                        // A clip listed under several unlocked rewards is added once per listing,
                        // which raises its odds.
                        if (reward.level <= affinity.Level && reward.clip != null)
                        {
                            clips.Add(reward.clip);
                        }
                    }
                }

                if (clips.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so with three clips rand
                    // is 0, 1 or 2.
                    int rand = Random.Range(0, clips.Count);
                    _videoPlayer.clip = clips[rand];
                    _videoPlayer.Play();
                }
                else
                {
                    // Without any clip, playback never starts; the player's clip is cleared so
                    // Progress reports completion.
                    _videoPlayer.clip = null;
                    Debug.LogWarning("再生可能な動画が見つかりませんでした！");
                }
            }
        }
}
