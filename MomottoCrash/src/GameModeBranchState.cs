/*
 * Arbor state that, on entry, reads the game mode from the injected one-play save holder and
 * follows the state link configured for that mode.
 */
using UnityEngine;
using VContainer;
using Arbor;

namespace MomottoCrash
{
	/// <summary>
	/// ゲームモードによる処理分岐
	/// </summary>
	public class GameModeBranchState : StateBehaviour
	{
		[Inject]
		private OnePlaySaveHolder _saveHolder;
	
		[SerializeField]
		private StateLink _none = default;
		[SerializeField]
		private StateLink _story = default;
		[SerializeField]
		private StateLink _freePlay = default;
		
		public override void OnStateBegin()
		{
			switch (this._saveHolder.CurrentGameMode)
			{
				case GameMode.None:
					this.Transition(this._none);
					break;
				case GameMode.Story:
					this.Transition(this._story);
					break;
				case GameMode.FreePlay:
					this.Transition(this._freePlay);
					break;
				// An unlisted mode only logs an error, so no transition happens and the graph
				// stays in this state.
				default:
					Debug.LogError($"Invalid GameMode: {_saveHolder.CurrentGameMode}");
					break;
			}
		}
	}
}
