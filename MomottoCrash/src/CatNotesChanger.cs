/*
 * Swaps the sprites on three renderers (wait, vaid and ok) to the set for a given character. Each
 * character type has three serialized sprites, one per renderer, so the inspector must fill all
 * nine. The walk animation field is serialized but not used by the code shown.
 */
using UnityEngine;

namespace MomottoCrash
{
    public class CatNotesChanger : MonoBehaviour
    {
        [SerializeField] private SimpleAnimation _walkAnimation;
        [SerializeField] private SpriteRenderer _waitRenderer;
        [SerializeField] private SpriteRenderer _vaidRenderer;
        [SerializeField] private SpriteRenderer _okRenderer;

        [SerializeField] private Sprite _waitDaia;
        [SerializeField] private Sprite _vaidDaia;
        [SerializeField] private Sprite _okDaia;

        [SerializeField] private Sprite _waitSeika;
        [SerializeField] private Sprite _vaidSeika;
        [SerializeField] private Sprite _okSeika;

        [SerializeField] private Sprite _waitHikaru;
        [SerializeField] private Sprite _vaidHikaru;
        [SerializeField] private Sprite _okHikaru;

        
        public void Set(CharacterType chara)
        {
            
            // Only the three listed character types are handled; any other value leaves whatever
            // sprites the renderers already show.
            switch (chara)
            {
                case CharacterType.Daia:
                    _waitRenderer.sprite = _waitDaia; 
                    _vaidRenderer.sprite = _vaidDaia;               
                    _okRenderer.sprite = _okDaia;
                    break;
                case CharacterType.Seika:
                    _waitRenderer.sprite = _waitSeika; 
                    _vaidRenderer.sprite = _vaidSeika;                
                    _okRenderer.sprite = _okSeika;
                    break;
                case CharacterType.Hikaru:
                    _waitRenderer.sprite = _waitHikaru; 
                    _vaidRenderer.sprite = _vaidHikaru;                    
                    _okRenderer.sprite = _okHikaru;
                    break;
            }
        }
    }
}
