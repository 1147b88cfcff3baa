/*
 * On start, picks one clip at random, each equally likely, registers it under the name "cb" and
 * plays it; with an empty array nothing plays.
 */
using System;
using Arbor;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MornBeat;
using MornGlobal;
using MornUGUI;
using MornUtil;
using TMPro;
using UnityEngine;
namespace MomottoCrash
{
    public class SimpleAnimationRandom : MonoBehaviour
    {
        [SerializeField]
        private SimpleAnimation _animation;

        [SerializeField]
        private AnimationClip[] _clips;


        private void Start()
        {
            if (_clips.Length == 0) return;
            _animation.AddClip(_clips[UnityEngine.Random.Range(0,_clips.Length)], "cb");
            _animation.Play("cb");
        }
    }
}
