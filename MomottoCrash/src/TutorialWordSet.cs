/*
 * A ScriptableObject asset with five plain string fields and no logic, used as a word set by
 * tutorial entries and created from the Scriptable Objects menu.
 */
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
    [CreateAssetMenu(fileName = "TutorialWordSet", menuName = "Scriptable Objects/TutorialWordSet")]
    public class TutorialWordSet : ScriptableObject
    {
        public string _jp;
        public string _en;
        public string _cn;
        public string _tw;
        public string _ko;
    }

}
