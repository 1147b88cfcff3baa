/*
 * Arbor state run at startup that settles the language setting and then moves to the success link.
 * Only on the first launch, while SystemLanguageConfirmed is false, it picks a language code: from
 * Steam's UI language when Steam is initialized, otherwise from Unity's system language. It then
 * marks the language confirmed and saves, so a language the player picks later is not overwritten.
 * Any unlisted language maps to "en".
 */
using Arbor;
using Cysharp.Threading.Tasks;
using MornSteam;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class InitializeState : StateBehaviour
    {
        [SerializeField] private StateLink _onSuccess;
        [SerializeField] private StateLink _onFailure;

        [Inject] private SaveManager _saveManager;
        [Inject] private FirebaseService _firebaseService;

        public override async void OnStateBegin()
        {
            if (!MornSteamManager.Initialized)
            {
                Transition(_onFailure);
            }

            var saveData = _saveManager.Current;
            if (!saveData.SystemLanguageConfirmed)
            {
                // 初起動時OSの言語を取得して言語設定をする
                if (MornSteamManager.Initialized)
                {
                    saveData.Language = Steamworks.SteamUtils.GetSteamUILanguage() switch
                    {
                        // 他にも言語あるとおもうけど日本語と英語以外あんまり使うかの不安があるので他の言語出てきたときに対応追加
                        "english" => "en",
                        "japanese" => "jp",
                        "schinese" => "zh-CN",
                        "tchinese" => "zh-TW",
                        "koreana" => "ko",
                        _ => "en",
                    };
                }
                else
                {
                    saveData.Language = Application.systemLanguage switch
                    {
                        SystemLanguage.English => "en",
                        SystemLanguage.Japanese => "jp",
                        SystemLanguage.ChineseSimplified => "zh-CN",
                        SystemLanguage.ChineseTraditional => "zh-TW",
                        SystemLanguage.Korean => "ko",
                        _ => "en",
                    };
                }

                saveData.SystemLanguageConfirmed = true;
                _saveManager.Save();
            }

            // Sent on every launch, not only the first. If Firebase was not initialized, this call
            // is a logged no-op.
            _firebaseService.SetStringValue("systemLanguage", Application.systemLanguage.ToString());

            Transition(_onSuccess);
        }
    }
}
