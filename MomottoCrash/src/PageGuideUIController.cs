/*
 * Shows a row of page dots. On each update it rebuilds one dot per page from a prefab under the
 * container. It then gives the selected dot the highlighted sprite and the rest the plain one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash
{
    /// <summary>
    /// パネルページガイドUIのコントローラ
    /// </summary>
    public class PageGuideUIController : MonoBehaviour
    {
        [Header("Guide Settings")]
        [SerializeField] private Sprite _selectedSprite;  // 選択時のスプライト
        [SerializeField] private Sprite _unselectedSprite; // 非選択時のスプライト
        [SerializeField] private GameObject _dotPrefab;  // ドットのプレハブ
        [SerializeField] private Transform _dotContainer; // ドットを格納する親

        private List<Image> _dots = new();
        
        /// <summary>
        /// ガイドの更新処理
        /// </summary>
        /// <param name="totalPages">パネルの枚数</param>
        /// <param name="selectedIndex">選択インデックス</param>
        public void UpdateGuide(int totalPages, int selectedIndex)
        {
            // The dots are rebuilt on every call, so their count always follows totalPages, even
            // when it changes.
            SetupDots(totalPages);
            RefreshDots(selectedIndex);
        }

        /// <summary>
        /// ドットの初期化を行う
        /// </summary>
        private void SetupDots(int totalPages)
        {
            // ドットを初期化
            foreach(var dot in _dots)
            {
                // Unity defers Destroy to the end of the frame, so the old dots stay visible for
                // that frame, but they are already out of the list.
                Destroy(dot.gameObject);
            }
            _dots.Clear();

            // ドット生成
            for(int i = 0; i < totalPages; i++)
            {
                var dotObj = Instantiate(_dotPrefab, _dotContainer);
                // The prefab needs an Image on its root; otherwise image is null.
                var image = dotObj.GetComponent<Image>();
                image.sprite = _unselectedSprite;
                _dots.Add(image);
            }
        }

        /// <summary>
        /// 指定時に応じてドットのスプライトを更新する
        /// </summary>
        /// <param name="selectedIndex">選択インデックス</param>
        private void RefreshDots(int selectedIndex)
        {
            for(int i = 0; i < _dots.Count; i++)
            {
                // An index outside 0..Count-1 highlights no dot. SetNativeSize resizes each dot to
                // its sprite, so the two sprites may differ in size.
                _dots[i].sprite = i == selectedIndex ? _selectedSprite : _unselectedSprite;
                _dots[i].SetNativeSize();
            }
        }
    }
}
