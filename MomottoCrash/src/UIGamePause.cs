/*
 * Shows the running score on the pause screen by subscribing to the game logic's score changes,
 * with the subscription ending when this object is destroyed.
 */
using DG.Tweening;
using MomottoCrash;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
	public sealed class UIGamePause : MonoBehaviour
	{
		[Inject]
		private GameLogic _gameLogic;

		[SerializeField]
		private ImageText _scoreText;


		[SerializeField]
		private RectTransform _scoreParent;

		private Vector2 _scoreOriginScale;

		private void Start()
		{
			// Stored before any punch runs, so each punch is 5% of the scene's scale rather than
			// of a mid-punch size.
			this._scoreOriginScale = this._scoreParent.localScale;

			this._gameLogic.OnScoreChanged
				.Subscribe(x =>
				{
					// Same behaviour as the main score display: hidden at 0 and punched on each
					// change.
					this._scoreParent.gameObject.SetActive(x > 0);
					this._scoreText.Set(x);

					this._scoreParent.DOKill(true);
					this._scoreParent.DOPunchScale(this._scoreOriginScale * 0.05f, 0.05f, 10);
				}).AddTo(this);
		}
	}
}
