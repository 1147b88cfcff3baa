/*
 * Animates a menu character portrait between a center slot and two side slots over MoveDuration
 * seconds. The center shows it at full scale with the selected image; either side shrinks it to
 * 0.8 and shows the deselected image instead. OnSelect blinks the selected image.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash
{
    public sealed class MenuChara : MonoBehaviour
    {
        private static readonly Vector3 _center = new(0, 0);
        private static readonly Vector3 _right = new(455, -110);
        private static readonly Vector3 _left = new(-455, -110);
        
        private const float FrontScale = 1f;
        private const float BackScale = 0.8f;
        public const float MoveDuration = 0.2f;
        
        [SerializeField] private Image _selected;
        [SerializeField] private Image _deselected;
        
        public void OnSelect()
        {
            _selected.DOKill();
            // Fades to clear and back four times at 0.07s each, about 0.28s in all, and the even
            // yoyo count ends on the starting color.
            _selected.DOColor(Color.clear, 0.07f).SetLoops(4, LoopType.Yoyo);
        }
        private void DOLocalPosition(Vector3 aim)
        {
            // This kills every tween on the transform, including a running scale, so callers start
            // their DOScale after this call.
            transform.DOKill();
            transform.DOLocalMove(aim, MoveDuration);
        }
        public void DOCenter()
        {
            DOLocalPosition(_center);
            transform.DOScale(FrontScale, MoveDuration);
            _selected.gameObject.SetActive(true);
            _deselected.gameObject.SetActive(false);
        }
        public void DOLeft()
        {
            DOLocalPosition(_left);
            transform.DOScale(BackScale, MoveDuration);
            _selected.gameObject.SetActive(false);
            _deselected.gameObject.SetActive(true);
        }
        public void DORight()
        {
            DOLocalPosition(_right);
            transform.DOScale(BackScale, MoveDuration);
            _selected.gameObject.SetActive(false);
            _deselected.gameObject.SetActive(true);
        }
        
    }
}
