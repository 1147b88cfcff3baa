/*
 * A ScriptableObject asset, created from the editor's asset menu, that stores a scroll speed, a
 * distance and a left X position and exposes them read-only.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "ScrollTextConfig", menuName = "MomottoCrash/ScrollTextConfig")]
    public sealed class ScrollTextConfig : ScriptableObject
    {
        [SerializeField] private float _scrollSpeed;
        [SerializeField] private float _distance;
        [SerializeField] private float _leftX;
        
        public float ScrollSpeed => _scrollSpeed;
        public float Distance => _distance;
        public float LeftX => _leftX;
    }
}
