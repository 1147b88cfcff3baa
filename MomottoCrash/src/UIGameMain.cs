using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MomottoCrash;
using TMPro;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
	public sealed class UIGameMain : MonoBehaviour
	{
		[Inject]
		private GameLogic _gameLogic;

		[SerializeField]
		private ImageText _scoreText;

		[SerializeField]
		private RectTransform _scoreParent;

		[SerializeField]
		private TMP_Text _subtitle;

		private Vector2 _scoreOriginScale;

		private int _subtitleCount;

		private void Start()
		{
			this._scoreOriginScale = this._scoreParent.localScale;

			this._gameLogic.OnScoreChanged
				.Subscribe(x =>
				{
					// The score is hidden while it is 0 or less.
					this._scoreParent.gameObject.SetActive(x > 0);
					this._scoreText.Set(x);

					// Completing the previous punch returns the parent to its scale, so fast score
					// changes do not stack scale changes on it.
					this._scoreParent.DOKill(true);
					this._scoreParent.DOPunchScale(this._scoreOriginScale * 0.05f, 0.05f, 10);
				}).AddTo(this);

			this._gameLogic.OnShowSubtitle
				.Subscribe(async x =>
				{
					// Only the latest subtitle's timer clears the text.
					var count = ++this._subtitleCount;
					this._subtitle.text = x.text;
					await UniTask.Delay(TimeSpan.FromSeconds(x.duration));
					if (count == this._subtitleCount) this._subtitle.text = string.Empty;
				}).AddTo(this);
		}
	}
}
