/*
 * Asset holding one TextMeshPro font and one material per supported language, assigned in the
 * editor.
 */
using TMPro;
using UnityEngine;

namespace MomottoCrash
{
	[CreateAssetMenu(menuName = "Scriptable Objects/LocalizeFontConfig",fileName = "LocalizeFontConfig")]
	public class LocalizeFontConfig : ScriptableObject
	{
		public TMP_FontAsset _jpMain, _enMain, _cnMain, _twMain, _koMain;

		public Material _jpMat, _enMat, _cnMat, _twMat, _koMat;
	}
}
