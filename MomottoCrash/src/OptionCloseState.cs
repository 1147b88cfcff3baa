/*
 * On entering this Arbor state, reads the four saved volume settings, turns each into a whole step
 * count and reports the four together through FirebaseService.
 */
using Firebase.Database;
using UnityEngine;
using Arbor;
using VContainer;

namespace MomottoCrash
{
    /// <summary>
    /// The empty menu path keeps this state behaviour out of the Add Component menu.
    /// </summary>
    [AddComponentMenu("")]
    public class OptionCloseState : StateBehaviour
    {
        [Inject] private FirebaseService _firebaseService;
        [Inject] private OptionDatabase _database;

        [Inject] private SaveManager _saveManager;

        public override void OnStateBegin()
        {
            // Scaling by Const.VolumeLength and rounding matches how OptionItem.SetCurrentIndex
            // derives its slider index, so analytics receives the same step the player saw.
            var bgm = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Bgm) * Const.VolumeLength);
            var movie = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Movie) * Const.VolumeLength);
            var se = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Se) * Const.VolumeLength);
            var voice = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Voice) * Const.VolumeLength);

            // Analyticsを送信
            _firebaseService.SendSettingsData(bgm, movie, se, voice);
        }
    }
}
