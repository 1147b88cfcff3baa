/*
 * Shows the combo count, hiding its parent while the combo is zero. ComboAnim plays particles and
 * briefly brightens and enlarges the count, restoring both after two seconds.
 */
using DG.Tweening;
using MomottoCrash;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
	public sealed class UIGameCombo : MonoBehaviour
	{
		[Inject]
		private GameLogic _gameLogic;

		[SerializeField]
		private ImageText _comboText;
		[SerializeField]
		private CanvasGroup _comboCanvas;

		[SerializeField]
		private RectTransform _comboParent;
		[SerializeField]
		private ParticleSystem _particle;


		private Vector2 _comboOriginScale;
		private Vector2 _scoreOriginScale;

		private float _originAlpha = 0.2f;

		private void Awake()
		{
			this._comboCanvas.alpha = _originAlpha;

			// Scale is captured before any tween, so ComboAnim always returns to this value and
			// not to a mid-animation scale.
			this._comboOriginScale = this._comboText.transform.localScale;

			this._gameLogic.OnComboChanged
				.Subscribe(x =>
				{
					if (x == 0)
					{
						this._comboParent.gameObject.SetActive(false);
					}
					else
					{
						this._comboParent.gameObject.SetActive(true);

						this._comboText.Set(x);
					}
				}).AddTo(this);
		}

		public void ComboAnim()
		{
			this._particle.Play();

			this._comboCanvas.DOFade(0.35f, 0.1f);
			// Both fades start on the same call; the delayed one restores the resting alpha of 0.2
			// after two seconds.
			this._comboCanvas.DOFade(_originAlpha, 0.1f).SetDelay(2f);

			this._comboText.transform.DOScale(this._comboOriginScale * 1.1f, 0.1f).SetEase(Ease.OutSine);
    		this._comboText.transform.DOScale(this._comboOriginScale, 0.1f).SetEase(Ease.OutSine).SetDelay(2f);
		}
	}
}
