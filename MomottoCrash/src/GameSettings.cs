/*
 * Asset of tuning values: note speed, cat-note sounds, and gauge values for each difficulty, with
 * a shared gauge maximum.
 */
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "GameSettings", menuName = "MomottoCrash/GameSettings")]
    public sealed class GameSettings : ScriptableObject
    {
        public float DefaultNotesSpeed;

        public AudioClip CatOk;
        public AudioClip CatOk_Daia;
        public AudioClip CatOk_Hikaru;
        public AudioClip CatOk_Seika;
        public AudioClip CatNg;

        public GaugeValue GaugeEasy;
        public GaugeValue GaugeNormal;
        public GaugeValue GaugeHard;
        public GaugeValue GaugeVeryHard;
        public int GaugeMaxValue = 500;

        /// <summary>
        /// Per-difficulty gauge changes for each judgement, plus the value needed to clear, all
        /// read against GaugeMaxValue.
        /// </summary>
        [System.Serializable]
        public class GaugeValue
        {
            public int Good;
            public int ClearBorder = 75;

            public int Perfect = 5;
            public int Bad = -2;
        }
    }
}
