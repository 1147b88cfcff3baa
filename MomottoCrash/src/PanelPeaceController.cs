/*
 * Runs a per-character gallery of panel pictures. Each page is one picture covered by fifteen
 * pieces, which are uncovered as the saved piece count grows. A strip of slots scrolls sideways
 * with DOTween; after each scroll the slot array is rotated and every slot's sprite and covers are
 * recomputed. The reveal order is a shuffle seeded from the save, so it repeats across sessions. A
 * fully collected page can open in an enlarged view, which blocks scrolling until it is shrunk.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using DG.Tweening;
using MornEnum;
using System.Linq;
using TMPro;
using VContainer;

namespace MomottoCrash
{

    public class PanelPeaceController : MonoBehaviour
    {
        [Inject] SaveManager _saveManager;
        
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Image _backgroundMove;
        [SerializeField] private Sprite[] _moveBG;
        [SerializeField] private Color _colorDaia = Color.cyan;
        [SerializeField] private Color _colorHikaru = Color.magenta;
        [SerializeField] private Color _colorSeika = Color.yellow;
        [SerializeField] private PageGuideUIController _pageGuideUIController;
        
        [SerializeField] private Image _expandPanelImage;
        [SerializeField] private GameObject _expandPanelBG;
        
        [SerializeField] private Sprite[] _panelDaia;
        [SerializeField] private Sprite[] _panelHikaru;
        [SerializeField] private Sprite[] _panelSeika;
        [SerializeField] private Color _hiddenDaia = Color.cyan;
        [SerializeField] private Color _hiddenHikaru = Color.magenta;
        [SerializeField] private Color _hiddenSeika = Color.yellow;

        /// <summary>
        /// Shows the pieces owned on the current page over the per-page total, for example 5/15.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _peaceCount;
        /// <summary>
        /// The slots are ordered left to right; scrolling rotates this array so that index 2 stays
        /// the centre slot, which shows the current page.
        /// </summary>
        [SerializeField] private RectTransform[] _panels;
        
        [SerializeField] private GameObject _keyGuideDefault;
        [SerializeField] private GameObject _keyGuideExpanded;
        
        private Vector2[] _panelPositions;
        /// <summary>
        /// Stays true while a scroll tween runs, so the array rotation in its completion callback
        /// is never overlapped by another scroll.
        /// </summary>
        private bool _isAnimating = false;
        [SerializeField] private float _panelWidth;
        [SerializeField] private float _bgColorChangeDuration = 1f;
        [SerializeField] private float _scrollDuration = 0.5f;
        private bool _isExpanded;

        public bool IsExpanded => _isExpanded;

        private CharacterType _currentChara = CharacterType.Daia;
        private int _currentPage = 0;

        /// <summary>
        /// Piece counts map to pages in blocks of this size.
        /// </summary>
        private const int PANELS_PER_PAGE = 15;

        /// <summary>
        /// For each character, entry j names the cover that is removed when the (j+1)-th piece is
        /// owned.
        /// </summary>
        private Dictionary<CharacterType, int[]> _shuffledOrder;

        /// <summary>
        /// Reads the seed here, so the save manager must be injected before Awake runs. Each
        /// character's seed is the saved seed plus its enum value, which gives distinct but
        /// repeatable orders.
        /// </summary>
        private void Awake()
        {
            int seed = _saveManager.Current.PanelPeaceSeed;
            _shuffledOrder = new();
            
            foreach (var chara in System.Enum.GetValues(typeof(CharacterType)))
            {
                int charSeed = seed + (int)chara;
                _shuffledOrder[(CharacterType)chara] = GenerateShuffledIndices(PANELS_PER_PAGE, charSeed);
            }
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            _expandPanelImage.gameObject.SetActive(false);
            _expandPanelBG.SetActive(false);
            
            // 各パネルを中心位置を挟んで左右に配置
            for (int i = 0; i < _panels.Length; i++) 
            {
                // Slot i sits at (i - 2) panel widths, so with width 400 the first four slots
                // start at -800, -400, 0 and 400.
                _panels[i].anchoredPosition =
                    new Vector2((i - 2) * _panelWidth, 0);
            }

            // パネルの初期化
            RefreshAllPanels();
            UpdateGuideUI();
            UpdateBackgroundColor();
        }

        /// <summary>
        /// 左右移動
        /// </summary>
        /// <param name="toRight"></param>
        public bool MovementPanel(bool toRight)
        {
            // Returns false without moving while the enlarged view is open or a scroll is running;
            // the caller uses this to decide whether to play the cursor sound.
            if (_isExpanded || _isAnimating) return false;
            
            // ページ更新
            _currentPage = (_currentPage + (toRight ? 1 : -1) + GetMaxPage(_currentChara)) % GetMaxPage(_currentChara);
            // The page index was wrapped with max added before the modulo, so with 3 pages, moving
            // left from page 0 gives (0 - 1 + 3) % 3 = 2.
            ScrollPanels(toRight);
            UpdateGuideUI();
            return true;
        }
        
        /// <summary>
        /// The page count is the length of the character's sprite array; any other value falls back
        /// to a single page.
        /// </summary>
        private int GetMaxPage(CharacterType character)
        {
            return character switch
            {
                CharacterType.Daia => _panelDaia.Length,
                CharacterType.Hikaru => _panelHikaru.Length,
                CharacterType.Seika => _panelSeika.Length,
                _ => 1 // 念のため保険
            };
        }

        /// <summary>
        /// キャラ切り替え
        /// </summary>
        /// <param name="toNext"></param>
        public void ChangeCharacter(bool toNext)
        {
            var characters = (CharacterType[])System.Enum.GetValues(typeof(CharacterType));
            int index = System.Array.IndexOf(characters, _currentChara);
            // Wraps at both ends; with three values, going back from index 0 gives (0 - 1 + 3) % 3
            // = 2.
            index = (index + (toNext ? 1 : -1) + characters.Length) % characters.Length;

            _currentChara = characters[index];
            // Every character change restarts on page 0, because the new sprite array may be
            // shorter than the old one.
            _currentPage = 0;
            RefreshAllPanels();
            UpdateGuideUI();
            UpdateBackgroundColor();
        }
        
        /// <summary>
        /// ガイドの取得
        /// </summary>
        private void UpdateGuideUI()
        {
            _pageGuideUIController.UpdateGuide(GetMaxPage(_currentChara), _currentPage);
            
            // The expanded key guide shows only while the current page is fully collected, which
            // is when submit can open the enlarged view.
            if(CheckExpandPanel())
            {
                _keyGuideDefault.SetActive(false);
                _keyGuideExpanded.SetActive(true);
            }
            else
            {
                _keyGuideDefault.SetActive(true);
                _keyGuideExpanded.SetActive(false);
            }
        }

        /// <summary>
        /// スクロールして実際のDataの入れ替えを行う
        /// イメージスクロールとデータの入れ替えを完全に分離し、再入力を防止
        /// </summary>
        /// <param name="toRight"></param>
        private void ScrollPanels(bool toRight)
        {
            _isAnimating = true;
            // Moving right slides every slot one width to the left, which brings the next page in
            // from the right.
            float direction = toRight ? -1 : 1;

            // The slot tweens are joined so they run in parallel and share one completion
            // callback.
            Sequence scrollSequence = DOTween.Sequence();
            foreach (var panel in _panels)
            {
                scrollSequence.Join(
                    panel.DOAnchorPosX(panel.anchoredPosition.x + direction * _panelWidth, _scrollDuration)
                );
            }

            scrollSequence.OnComplete(() =>
            {
                if (toRight)
                {
                    // The leftmost slot has gone off screen, so it moves to the end of the array,
                    // one width right of the new second-to-last slot; the strip then covers the
                    // same positions again.
                    RectTransform firstPanel = _panels[0];

                    for (int i = 0; i < _panels.Length - 1; i++)
                    {
                        _panels[i] = _panels[i + 1];
                    }

                    _panels[_panels.Length - 1] = firstPanel;

                    firstPanel.anchoredPosition = new Vector2(
                        _panels[_panels.Length - 2].anchoredPosition.x + _panelWidth, 0);
                }
                else
                {
                    // This mirrors the right scroll: the rightmost slot moves to the front, one
                    // width left of the new second slot.
                    RectTransform lastPanel = _panels[_panels.Length - 1];

                    for (int i = _panels.Length - 1; i > 0; i--)
                    {
                        _panels[i] = _panels[i - 1];
                    }

                    _panels[0] = lastPanel;

                    lastPanel.anchoredPosition = new Vector2(
                        _panels[1].anchoredPosition.x - _panelWidth, 0);
                }

                // The flag is cleared before RefreshAllPanels reassigns the sprites to the rotated
                // slots.
                _isAnimating = false;
                RefreshAllPanels();
            });
        }

        /// <summary>
        /// パネルイメージの更新
        /// </summary>
        private void RefreshAllPanels()
        {
            int max = GetMaxPage(_currentChara);
            int[] panelPages = new int[4];

            // Slot i shows page current + (i - 2), with max added before the wrap; with 3 pages on
            // page 0, the slots show pages 1, 2, 0 and 1.
            panelPages[0] = (_currentPage - 2 + max) % max;
            panelPages[1] = (_currentPage - 1 + max) % max;
            panelPages[2] = _currentPage;
            panelPages[3] = (_currentPage + 1) % max;

            for (int i = 0; i < _panels.Length; i++)
            {
                RefreshPanel(_panels[i], panelPages[i]);
            }
            
            // With 20 pieces, page 0 shows 15/15, page 1 shows 5/15 and page 2 shows 0/15.
            int haveCount = Mathf.Clamp(GetPieceCount(_currentChara) - _currentPage * PANELS_PER_PAGE, 0, PANELS_PER_PAGE);
            _peaceCount.text = $"{haveCount}/{PANELS_PER_PAGE}";
        }

        /// <summary>
        /// パネルイメージの更新(反映)
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="pageIndex"></param>
        private void RefreshPanel(RectTransform panel, int pageIndex)
        {
            // スプライトの取得
            Sprite[] spriteArray = _currentChara switch
            {
                CharacterType.Daia => _panelDaia,
                CharacterType.Hikaru => _panelHikaru,
                CharacterType.Seika => _panelSeika,
                _ => _panelDaia
            };
            
            // The picture image is expected as the slot's second child.
            var backgroundPanel = panel.transform.GetChild(1).GetComponent<Image>();
            // Covers are found by tag, inactive ones included; at least fifteen are needed so that
            // every shuffled index is valid.
            var hiddenPieces = panel.GetComponentsInChildren<Image>(true)
                .Where(img => img.CompareTag("PanelHidden"))
                .ToArray();
            
            // 隠されているイメージの色を初期化
            Color hiddenColor = new(1, 1, 1, 1);
            
            // キャラに応じた色
            switch (_currentChara)
            {
                case CharacterType.Daia:
                    hiddenColor = _hiddenDaia;
                    break;
                case CharacterType.Hikaru:
                    hiddenColor = _hiddenHikaru;
                    break;
                case CharacterType.Seika:
                    hiddenColor = _hiddenSeika;
                    break;
            }

            foreach (var img in hiddenPieces)
                img.color = hiddenColor;
            
            // backGroundにスプライトを適用
            backgroundPanel.sprite = spriteArray[pageIndex];

            // affinityに依存したパネルの欠片数
            var haveCount = Mathf.Clamp(
                GetPieceCount(_currentChara) - pageIndex * PANELS_PER_PAGE,
                0, PANELS_PER_PAGE);

            // One order serves every page of a character, so each page uncovers its pieces in the
            // same pattern.
            var order = _shuffledOrder[_currentChara];

            for (int j = 0; j < PANELS_PER_PAGE; j++)
            {
                var index = order[j];
                // The first haveCount entries of the order lose their covers; with haveCount 3,
                // only covers order[0], order[1] and order[2] are disabled.
                hiddenPieces[index].enabled = j >= haveCount;
            }
        }
        
        private int GetPieceCount(CharacterType character)
        {
            // A character with no affinity record counts as having zero pieces.
            return _saveManager.Current.GetCharacterAffinity(character.ToString())?.HavePeaceCount ?? 0;
        }
        
        /// <summary>
        /// A Fisher–Yates shuffle of 0..count-1 driven by a seeded System.Random, so a given seed
        /// yields the same permutation each time.
        /// </summary>
        private int[] GenerateShuffledIndices(int count, int seed)
        {
            var indices = new int[count];
            for (int i = 0; i < count; i++) indices[i] = i;

            var rand = new System.Random(seed);
            for (int i = count - 1; i > 0; i--)
            {
                // Next(i + 1) picks from 0..i inclusive, which gives every permutation an equal
                // chance.
                int j = rand.Next(i + 1);
                (indices[i], indices[j]) = (indices[j], indices[i]);
            }

            return indices;
        }

        private int SeedsCount => PANELS_PER_PAGE;
        
        /// <summary>
        /// True only when all fifteen pieces of the current page are owned; for page 1 this needs
        /// at least 30 pieces.
        /// </summary>
        private bool CheckExpandPanel()
        {
            var peaceCount = GetPieceCount(_currentChara);
            var havePieceNum = Mathf.Clamp(peaceCount - _currentPage * PANELS_PER_PAGE, 0, PANELS_PER_PAGE);

            if (havePieceNum >= PANELS_PER_PAGE) return true;
            
            return false;
        }

        /// <summary>
        /// 拡大表示
        /// </summary>
        public void TryExpandPanel()
        {
            if (!CheckExpandPanel()) return;
            
            ExpandPanel();
        }

        private void ExpandPanel()
        {
            // While this flag is set, MovementPanel is blocked, and so are the state's submit and
            // character changes, until ShrinkPanel clears it.
            _isExpanded = true;
            _expandPanelImage.gameObject.SetActive(true);
            _expandPanelBG.SetActive(true);

            Sprite[] spriteArray = _currentChara switch
            {
                CharacterType.Daia => _panelDaia,
                CharacterType.Hikaru => _panelHikaru,
                CharacterType.Seika => _panelSeika,
                _ => _panelDaia
            };
            _expandPanelImage.sprite = spriteArray[_currentPage];
        }

        /// <summary>
        /// パネルを縮小表示
        /// </summary>
        public void ShrinkPanel()
        {
            _isExpanded = false;
            _expandPanelImage.gameObject.SetActive(false);
            _expandPanelBG.SetActive(false);
        }

        /// <summary>
        /// 背景色の更新
        /// </summary>
        private void UpdateBackgroundColor()
        {
            Color newColor = _currentChara switch
            {
                CharacterType.Daia => _colorDaia,
                CharacterType.Hikaru => _colorHikaru,
                CharacterType.Seika => _colorSeika,
                _ => Color.white
            };

            // The moving background sprite changes at once while the colour fades; _moveBG needs
            // three sprites, one per character in order.
            switch (_currentChara)
            {
                case CharacterType.Daia:
                    _backgroundMove.sprite = _moveBG[0];
                    break;
                case CharacterType.Hikaru:
                    _backgroundMove.sprite = _moveBG[1];
                    break;
                case CharacterType.Seika:
                    _backgroundMove.sprite = _moveBG[2];
                    break;
                default:
                    _backgroundMove.sprite = _moveBG[0];
                    break;
            }
            
            // Fades from the current colour to the character's colour over _bgColorChangeDuration
            // seconds with an ease-out curve.
            _backgroundImage.DOColor(newColor, _bgColorChangeDuration).SetEase(Ease.OutQuad);
        }
    }
}
