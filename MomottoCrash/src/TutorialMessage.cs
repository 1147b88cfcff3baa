/*
 * A ScriptableObject asset holding tutorial entries, created from the Scriptable Objects menu.
 * Each entry holds a multiline text, word sets for the three characters, an image, an audio clip
 * and a side flag. This type only stores them; it has no logic of its own.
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
    [CreateAssetMenu(fileName = "TutorialMessage", menuName = "Scriptable Objects/TutorialMessage")]
    public class TutorialMessage : ScriptableObject
    {
        public TutorialColomn[] _message;
        [Serializable]
        public class TutorialColomn
        {
            [Multiline(4)] public string _word;
            public TutorialWordSet _wordSetDaia;
            public TutorialWordSet _wordSetSeika;
            public TutorialWordSet _wordSetHikaru;
            public Sprite _image;
            public AudioClip _clip;
            public bool _isSide;
        }
    }
}
