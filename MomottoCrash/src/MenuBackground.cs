/*
 * Fades three menu background layers in or out to match the current menu screen. A layer shows
 * once the menu type reaches that layer's own MenuType value, so which layers appear follows the
 * enum's declaration order.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public sealed class MenuBackground : MonoBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;
        [SerializeField] private RawImage _titleBg;
        [SerializeField] private SpriteRenderer _characterSelectBg;
        [SerializeField] private SpriteRenderer _musicSelectBg;

        public void SetMenuType(MenuType menuType)
        {
            // Option leaves the backgrounds exactly as they are.
            if (menuType == MenuType.Option) return;
            TweenColorRawImage(_titleBg, menuType < MenuType.Title ? 0 : 1);
            TweenColor(_characterSelectBg, menuType < MenuType.CharacterSelect ? 0 : 1);
            TweenColor(_musicSelectBg, menuType < MenuType.MusicSelect ? 0 : 1);
        }

        private static void TweenColor(SpriteRenderer target, float alpha)
        {
            // Killing first lets a new fade replace one that is still running instead of fighting
            // it.
            target.DOKill();
            target.DOFade(alpha, 0.2f);
        }
        private static void TweenColorRawImage(RawImage target, float alpha)
        {
            target.DOKill();
            target.DOFade(alpha, 0.2f);
        }
    }
}
