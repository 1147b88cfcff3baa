/*
 * On entering its state, passes the configured menu type to the injected MenuBackground so the
 * background layers fade to match.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class MenuBackgroundSetState : StateBehaviour
    {
        [Inject] private MenuBackground _menuBackground;
        [SerializeField] private MenuType _menuType;

        public override void OnStateBegin()
        {
            _menuBackground.SetMenuType(_menuType);
        }
    }
}
