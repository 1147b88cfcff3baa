// Library replacement (working): a StateBehaviour that leaves through its own link once Progress reaches 1.
using Arbor;
using UnityEngine;

namespace MornArbor
{
    public abstract class ProcessBase : StateBehaviour
    {
        [SerializeField] private StateLink _next;

        public abstract float Progress { get; }

        public override void OnStateUpdate()
        {
            if (Progress >= 1f) Transition(_next);
        }
    }
}
