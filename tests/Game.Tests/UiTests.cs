/*
 * Two end-to-end UI tests build a scene in a fresh world, write private fields by name through
 * Host, tick the engine loop and assert on what the components produce. The first drives
 * localization from the save data's Language value. It checks menu descriptions, a label's string,
 * font and material, and which per-language child object is active. The second follows an Arbor
 * state machine whose menu state auto-focuses a button and plays audio. It checks selection
 * colour, scale and float motion, pointer-exit focus removal, digit sprites and audio stop on
 * transition.
 */
using System.Linq;
using Arbor;
using Example;
using MomottoCrash;
using MomottoCrash.Localize;
using MornLocalize;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UiTests
    {
        [Fact]
        public void LanguageChangeSwapsTextFontAndShownObject()
        {
            Host.NewWorld();
            var save = Host.Resolve<SaveManager>(Host.BootRoot()).Current;
            // The table is CSV with a header row naming the language columns, so the key hello has
            // a jp and an en string; the key missing has no row at all.
            Host.Set(MornLocalizeGlobal.I, "_table", new TextAsset("key,jp,en\nhello,こんにちは,hello"));
            // Language is set before the scene is built, so the first Tick already renders
            // Japanese.
            save.Language = "jp";
            Host.Scene(out var scene);
            var shown = new GameObject("Activater").AddComponent<LocalizeActivater>();
            var label = new GameObject("Label").AddComponent<LocalizeTextContainer>();
            // Builds a menu item under the scene with the given localized key and a fresh
            // TextMeshProUGUI as its description target.
            MainMenuItem Item(string key)
            {
                var item = new GameObject("Item").AddComponent<MainMenuItem>();
                item.transform.SetParent(scene.transform);
                Host.Set(item, "localizeString", new MornLocalizeString { StringType = MornLocalizeStringType.Localized, Key = key });
                Host.Set(item, "_modeDescription", new GameObject("Description").AddComponent<TextMeshProUGUI>());
                return item;
            }

            var found = Item("hello");
            var missing = Item("missing");
            shown.transform.SetParent(scene.transform);
            label.transform.SetParent(scene.transform);
            Host.Set(label, "_jp", "こんにちは");
            Host.Set(label, "_en", "hello");
            var text = Host.Set(label, "_text", new GameObject("Text").AddComponent<TextMeshProUGUI>());
            SceneBlanks.Fill(scene);
            // The font config is not set by the test; it is read back after Fill so the asserts
            // compare against whatever the label holds.
            var fonts = Host.Get<LocalizeFontConfig>(label, "_fontConfig");
            // Slot reads one of the activater's per-language GameObject fields by name.
            GameObject Slot(string field) => Host.Get<GameObject>(shown, field);
            EngineLoop.Tick();

            Assert.Equal("こんにちは", Host.Get<TextMeshProUGUI>(found, "_modeDescription").text);
            // A key absent from the table leaves the description untouched, so its text stays
            // null.
            Assert.Null(Host.Get<TextMeshProUGUI>(missing, "_modeDescription").text);
            Assert.Equal(("こんにちは", fonts._jpMain, fonts._jpMat), (text.text, text.font, text.fontMaterial));
            Assert.Equal((true, false), (Slot("_jp").activeSelf, Slot("_en").activeSelf));

            // No Tick follows this change, so label and slots are expected to update as soon as
            // Language is set.
            save.Language = "en";
            Assert.Equal(("hello", fonts._enMain, fonts._enMat), (text.text, text.font, text.fontMaterial));
            Assert.Equal((false, true), (Slot("_jp").activeSelf, Slot("_en").activeSelf));

            // An unknown code hides every slot and leaves the label as it was.
            save.Language = "fr";
            Assert.DoesNotContain(new[] { "_jp", "_en", "_cn", "_tw", "_ko" }, f => Slot(f).activeSelf);
            Assert.Equal(("hello", fonts._enMain), (text.text, text.font));
        }

        [Fact]
        public void SelectionFeedbackAutoFocusDigitsAndAudioActions()
        {
            Host.NewWorld();
            Host.BootRoot();
            // The scene before this one had its own EventSystem, unloaded with it.
            new GameObject("EventSystem", typeof(EventSystem));
            EngineLoop.Tick();
            // The Tick after LoadScene lets the scene switch finish before the state machine is
            // built in the new scene.
            SceneManager.LoadScene("Menu");
            EngineLoop.Tick();
            var fsm = Host.Scene(out var scene);
            var focus = fsm.gameObject.AddComponent<ButtonAutoFocusState>();
            // Menu is added first, so states[0] is Menu and its behaviours[1] is the
            // AudioPlayAction whose _source is read below.
            var menu = fsm.AddState("Menu", focus, fsm.gameObject.AddComponent<AudioPlayAction>());
            var stop = fsm.AddState("Stop", fsm.gameObject.AddComponent<AudioStopAction>());
            new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(scene.transform);
            var button = new GameObject("Button", typeof(UIColorMono), typeof(UIScaleMono), typeof(UISelectedFlow), typeof(ButtonFocusAutoRemover));
            var other = new GameObject("Other");
            button.transform.SetParent(scene.transform);
            other.transform.SetParent(scene.transform);
            var rect = (RectTransform)button.transform;
            // This 100 by 50 size is the base that selection scales; the asserted 110 by 55 is ten
            // percent larger.
            rect.sizeDelta = new Vector2(100, 50);
            var image = button.GetComponent<Image>();
            Host.Set(button.GetComponent<UIColorMono>(), "_target", image);
            Host.Set(button.GetComponent<UIScaleMono>(), "_rectTransform", rect);
            Host.Set(button.GetComponent<UISelectedFlow>(), "_flowRect", rect);
            Host.Set(focus, "_target", button);
            var digits = new GameObject("Digits").AddComponent<ImageText>();
            digits.transform.SetParent(scene.transform);
            SceneBlanks.Fill(scene);
            var flow = Host.Get<UIFlowConfig>(button.GetComponent<UISelectedFlow>(), "_flowConfig");
            // Interval 1 and power 10 make the flow move the rect's anchored y while selected; one
            // Tick after deselection it is back at 0.
            Host.Set(flow, "_flowInterval", 1f);
            Host.Set(flow, "_flowPower", 10f);
            var source = Host.Get<AudioSource>(fsm.states[0].behaviours[1], "_source");
            // A clip is given so the play action has something to play when Menu is entered.
            source.clip = new AudioClip();
            // Ten sprites, one per digit 0 to 9, and three images, one per digit position.
            var sprites = Host.Set(digits, "_sprites", Enumerable.Range(0, 10).Select(_ => new Sprite()).ToArray());
            var images = Host.Set(digits, "_images", Enumerable.Range(0, 3).Select(_ => new GameObject("D").AddComponent<Image>()).ToArray());
            EngineLoop.Tick();

            // After one Tick the Menu state has started its audio, but the button is not yet
            // selected and shows gray.
            Assert.True(source.isPlaying);
            Assert.Equal(Color.gray, image.color);
            // Two more Ticks pass before the auto-focus state has selected the button.
            EngineLoop.Tick();
            EngineLoop.Tick();
            var system = EventSystem.current;
            Assert.Same(button, system.currentSelectedGameObject);
            Assert.Equal((Color.white, new Vector2(110, 55)), (image.color, rect.sizeDelta));
            Assert.NotEqual(0f, rect.anchoredPosition.y);

            // Leaving another object's focus keeps it; leaving its own drops it, and the state selects it again.
            system.SetSelectedGameObject(other);
            // Deselection restores gray and the base size at once, without a Tick.
            Assert.Equal((Color.gray, new Vector2(100, 50)), (image.color, rect.sizeDelta));
            EngineLoop.Tick();
            Assert.Equal(0f, rect.anchoredPosition.y);
            // The remover clears focus only when its own button is selected, so other keeps it
            // here.
            button.GetComponent<ButtonFocusAutoRemover>().OnPointerExit(null);
            Assert.Same(other, system.currentSelectedGameObject);
            system.SetSelectedGameObject(button);
            button.GetComponent<ButtonFocusAutoRemover>().OnPointerExit(null);
            Assert.Null(system.currentSelectedGameObject);
            EngineLoop.Tick();
            Assert.Same(button, system.currentSelectedGameObject);

            // Images fill from the lowest digit: 305 puts 5 in images[0], 0 in images[1] and 3 in
            // images[2], and the middle zero is drawn.
            digits.Set(305);
            Assert.Equal(new[] { sprites[5], sprites[0], sprites[3] }, images.Select(i => i.sprite));
            // A one-digit value shows only images[0]; the higher positions are hidden rather than
            // drawn as zeros.
            digits.Set(7);
            Assert.Equal(new[] { true, false, false }, images.Select(i => i.gameObject.activeSelf));

            // Moving to Stop runs its AudioStopAction on the next Tick, ending the playback the
            // Menu state began.
            focus.Transition(new StateLink { Target = stop });
            EngineLoop.Tick();
            Assert.Same(stop, fsm.currentState);
            Assert.False(source.isPlaying);
        }
    }
}
