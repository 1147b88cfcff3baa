using UnityEngine;

namespace MomottoCrash
{
    /// <summary>
    /// Each frame, the effect follows the complete image's x and y scale, relative to its own
    /// starting scale; z keeps the starting value.
    /// </summary>
    public class PanelCompleteEffectController : MonoBehaviour
    {
        [SerializeField] RectTransform _complete;
        [SerializeField] RectTransform _effect;
        
        private Vector3 _originScale;

        
        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            _originScale = _effect.localScale;
        }

        // Update is called once per frame
        void Update()
        {
            // Example: a starting scale of 2 with complete at 0.5 gives an effect scale of 1.
            _effect.localScale  = new Vector3(_originScale.x * _complete.localScale.x, _originScale.y * _complete.localScale.y, _originScale.z);
        }
    }
}
