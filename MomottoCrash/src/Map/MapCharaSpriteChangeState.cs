/*
 * Runs every frame. It follows the no-input link while the map character's NoInput flag is set,
 * and the any-input link otherwise. When its Submit flag is set, it also requests the submit link
 * in the same update.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using MornSound;
using UnityEngine;

namespace MomottoCrash.Map
{
    public class MapCharaSpriteChangeState : StateBehaviour
    {
        [SerializeField]
        private MapCharaMono _chara;

        [SerializeField]
        private StateLink _noInput;

        [SerializeField]
        private StateLink _anyInput;

        [SerializeField]
        private StateLink _submit;

        public override void OnStateUpdate()
        {
            if (_chara.NoInput)
            {
                Transition(_noInput);
            }
            else
            {
                Transition(_anyInput);
            }

            if (_chara.Submit)
            {
                Transition(_submit);
            }
        }
    }
}
