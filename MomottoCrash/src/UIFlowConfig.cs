/*
 * Asset holding the flow settings shared by UIFlow and UISelectedFlow: the seconds per bob cycle
 * and the height of the bob.
 */
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "UIFlowConfig", menuName = "MomottoCrash/UIFlowConfig")]
    public sealed class UIFlowConfig : ScriptableObject
    {
        [SerializeField] private float _flowInterval;
        [SerializeField] private float _flowPower;

        public float FlowInterval => _flowInterval;

        public float FlowPower => _flowPower;
    }
}
