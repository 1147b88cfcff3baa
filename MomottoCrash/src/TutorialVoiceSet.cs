/*
 * Asset listing voice clips, indexed by the same column as the tutorial text sheet.
 */
using UnityEngine;

namespace MomottoCrash
{
	[CreateAssetMenu(fileName = "TutorialVoiceSet", menuName = "Scriptable Objects/TutorialVoiceSet")]
	public class TutorialVoiceSet : ScriptableObject
	{
		[SerializeField]
		public AudioClip[] Voice;
	}
}
