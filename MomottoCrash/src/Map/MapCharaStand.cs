/*
 * Shows the stand picture of the map's current character, switching between an idle object and a
 * wait object for that character. Awake subscribes to the service's current character. On each
 * non-null change it turns on only that character's idle object and turns all three wait objects
 * off. Update then picks idle or wait every frame from the character's NoInput flag. The
 * subscription is tied to this component's lifetime through AddTo.
 */
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public sealed class MapCharaStand : MonoBehaviour
    {
        [SerializeField] private GameObject _daiaIdle;
        [SerializeField] private GameObject _daiaWait;
        [SerializeField] private GameObject _seikaIdle;
        [SerializeField] private GameObject _seikaWait;
        [SerializeField] private GameObject _hikaruIdle;
        [SerializeField] private GameObject _hikaruWait;

        [Inject] private MapLifetimeScope.MapService _mapService;

        private void Awake()
        {
            _mapService.CurrentChara.Where(x => x != null).Subscribe(
                x =>
                {
                    _daiaIdle.SetActive(x.CharaType == CharacterType.Daia);
                    _daiaWait.SetActive(false);
                    
                    _seikaIdle.SetActive(x.CharaType == CharacterType.Seika);
                    _seikaWait.SetActive(false);
                    
                    _hikaruIdle.SetActive(x.CharaType == CharacterType.Hikaru);
                    _hikaruWait.SetActive(false);
                }).AddTo(this);
        }


        private void Update()
        {
            var chara = _mapService.CurrentChara.Value;
            if (chara == null) return;

            // Any type other than Daia or Seika falls through to the Hikaru objects.
            var idle = chara.CharaType switch
            {
                CharacterType.Daia => _daiaIdle,
                CharacterType.Seika => _seikaIdle,
                _ => _hikaruIdle
            };
            var wait = chara.CharaType switch
            {
                CharacterType.Daia => _daiaWait,
                CharacterType.Seika => _seikaWait,
                _ => _hikaruWait
            };
            // While NoInput is set, the wait pose replaces the idle pose. The other characters'
            // objects stay as Awake left them.
            if (chara.NoInput)
            {
                idle.SetActive(false);
                wait.SetActive(true);
            }
            else
            {
                idle.SetActive(true);
                wait.SetActive(false);
            }
        }
    }
}
