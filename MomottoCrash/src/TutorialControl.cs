/*
 * Shows spoken and written tutorial guides in time with the beat. When the current music is a
 * tutorial, Start parses a text log into tick commands and subscribes to beats; each matching beat
 * either opens the next guide line or closes both panels. Set walks a per-character text sheet
 * column by column, showing each column's text, voice and face in the center or side panel. Score
 * changes count catches, and at checkpoint columns that count picks a praise, small-praise or
 * consolation column before the next phase starts from zero.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MomottoCrash;
using MornBeat;
using MornInput;
using MornLocalize;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
	public class TutorialControl : MonoBehaviour
	{
		/// <summary>
		/// Pairs a placeholder word in guide text with the label to show for gamepad or keyboard
		/// input.
		/// </summary>
		[Serializable]
		public class ButtonGuide
		{
			public string _replaceWord;
			public string _gamepad;
			public string _keyboard;
		}

		[SerializeField]
		private TextAsset _logScript;

		/// <summary>
		/// Maps a beat tick to 1 (open the next guide) or 2 (close the guides); ticks with no entry
		/// do nothing.
		/// </summary>
		private Dictionary<int, int> _logTable = new Dictionary<int, int>();

		[Inject]
	    private MornBeatControllerMono _beatController;

	    [Inject]
	    private GameLogic _gameLogic;

	    [Inject]
	    private GameService _gameService;

	    [Inject]
	    private SaveManager _saveManager;

	    [SerializeField]
	    private MomocraTextSheet _sheet;

	    [SerializeField]
	    private Sprite[] _faceDaia;

	    [SerializeField]
	    private Sprite[] _faceHikaru;

	    [SerializeField]
	    private Sprite[] _faceSeika;

	    [Header("ボイス素材の配列、キャラごと")]
	    [SerializeField]
	    private AudioSource _voiceSource;

	    [SerializeField]
	    private TutorialVoiceSet _voiceSetDaia,
		    _voiceSetHikaru,
		    _voiceSetSeika;

	    [Header("センター")]
	    [SerializeField]
	    private GameObject _centerGuide;

	    [SerializeField]
	    private TextMeshProUGUI _centerText;

	    [SerializeField]
	    private Image _centerImage;

	    [Header("サイド")]
	    [SerializeField]
	    private GameObject _sideGuide;

	    [SerializeField]
	    private TextMeshProUGUI _sideText;

	    [SerializeField]
	    private Image _sideImage;

	    [Header("歓声")]
	    [SerializeField]
	    private AudioClip _cheerSound;

	    [SerializeField]
	    private AudioClip _cheerSoundSmall;

	    [Inject]
	    private IMornInput _input;

	    [Inject]
	    private CommonSeSource _seSource;

	    [SerializeField]
	    private ButtonGuide[] _guide;

	    /// <summary>
	    /// Index of the next sheet column Set will show; Set only ever keeps it or moves it
	    /// forward.
	    /// </summary>
	    int _curColomn = 0;
	    int _curSheetIdx;

	    /// <summary>
	    /// Checkpoint columns: reaching 4, 8 or 12 makes Set grade the phase's catch count before
	    /// showing anything.
	    /// </summary>
	    const int _colomnPhaseSoul = 4;

	    const int _colomnPhaseVirus = 8;

	    const int _colomnPhaseCat = 12;
	    /// <summary>
	    /// Catches counted since the last phase change; Set resets it when it moves to the next
	    /// phase.
	    /// </summary>
	    int _curPhaseGoodCount;

	    /// <summary>
	    /// Last score seen, so that a change in score, not the score itself, counts as one catch.
	    /// </summary>
	    int _cashedScore;
	    int _cashedPhase;

	    void Start()
	    {
		    this.Close();

		    // チュートリアルならログ読み取りを行う。
		    if (this._gameService.Music.isTutorial)
		    {
			    PrepareLogScript(_logScript);
			    
			    this._beatController.PlayModule.OnBeat.Subscribe(this.OnBeat).AddTo(this);
			    // The enum value serves as the sheet index and as the 0, 1 or 2 case that picks
			    // the voice set and face array.
			    this._curSheetIdx = (int)this._gameService.CurrentCharacter;
		    }

		    this._gameLogic.OnScoreChanged.Subscribe(x =>
			{
				// 何かしらのキャッチに成功したかどうか
				if (this._cashedScore != x)
				{
					this._curPhaseGoodCount++;
				}

				this._cashedScore = x;
			}
		    ).AddTo(this);

		    _cashedPhase = _colomnPhaseSoul;
		    _curPhaseGoodCount = 0;
	    }

	    // ログテキストを読み込む関数
	    void PrepareLogScript(TextAsset asset)
	    {
		    _logTable.Clear();

		    // Spaces are stripped and every remaining character is one tick across all lines, so
		    // lines "0010" then "2" open at tick 2 and close at tick 4; the empty strings from
		    // CRLF splits add no ticks.
		    string[] lines = asset.text.Replace(" ", "").Split(new char[] { '\n', '\r' });

		    int curTick = 0;
		    foreach (var line in lines)
		    {
			    for (int i = 0; i < line.Length; i++)
			    {
				    var keyChar = line[i];
				    if ((keyChar == '1') || (keyChar == '2'))
				    {
					    _logTable[curTick] = (keyChar == '1') ? 1 : 2;
				    }
				    curTick++;
			    }
		    }
	    }

	    // 読み込んだログファイルに従ってガイドをオンオフする
	    void OnBeat(MornBeatTimingInfo beat)
	    {
		    if (_logTable.TryGetValue(beat.CurrentTick, out var state))
		    {
			    if (state == 1)
			    {
				    this.Set();
			    }
			    else if (state == 2)
			    {
				    this.Close();
			    }
		    }
	    }

	    private void Set()
	    {
		    string word = "";

		    // Past the sheet's last column, every later open command only logs and returns.
		    if (this._curColomn >= this._sheet.sheets[this._curSheetIdx].list.Count)
		    {
			    Debug.Log("シートの終端に到達しました。");
			    return;
		    }

		    // ソウルフェーズだったら
		    if (this._curColomn == _colomnPhaseSoul)
		    {
			    // Example: six or more catches keep column 4 with the full cheer, four or five
			    // pick column 5 with the small cheer, fewer pick column 6.
			    if (_curPhaseGoodCount > 5)
			    {
				    this._curColomn = _colomnPhaseSoul;
				    this._seSource.Play(this._cheerSound, 1f);
			    }
			    else if (_curPhaseGoodCount > 3)
			    {
				    this._curColomn = 5;
				    this._seSource.Play(this._cheerSoundSmall, 1f);			    
			    }
			    else
			    {
				    this._curColomn = 6; // ざんねんモモステ
			    }
		    }

		    // ウイルスフェーズだったら
		    if (this._curColomn == _colomnPhaseVirus)
		    {
			    if (_curPhaseGoodCount > 5)
			    {
				    this._curColomn = _colomnPhaseVirus;
				    this._seSource.Play(this._cheerSound, 1f);
			    }
			    else if (_curPhaseGoodCount > 3)
			    {
				    this._curColomn = 9;
				    this._seSource.Play(this._cheerSoundSmall, 1f);			    
			    }
			    else
			    {
				    this._curColomn = 10; // ざんねんモモステ
			    }
		    }

		    // キャットフェーズだったら
		    if (this._curColomn == _colomnPhaseCat)
		    {
			    // The cat phase uses lower thresholds: two or more catches, exactly one, or none.
			    if (_curPhaseGoodCount > 1)
			    {
				    this._curColomn = _colomnPhaseCat;
				    this._seSource.Play(this._cheerSound, 1f);
			    }
			    else if (_curPhaseGoodCount > 0)
			    {
				    this._curColomn = 13;
				    this._seSource.Play(this._cheerSoundSmall, 1f);			    
			    }
			    else
			    {
				    this._curColomn = 14; // ざんねんモモステ
			    }
		    }

			// The sheet's jp field is used as the localization key, and the text is looked up for
			// the saved language.
			MornLocalizeString morn = new MornLocalizeString();
			morn.StringType = MornLocalizeStringType.Localized;
			morn.Key = this._sheet.sheets[this._curSheetIdx].list[this._curColomn].jp;
			Debug.Log("localize key : " + morn.Key);

			word = morn.Get(this._saveManager.Current.Language);

			// Null or a single space returns before anything is shown or advanced, so the same
			// column is tried again on the next open command.
			if (word == null || word == " ")
			{
				Debug.Log("curWord is null");
				return;
			}

		    if (!this._sheet.sheets[this._curSheetIdx].list[this._curColomn].isSide)
		    {
			    // Killing running tweens first stops a pending close tween from moving the panel
			    // after this opening pop.
			    this._centerGuide.transform.DOKill();

			    this._centerGuide.transform.DOLocalMoveY(7.25f, 0);
			    this._centerGuide.transform.DOLocalMoveY(8.25f, 0.1f).SetEase(Ease.OutQuad);

			    // ボイスの再生
			    switch (this._curSheetIdx)
			    {
				    case 0:
					    // Voice clips are indexed by column, so each voice set needs an entry at
					    // every column shown in the center panel.
					    this._voiceSource.PlayOneShot(this._voiceSetDaia.Voice[this._curColomn]);
					    break;							
				    case 1:
					    this._voiceSource.PlayOneShot(this._voiceSetHikaru.Voice[this._curColomn]);
					    break;
				    case 2:
					    this._voiceSource.PlayOneShot(this._voiceSetSeika.Voice[this._curColomn]);
					    break;
				    default:
					    this._voiceSource.PlayOneShot(this._voiceSetDaia.Voice[this._curColomn]);
					    break;
			    }

			    this._centerText.text = word;

			    // A face of -1 hides the image and centers the text; any other value selects a
			    // sprite and shifts the text to the right of it.
			    if (this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face != -1)
			    {
				    this._centerImage.enabled = true;

				    switch (this._curSheetIdx)
				    {
					    case 0:
						    this._centerImage.sprite = this._faceDaia[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;							
					    case 1:
						    this._centerImage.sprite = this._faceHikaru[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;
					    case 2:
						    this._centerImage.sprite = this._faceSeika[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;
					    default:
						    this._centerImage.sprite = this._faceDaia[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;
				    }

				    this._centerImage.SetNativeSize();
				    this._centerText.alignment  = TextAlignmentOptions.Left;
				    this._centerText.transform.localPosition = new Vector3(6.2f, 0, 0);
			    }
			    else
			    {
				    this._centerImage.enabled = false;
				    this._centerText.alignment  = TextAlignmentOptions.Center;
				    this._centerText.transform.localPosition = new Vector3(0, 0, 0);
			    }
		    }
		    else
		    {
			    this._sideGuide.transform.DOKill();
			    this._sideGuide.transform.DOLocalMoveX(-18.25f, 0.2f).SetEase(Ease.OutQuad);

			    string content = word;

			    // Placeholder words get gamepad labels when the scheme string is exactly
			    // "Gamepad", and keyboard labels for any other scheme.
			    if (_input.CurrentScheme == "Gamepad")
			    {
				    for (int i = 0; i < _guide.Length; i++)
				    {
					    content = content.Replace(_guide[i]._replaceWord, _guide[i]._gamepad);
				    }
			    }
			    else
			    {
				    for (int i = 0; i < _guide.Length; i++)
				    {
					    content = content.Replace(_guide[i]._replaceWord, _guide[i]._keyboard);
				    }
			    }

			    this._sideText.text = content;

			    if (this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face != -1)
			    {
				    switch (this._curSheetIdx)
				    {
					    case 0:
						    this._sideImage.sprite = this._faceDaia[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;							
					    case 1:
						    this._sideImage.sprite = this._faceHikaru[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;
					    case 2:
						    this._sideImage.sprite = this._faceSeika[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;
					    default:
						    this._sideImage.sprite = this._faceDaia[this._sheet.sheets[this._curSheetIdx].list[this._curColomn].face];
						    break;
				    }

				    this._sideImage.SetNativeSize();
			    }
		    }		

		    // ソウルフェーズがおわったら	
		    if (this._curColomn == _colomnPhaseSoul || this._curColomn == 5 || this._curColomn == 6)
		    {
			    this._curColomn = 7;

			    Debug.Log("change phase : _colomnPhaseVirus");

			    // フェーズ変更
			    _cashedPhase = _colomnPhaseVirus;
			    _curPhaseGoodCount = 0;
			    return;		    
		    }

		    // ウイルスフェーズがおわったら	
		    if (this._curColomn == _colomnPhaseVirus || this._curColomn == 9 || this._curColomn == 10)
		    {
			    this._curColomn = 11;
			    Debug.Log("change phase : _colomnPhaseCat");
			    _cashedPhase = _colomnPhaseCat;
			    _curPhaseGoodCount = 0;
			    return;		    
		    }

		    // キャットフェーズがおわったら
		    if (this._curColomn == _colomnPhaseCat || this._curColomn == 13 || this._curColomn == 14)
		    {
			    // Cat outcomes jump to column 15; every other column simply advances by one.
			    this._curColomn = 15;
		    }
		    else
		    {
		    this._curColomn++;
		    }
	    }

	    private void Close()
	    {
		    this._sideGuide.transform.DOKill();

		    this._sideGuide.transform.DOLocalMoveX(-38.25f, 0.1f).SetEase(Ease.InQuad);

		    this._centerGuide.transform.DOKill();

		    // The center panel rests at -18.25; if it is elsewhere, it dips to 8 over 0.1 s and
		    // then snaps to -18.25 once that ends, so repeated closes do not replay the dip.
		    if (this._centerGuide.transform.localPosition.y != -18.25f)
		    {
			    this._centerGuide.transform.DOLocalMoveY(8f, 0.1f).SetEase(Ease.Linear); 
			    this._centerGuide.transform.DOLocalMoveY(-18.25f, 0f).SetDelay(0.1f);	
		    }
	    }
	}
}
