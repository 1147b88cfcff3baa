/*
 * Shows an integer as up to five digit images, one Image per place value, with the ones digit at
 * index 0. Set first hides every image, then enables and fills the places the number needs, and
 * finally activates only the GameObjects of enabled images. Each digit picks its sprite by digit
 * value from _sprites, so _sprites needs entries for 0 through 9.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash
{
    public class ImageText : MonoBehaviour
    {
        [SerializeField] private Sprite[] _sprites;
        [SerializeField] private Image[] _images;
        [SerializeField] private float _scale;
        [SerializeField] private bool _zeroPadding = false;

        [SerializeField] private int _debugSet;

        /// <summary>
        /// The context menu entry runs Set with _debugSet from the component's inspector menu.
        /// </summary>
        [ContextMenu("DebugSet")]
        private void DebugSet()
        {
            Set(_debugSet);
        }

        public void Set(int num)
        {
            foreach (var i in _images)
            {
                i.enabled = false;
            }

            // The ones place always shows; any number below 1, including 0 and negatives, shows
            // sprite 0 here.
            if (_images.Length > 0) // 0..
            {
                if (num >= 1)
                {
                    Set(_images[0], _sprites[(num / 1) % 10]);
                }
                else
                {
                    Set(_images[0], _sprites[0]);
                }
            }

            if (_images.Length > 1) // 10
            {
                // A higher place shows only once the number reaches it; otherwise it shows 0 with
                // _zeroPadding and stays hidden without it. Example: 42 with three images shows 2
                // and 4, and the hundreds image shows 0 only when padded.
                if (num >= 10)
                {
                    Set(_images[1], _sprites[(num / 10) % 10]);
                }
                else if (_zeroPadding)
                {
                    Set(_images[1], _sprites[0]);
                }
            }

            if (_images.Length > 2) // 100
            {
                if (num >= 100)
                {
                    Set(_images[2], _sprites[(num / 100) % 10]);
                }
                else if (_zeroPadding)
                {
                    Set(_images[2], _sprites[0]);
                }
            }

            if (_images.Length > 3) // 1000
            {
                if (num >= 1000)
                {
                    Set(_images[3], _sprites[(num / 1000) % 10]);
                }
                else if (_zeroPadding)
                {
                    Set(_images[3], _sprites[0]);
                }
            }

            // Places above the fifth are dropped because each place takes its digit modulo 10,
            // e.g. 123456 on five images shows 23456.
            if (_images.Length > 4) // 10000
            {
                if (num >= 10000)
                {
                    Set(_images[4], _sprites[(num / 10000) % 10]);
                }
                else if (_zeroPadding)
                {
                    Set(_images[4], _sprites[0]);
                }
            }

            // The enabled flags chosen above decide activation, so each hidden digit is
            // deactivated as a whole object.
            foreach (var i in _images)
            {
                i.gameObject.SetActive(i.enabled);
            }
        }

        private void Set(Image img, Sprite sprite)
        {
            img.enabled = true;
            img.sprite = sprite;
            // SetNativeSize sizes the RectTransform to the sprite's pixel size, so digit sprites
            // of different widths keep their own size.
            img.SetNativeSize();
        }
    }
}
