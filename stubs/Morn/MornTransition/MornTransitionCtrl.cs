// Library replacement (plain): the scene-transition component the root scope holds; no member is used.
using UnityEngine;

namespace MornTransition
{
    public class MornTransitionCtrl : MonoBehaviour
    {
    }
}
