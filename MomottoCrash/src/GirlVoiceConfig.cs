/*
 * Asset holding one character's voice clips grouped by purpose, with MornLocalizeString fields
 * kept beside several groups. FaceController reads the judgement, call and combo clips from it
 * through IVoiceGetter.
 */
using MornLocalize;
using UnityEngine;

namespace MomottoCrash
{
    /// <summary>
    /// CreateAssetMenu lets these assets be created from the Create menu under MomottoCrash.
    /// </summary>
    [CreateAssetMenu(fileName = "GirlVoiceConfig", menuName = "MomottoCrash/GirlVoiceConfig")]
    public class GirlVoiceConfig : ScriptableObject
    {
        /// <summary>
        /// FaceController draws one clip from Bad, Miss and Neko through RandomValue each time it
        /// plays that kind of voice.
        /// </summary>
        [SerializeField] public AudioClip[]            Bad;
        [SerializeField] public AudioClip[]            Good;
        [SerializeField] public AudioClip[]            Perfect;
        /// <summary>
        /// PerfectRare competes with Perfect by array length: in PlayPerfectVoice each rare clip
        /// counts 1 and each normal clip counts rareRate, so an empty PerfectRare never plays a
        /// rare line.
        /// </summary>
        [SerializeField] public AudioClip[]            PerfectRare;
        [SerializeField] public AudioClip[]            Miss;
        [SerializeField] public AudioClip[]            Neko;
        [SerializeField] public AudioClip[]            Introduce;
        [SerializeField] public MornLocalizeString[]   KeyIntroduce;
        [SerializeField] public AudioClip[]            Go;
        
        [Header("Call")]
        [SerializeField] public AudioClip              CallFullCombo;
        [SerializeField] public AudioClip              CallAllPerfect;

        [Header("Combo")]
        [SerializeField] public AudioClip              Combo50;
        [SerializeField] public AudioClip              Combo100;
        [SerializeField] public AudioClip              Combo200;
        [SerializeField] public AudioClip              Combo300;
        [SerializeField] public AudioClip              Combo400;
        [SerializeField] public AudioClip              Combo500;
        [SerializeField] public AudioClip              Combo600;
        [SerializeField] public AudioClip              Combo700;
        [SerializeField] public AudioClip              Combo800;
        [SerializeField] public AudioClip              Combo900;
        [SerializeField] public AudioClip              Combo1000;
        
        [Header("Result")]
        [SerializeField] public AudioClip              ResultFull;
        [SerializeField] public AudioClip              ResultGood;
        [SerializeField] public AudioClip              ResultNormal;
        [SerializeField] public AudioClip              ResultBad;
                
        [SerializeField] public MornLocalizeString     KeyResultFull;
        [SerializeField] public MornLocalizeString     KeyResultGood;
        [SerializeField] public MornLocalizeString     KeyResultNormal;
        [SerializeField] public MornLocalizeString     KeyResultBad;

        [Header("FullCombo / AllPerfect")]
        [SerializeField] public AudioClip              FullComboEasy;
        [SerializeField] public AudioClip              FullComboNormal;
        [SerializeField] public AudioClip              FullComboHard;
        
        [SerializeField] public MornLocalizeString     KeyFullComboEasy;
        [SerializeField] public MornLocalizeString     KeyFullComboNormal;
        [SerializeField] public MornLocalizeString     KeyFullComboHard;
        
        [SerializeField] public AudioClip              AllPerfectEasy;
        [SerializeField] public AudioClip              AllPerfectNormal;
        [SerializeField] public AudioClip              AllPerfectHard;
        
        [SerializeField] public MornLocalizeString     KeyAllPerfectEasy;
        [SerializeField] public MornLocalizeString     KeyAllPerfectNormal;
        [SerializeField] public MornLocalizeString     KeyAllPerfectHard;
        
        [Header("TitleCall")]
        [SerializeField] public AudioClip              CompanyCall;
        [SerializeField] public AudioClip              TitleCall;
    }
}
