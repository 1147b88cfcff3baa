/*
 * Holds inspector-set affinity level data as a ScriptableObject asset: a maximum level, a maximum
 * mid level and a list of thresholds. Each threshold maps a starting level to the mid-level points
 * needed from that level on. GetRequiredMidLevelPointsForLevel reads the thresholds to find the
 * points for a given level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "CharacterAffinityLevelConfig", menuName = "MomottoCrash/CharacterAffinityLevelConfig")]
    public class CharacterAffinityLevelConfig : ScriptableObject
    {
        [SerializeField] int _maxLevel;
        [SerializeField] int _maxMidLevel = 6;
        [SerializeField] List<LevelThreshold> _thresholds = new();

        public int MaxLevel => _maxLevel;
        public int MaxMidLevel => _maxMidLevel;
        
        public List<LevelThreshold> Thresholds => _thresholds;
        
        
        
        /// <summary>
        /// Scans every threshold in list order and keeps the last one whose levelStart is at or
        /// below level, so the last match in list order wins rather than the highest levelStart.
        /// With thresholds {1: 100, 5: 200}, level 7 yields 200, and level 0 or an empty list falls
        /// back to 100.
        /// </summary>
        public int GetRequiredMidLevelPointsForLevel(int level)
        {
            // 初期値（閾値が1つもない場合のフォールバック）
            int requiredPoints = 100;

            // 閾値を順に処理して、levelが含まれる範囲の最後の設定を採用
            foreach (var threshold in Thresholds)
            {
                if (level >= threshold.levelStart)
                {
                    requiredPoints = threshold.requiredMidLevelPoints;
                }
            }

            return requiredPoints;
        }

        [System.Serializable]
        public class LevelThreshold
        {
            public int levelStart;
            public int requiredMidLevelPoints;
        }
    }
}
