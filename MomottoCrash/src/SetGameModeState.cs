/*
 * Arbor state that, on entry, writes its serialized game mode into the shared save holder, the
 * value GameModeBranchState branches on.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash {
    /// <summary>
    /// GameModeを設定するState
    /// </summary>
    public class SetGameModeState : StateBehaviour {
        [Inject]
        private OnePlaySaveHolder _saveHolder;
        [SerializeField]
        private GameMode _gameMode;

        public override void OnStateBegin() {
            this._saveHolder.CurrentGameMode = this._gameMode;
        }
    }
}
