/*
 * Drives the tension gauge display from injected game events. Awake gives the gauge image its own
 * material, resets everything to empty, then subscribes to three events. Gauge changes set the
 * fill rate, a marker and two object pairs. Character changes swap three sprites. Initialization
 * repositions the clear-border flag from the current difficulty.
 */
using MomottoCrash;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
	public class TensionGaugeController : MonoBehaviour
	{

		/// <summary>
		/// Property ID cached once so each SetFloat skips the string lookup.
		/// </summary>
		static readonly int _rate = Shader.PropertyToID("_Rate");

		[Inject]
		private GameLogic _gameLogic;

		[Inject]
		private GameSettings _gameSettings;

		[Inject]
		private GameService _gameService;

		[SerializeField]
		private Image _gauge;

		[SerializeField]
		private GameTensionFlag _flag;

		[SerializeField]
		private GameTensionFlag _gaugeMomo;

		[SerializeField]
		private GameObject _soulA;

		[SerializeField]
		private GameObject _soulB;

		[SerializeField]
		private GameObject _momoA;

		[SerializeField]
		private GameObject _momoB;

		[SerializeField]
		private Image _base;

		[SerializeField]
		private Sprite _baseHikaru;

		[SerializeField]
		private Sprite _baseSeika;

		[SerializeField]
		private Sprite _baseDaia;

		[SerializeField]
		private Image _crown;

		[SerializeField]
		private Sprite _crownHikaru;

		[SerializeField]
		private Sprite _crownSeika;

		[SerializeField]
		private Sprite _crownDaia;

		[SerializeField]
		private Image _futomomo;

		[SerializeField]
		private Sprite _futomomoHikaru;

		[SerializeField]
		private Sprite _futomomoSeika;

		[SerializeField]
		private Sprite _futomomoDaia;

		private Material _gaugeMaterial;

		private void Awake()
		{
			// Without this copy, writing _Rate would change the shared material for every image
			// that uses it.
			var material = Instantiate(this._gauge.material);
			this._gauge.material = material;
			this._gaugeMaterial = material;

			this._gaugeMaterial.SetFloat(_rate, 0f);
			this._gaugeMomo.UpdateFlag(0f);

			this._soulA.SetActive(true);
			this._soulB.SetActive(false);
			this._momoA.SetActive(true);
			this._momoB.SetActive(false);

			this._gameService.OnInitialized.Subscribe(_ =>
			{
				this.SetBorder();
			}).AddTo(this);
			
			this._gameLogic.OnGaugeChanged.Subscribe(x =>
			{
				// Example: with a maximum of 200, a gauge value of 150 gives rate 0.75; values of
				// 200 or more clamp to 1, which hides the A objects and shows the B objects.
				var rate = Mathf.Clamp01(x / (float)this._gameSettings.GaugeMaxValue);
				this._gaugeMaterial.SetFloat(_rate, rate);
				this._gaugeMomo.UpdateFlag(rate);

				this._soulA.SetActive(rate < 1);
				this._soulB.SetActive(rate >= 1);
				this._momoA.SetActive(rate < 1);
				this._momoB.SetActive(rate >= 1);
			}).AddTo(this);

			this._gameService.OnCharacterChanged.Subscribe(x =>
			{
				// Any character other than the two named cases falls back to the third set of
				// sprites.
				this._base.sprite = x switch
					{
						CharacterType.Hikaru => this._baseHikaru,
						CharacterType.Seika => this._baseSeika,
						_ => this._baseDaia,
					};

				this._crown.sprite = x switch
					{
						CharacterType.Hikaru => this._crownHikaru,
						CharacterType.Seika => this._crownSeika,
						_ => this._crownDaia,
					};

				this._futomomo.sprite = x switch
					{
						CharacterType.Hikaru => this._futomomoHikaru,
						CharacterType.Seika => this._futomomoSeika,
						_ => this._futomomoDaia,
					};
			}).AddTo(this);

			// The border is placed once now from the current difficulty, and again each time
			// OnInitialized fires.
			this.SetBorder();
		}

		private void SetBorder()
		{
			var border = 0;

			var difficulty = this._gameService.Difficulty;

			switch (difficulty)
			{
				case DifficultyType.Easy:
					border = this._gameSettings.GaugeEasy.ClearBorder;
					break;
				case DifficultyType.Normal:
					border = this._gameSettings.GaugeNormal.ClearBorder;
					break;
				case DifficultyType.Hard:
					border = this._gameSettings.GaugeHard.ClearBorder;
					break;
				case DifficultyType.VeryHard:
					border = this._gameSettings.GaugeVeryHard.ClearBorder;
					break;
				default:
					// An unlisted difficulty throws here, and the exception also escapes Awake.
					throw new System.ArgumentOutOfRangeException();
			}

			// ClearBorder is read as a percentage: a border of 70 puts the flag at 0.7 of the
			// gauge, and anything above 100 clamps to the end.
			var normalized = Mathf.Clamp01(border / 100f);
			this._flag.UpdateFlag(normalized);
		}
	}
}
