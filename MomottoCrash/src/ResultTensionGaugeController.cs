using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class ResultTensionGaugeController : MonoBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;

        [SerializeField] Slider _gauge;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            // Slider.value is clamped to the slider's min and max, so that range must match
            // LatestGaugePercent.
            _gauge.value = _saveHolder.LatestGaugePercent;
        }
    }
}
