/*
 * Arbor state that, on each update while active, selects the configured target in the current
 * EventSystem whenever nothing is selected.
 */
using Arbor;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MomottoCrash
{
    public class ButtonAutoFocusState : StateBehaviour
    {
        [SerializeField] private GameObject _target;

        public override void OnStateUpdate()
        {
            var current = EventSystem.current;
            if (current.currentSelectedGameObject == null)
            {
                current.SetSelectedGameObject(_target);
            }
        }
    }
}
