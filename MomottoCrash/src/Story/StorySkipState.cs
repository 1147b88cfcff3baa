/*
 * Moves to the next link in the first update in which the global UI submit input was pressed.
 */
using Arbor;
using MornGlobal;
using MornUGUI;
using UnityEngine;

namespace MomottoCrash.Story
{
    public class StorySkipState : StateBehaviour
    {
        [SerializeField] private StateLink _next;

        public override void OnStateUpdate()
        {
            if (MornUGUIGlobal.I.InputSubmit.WasPressedThisFrame())
            {
                Transition(_next);
            }
        }
    }
}
