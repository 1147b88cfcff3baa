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

		private void Start()
		{
			this._scoreOriginScale = this._scoreParent.localScale;

			this._gameLogic.OnScoreChanged
				.Subscribe(x =>
				{
					// The score is hidden while it is 0 or less.
					this._scoreParent.gameObject.SetActive(x > 0);
					this._scoreText.Set(x);

					// Killing the previous punch keeps fast score changes from stacking scale
					// changes on the parent.
					this._scoreParent.DOKill();
					this._scoreParent.DOPunchScale(this._scoreOriginScale * 0.05f, 0.05f, 10);
				}).AddTo(this);

			this._gameLogic.OnShowSubtitle
				.Subscribe(async x =>
				{
					this._subtitle.text = x.text;
					await UniTask.Delay(TimeSpan.FromSeconds(x.duration));
					this._subtitle.text = string.Empty;
				}).AddTo(this);
		}
	}
}
