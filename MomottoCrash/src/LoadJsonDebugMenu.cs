/*
 * Adds a debug menu entry that replaces the save data with JSON from the clipboard or from listed
 * text assets, then quits the app. The entry's GUI callback draws one button per source, and each
 * button hands its text to LoadFromJson. LoadFromJson parses the text into SaveData, writes it
 * through SaveManagerUtil and quits; empty text, a null result or a parse exception only logs an
 * error.
 */
using System;
using System.Collections.Generic;
using MornDebug;
using MornUtil;
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "LoadJsonDebugMenu", menuName = "MomottoCrash/LoadJsonDebugMenu")]
    public sealed class LoadJsonDebugMenu : MornDebugMenuBase
    {
        private const string TargetFolder = "Assets/_Develop/SaveJson";

        public override IEnumerable<(string label, Action onClick)> GetMenuItems()
        {
            yield return ("セーブマネージャ/データ復元(ゲームは自動終了)", () =>
            {
                var prev = GUI.enabled;
                // Buttons are disabled outside play mode, and the previous GUI.enabled is restored
                // afterwards so later GUI is not affected.
                GUI.enabled = Application.isPlaying;
                if (GUILayout.Button("クリップボードから読み込む"))
                {
                    var json = GUIUtility.systemCopyBuffer;
                    LoadFromJson(json);
                }

                foreach (var jsonFile in _jsonFiles)
                {
                    if (GUILayout.Button(jsonFile.name + ".json から読み込む"))
                    {
                        LoadFromJson(jsonFile.text);
                    }
                }
                GUI.enabled = prev;
            });
        }

        private readonly List<TextAsset> _jsonFiles = new List<TextAsset>();

        private void LoadFromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                Debug.LogError("クリップボードが空です");
                return;
            }

            try
            {
                var saveData = JsonUtility.FromJson<SaveData>(json);
                if (saveData == null)
                {
                    Debug.LogError("jsonデータが不正です");
                    return;
                }

                SaveManagerUtil.Save(saveData);
                Debug.Log("セーブデータをJsonから読み込みました");
                MornApp.Quit();
            }
            catch (Exception e)
            {
                Debug.LogError("JSONのパースに失敗: " + e.Message);
            }
        }
    }
}
