/*
 * Arbor state that, on entry, reads the last focused character from the current save's map data
 * and immediately transitions along the state link set in the inspector for that character. The
 * save manager is injected by VContainer.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapCharaBranchState : StateBehaviour
    {
        [SerializeField]
        private StateLink _seikaState = null;
        [SerializeField]
        private StateLink _hikaruState = null;
        [SerializeField]
        private StateLink _daiaState = null;

        [Inject]
        private SaveManager _saveManager = null;

        public override void OnStateBegin()
        {
            switch (_saveManager.Current.MapData.LastFocusChara)
            {
                case CharacterType.Seika:
                    Transition(_seikaState);
                    break;
                case CharacterType.Hikaru:
                    Transition(_hikaruState);
                    break;
                case CharacterType.Daia:
                    Transition(_daiaState);
                    break;
                default:
                    // Any other character value throws here. A missing branch therefore surfaces
                    // as an error when the state is entered, rather than as a state that never
                    // transitions.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
