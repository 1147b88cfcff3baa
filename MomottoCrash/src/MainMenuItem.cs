/*
 * Drives one main menu entry's look. On select it slides the entry to its selected position, swaps
 * in the selected sprites and spins the icon backing; on deselect it reverses those steps; on
 * submit it shakes the entry. The description text is filled once at start from the localized
 * string in the saved language.
 */
using DG.Tweening;
using Cysharp.Threading.Tasks;
using MornLocalize;
using TMPro;
using UnityEngine;
using VContainer;
using UnityEngine.UI;

namespace MomottoCrash
{
    public class MainMenuItem : MonoBehaviour
    {
        [SerializeField] private MornLocalizeString localizeString;

        [Inject] private SaveManager _saveManager;

        [SerializeField] private Transform _object;
        [SerializeField] private Image _base;
        [SerializeField] private Image _modeName;
        [SerializeField] private TextMeshProUGUI _modeDescription;
        [SerializeField] private Transform _iconBack;

        [Header("選択時素材")]
        [SerializeField] private Sprite _baseSelect;
        [SerializeField] private Sprite _modeNameSelect;
        [SerializeField] private Vector3 _positionSelect;

        [Header("非選択時素材")]
        [SerializeField] private Sprite _baseDeselect;
        [SerializeField] private Sprite _modeNameDeselect;
        [SerializeField] private Vector3 _positionDeselect;

        public void Start()
        {
            // Runs once, so a language change after start does not refresh this text.
            _modeDescription.text = localizeString.Get(_saveManager.Current.Language);
        }
        public void OnSubmit()
        {
            _object.DOShakePosition(0.5f, 10.0f);
        }
        public void OnSelect()
        {
            _object.DOLocalMove(_positionSelect, 0.1f);
            _base.sprite = _baseSelect;
            _modeName.sprite = _modeNameSelect;
            // Killing first stops a rotation left from an earlier select from stacking with the
            // new one.
            _iconBack.DOKill();
            // SetLoops(-1) repeats without end, so only a DOKill on the icon backing stops it, as
            // OnDeselect does.
            _iconBack.DOLocalRotate(new Vector3(0, 0, 180), 5.0f).SetEase(Ease.Linear).SetLoops(-1);
        }
        public void OnDeselect()
        {
            _object.DOLocalMove(_positionDeselect, 0.1f);
            _base.sprite = _baseDeselect;
            _modeName.sprite = _modeNameDeselect;
            _iconBack.DOKill();
        }
    }
}
