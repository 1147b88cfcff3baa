/*
 * Stores inspector-set affinity point amounts for playing, clearing, a full combo, a perfect combo
 * and a first clear on a difficulty. It also holds reward data: a default panel piece count and,
 * for each of three characters, a list of opening movies keyed by level. Every value is exposed
 * through read-only properties, and nothing here computes awards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "CharacterAffinityPointConfig", menuName = "MomottoCrash/CharacterAffinityPointConfig")]
    public class CharacterAffinityPointConfig : ScriptableObject
    {
        [SerializeField] int _valuePlay;
        [SerializeField] int _valueCleared;
        [SerializeField] int _valueFullCombo;
        [SerializeField] int _valuePerfectCombo;
        [SerializeField] int _valueFirstClearedThisDifficulty;
        
        [Header("報酬関連")]
        [SerializeField] int _defaultGetPanelPeaceCount;
        /// <summary>
        /// One list per character, and each entry pairs a level with the video clip tied to that
        /// level.
        /// </summary>
        [SerializeField] List<RewardOpeningMovie> _opMovieDaia;
        [SerializeField] List<RewardOpeningMovie> _opMovieSeika;
        [SerializeField] List<RewardOpeningMovie> _opMovieHikaru;

        public int ValuePlay => _valuePlay;

        public int ValueCleared => _valueCleared;

        public int ValueFullCombo => _valueFullCombo;

        public int ValuePerfectCombo => _valuePerfectCombo;

        public int ValueFirstClearedThisDifficulty => _valueFirstClearedThisDifficulty;

        public int DefaultGetPanelPeaceCount => _defaultGetPanelPeaceCount;
        public List<RewardOpeningMovie> OpMovieDaia => _opMovieDaia;

        public List<RewardOpeningMovie> OpMovieSeika => _opMovieSeika;

        public List<RewardOpeningMovie> OpMovieHikaru => _opMovieHikaru;

        /// <summary>
        /// Serializable so Unity shows level and clip as an editable pair inside each list.
        /// </summary>
        [System.Serializable]
        public class RewardOpeningMovie
        {
            public int level;
            public VideoClip clip;
        }
    }
}
