/*
 * Moves a map character between the step markers held by the injected map service, using the step
 * list that matches its character type. SetStep clamps the index and places the character at the
 * step's position plus the service offset and the step's offset for this character. The move is
 * instant on first placement and a short tween afterwards. It also switches which step marker is
 * shown for this character. MapCharaStand reads the public NoInput flag.
 */
using DG.Tweening;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    /// <summary>
    /// マップ上のキャラの子オブジェクトにアタッチする
    /// </summary>
    public class MapCharaMono : MonoBehaviour
    {
        [SerializeField] private CharacterType _charaType;

        [Inject] private MapLifetimeScope.MapService _service;

        public bool NoInput;
        public bool Submit;

        public int CurrentStepIndex { get; private set; }

        public CharacterType CharaType => _charaType;
        
        public MapStepMono CurrentStep { get; private set; }

        public void SetStep(int stepIndex, bool isInitialized = false)
        {
            var steps = _charaType switch
            {
                CharacterType.Seika => _service.SeikaSteps,
                CharacterType.Hikaru => _service.HikaruSteps,
                CharacterType.Daia => _service.DaiaSteps,
                _ => throw new System.ArgumentOutOfRangeException()
            };
            // Out-of-range indexes snap to the ends: with 5 steps, -2 becomes 0 and 9 becomes 4.
            CurrentStepIndex = Mathf.Clamp(stepIndex, 0, steps.Count - 1);

            var mapStepMono = steps[CurrentStepIndex];
            if (mapStepMono != null)
            {
                var pos = mapStepMono.transform.position + _service.PosOffset;
                pos += mapStepMono.GetCharaOffset(_charaType); // 独自オフセットを追加
                
                // Kills any running tween first, so an earlier DOMove cannot keep pulling the
                // character toward an older step.
                transform.DOKill();
                
                // The initial placement jumps straight there without showing the step marker;
                // later moves glide over 0.2 seconds and show it.
                if (isInitialized)
                {
                    transform.position = pos;
                    mapStepMono.ShowStep(false, _charaType);
                }
                else
                {
                    transform.DOMove(pos, 0.2f).SetEase(Ease.InOutSine);
                    mapStepMono.ShowStep(true, _charaType);
                }
            }

            if (CurrentStep != null)
            {
                CurrentStep.ShowStep(false, _charaType);
            }

            CurrentStep = mapStepMono;
        }
    }
}
