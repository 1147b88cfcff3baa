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
            var bgm = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Bgm) * 10f);
            var movie = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Movie) * 10f);
            var se = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Se) * 10f);
            var voice = Mathf.RoundToInt(_saveManager.Current.LoadVolume(_database.Voice) * 10f);

            // Analyticsを送信
            _firebaseService.SendSettingsData(bgm, movie, se, voice);
        }
    }
}
