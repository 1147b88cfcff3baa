/*
 * Wipes the saved player data and quits the application when two reset actions are both performed
 * in the same frame.
 */
using UnityEngine;
using MornUtil;
using MornEnum;
using VContainer;
using UnityEngine.InputSystem;

namespace MomottoCrash
{
    public class ResetPlayerData : MonoBehaviour
    {
        [SerializeField] private AudioClip _resetClip;
        [SerializeField] private InputActionReference _resetKey0;
        [SerializeField] private InputActionReference _resetKey1;
        [Inject] SaveManager _saveManager;
        
        // Update is called once per frame 
        void Update()
        {
            // Both actions must report a performance in one frame, so presses landing on different
            // frames never trigger a reset.
            if (_resetKey0.action.WasPerformedThisFrame() && _resetKey1.action.WasPerformedThisFrame())
            {
                _saveManager.ResetData();
                MornApp.Quit();
            }
        }
    }
}
