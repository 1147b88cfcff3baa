/*
 * Holds the cut scene to play next and an optional end callback. OnEnd runs that callback at most
 * once, because it clears it after invoking it.
 */
using System;

namespace MomottoCrash.CutScene
{
    /// <summary>
    /// カットシーン全体管理
    /// </summary>
    public sealed class CutSceneService
    {
        public CutSceneInfo CutSceneInfo { get; private set; }
        private Action _endCallback;

        public void SetCutSceneInfo(CutSceneInfo cutSceneInfo, Action endCallback = null)
        {
            CutSceneInfo = cutSceneInfo;
            // This replaces any earlier callback, so only the latest one is ever run.
            _endCallback = endCallback;
        }

        public void OnEnd()
        {
            _endCallback?.Invoke();
            _endCallback = null;
        }
    }
}
