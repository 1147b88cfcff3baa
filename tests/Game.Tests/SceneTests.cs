/*
 * Checks scenes reached from the menus. Credit, setting and chapter select states route their
 * buttons to links and stop listening once left. The panel gallery shows collected pieces per
 * character and page in a seeded reveal order. The demo end plays a clip for the chosen character
 * and moves between its two texts. Each test builds the objects by hand, links states by field
 * name, fills blanks and then drives input or clicks frame by frame, checking the current state,
 * texts, colours and sprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Arbor;
using Example;
using MomottoCrash;
using MomottoCrash.ChapterSelect;
using MomottoCrash.Credits;
using MomottoCrash.Settings;
using MornUGUI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// The action stays pressed for the given number of frames and is released without a
        /// further tick.
        /// </summary>
        private static void Press(InputActionReference input, int frames = 1)
        {
            input.action.Press();
            for (var i = 0; i < frames; i++) EngineLoop.Tick();
            input.action.Release();
        }

        [Theory]
        [InlineData(typeof(CreditLifetimeScope), typeof(CreditState), typeof(CreditUI), "backButton", "closeLink")]
        [InlineData(typeof(SettingLifetimeScope), typeof(SettingState), typeof(SettingUI), "backButton", "closeLink")]
        [InlineData(typeof(ChapterSelectLifetimeScope), typeof(ChapterSelectState), typeof(ChapterSelectUI), "closeButton", "closeLink")]
        [InlineData(typeof(ChapterSelectLifetimeScope), typeof(ChapterSelectState), typeof(ChapterSelectUI), "playButton", "playLink")]
        public void SceneStatesRouteTheirButtons(Type scope, Type stateType, Type uiType, string button, string link)
        {
            Host.NewWorld();
            Host.BootRoot();
            var scene = new GameObject("Scene");
            scene.AddComponent(scope);
            var fsmObject = new GameObject("FSM");
            fsmObject.transform.SetParent(scene.transform);
            var fsm = fsmObject.AddComponent<ArborFSM>();
            var state = (StateBehaviour)fsmObject.AddComponent(stateType);
            fsm.AddState("Screen", state);
            var target = fsm.AddState("Target");
            Host.Link(state, link, target);
            var ui = new GameObject("UI").AddComponent(uiType);
            ui.transform.SetParent(scene.transform);
            // Each non-public Button field of the UI gets its own child named after the field, so
            // only the field named by the case fires its link.
            foreach (var field in uiType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                         .Where(f => f.FieldType == typeof(Button)))
            {
                field.SetValue(ui, TestScene.Child<Button>(ui.gameObject, field.Name));
            }

            SceneBlanks.Fill(scene);
            EngineLoop.Tick();

            // One frame after the click lets the machine move to the linked state.
            Host.Get<Button>(ui, button).onClick.Invoke();
            EngineLoop.Tick();
            Assert.Same(target, fsm.currentState);

            // The state has ended: its subscriptions are gone, so no button moves the machine on.
            var next = fsm.AddState("Next");
            // Pointing the same link at a new state means any listener left behind would move the
            // machine to Next, so staying on Target shows all listeners are gone.
            Host.Link(state, link, next);
            foreach (var b in ui.GetComponentsInChildren<Button>(true)) b.onClick.Invoke();
            EngineLoop.Tick();
            Assert.Same(target, fsm.currentState);
        }

        /// <summary>The reveal order the controller derives from a seed (a seeded Fisher-Yates shuffle).</summary>
        private static int[] Order(int seed)
        {
            // Fifteen indexes, one for each hidden piece of a panel.
            var list = Enumerable.Range(0, 15).ToArray();
            var rand = new System.Random(seed);
            for (var i = 14; i > 0; i--)
            {
                // j falls in 0..i, so each position can swap with itself or any earlier one.
                var j = rand.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }

            return list;
        }

        [Fact]
        public void PanelGalleryShowsPiecesAndPages()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var save = Host.Resolve<SaveManager>(root).Current;
            var cursor = Host.Set(MornUGUIGlobal.I, "_buttonCursorClip", new AudioClip());
            var sounds = Host.Get<AudioSource>(Host.Resolve<CommonSeSource>(root), "_audioSource").OneShots;
            // Daia's 20 pieces fill page 0 (15/15), put 5 on page 1 (5/15) and leave page 2 empty
            // (0/15). Hikaru's 3 all land on page 0.
            save.GetCharacterAffinity("Daia").HavePeaceCount = 20;
            save.GetCharacterAffinity("Hikaru").HavePeaceCount = 3;
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(PanelPeaceState));
            var state = fsm.states[0].behaviours[0];
            var back = fsm.AddState("Back");
            Host.Link(state, "_backState", back);
            var ctrl = new GameObject("Panels").AddComponent<PanelPeaceController>();
            ctrl.transform.SetParent(scene.transform);
            SceneBlanks.Fill(scene);
            Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(_ => new Sprite()).ToArray();
            var pages = Host.Set(ctrl, "_panelDaia", Sprites(3));
            Host.Set(ctrl, "_panelHikaru", Sprites(2));
            Host.Set(ctrl, "_moveBG", Sprites(3));
            var expand = Host.Set(ctrl, "_expandPanelImage", new GameObject("Expand").AddComponent<Image>());
            // Four panels are built; panels[2] is the centre one the checks read.
            var panels = Host.Set(ctrl, "_panels", Enumerable.Range(0, 4).Select(_ =>
            {
                var panel = new GameObject("Panel");
                panel.transform.SetParent(scene.transform);
                // Two children stay untagged and fifteen are PanelHidden, which makes the /15 in
                // the count.
                for (var i = 0; i < 17; i++)
                {
                    var child = new GameObject("Piece", typeof(Image)) { tag = i < 2 ? "Untagged" : "PanelHidden" };
                    child.transform.SetParent(panel.transform);
                }

                return (RectTransform)panel.transform;
            }).ToArray());
            var guide = Host.Get<PageGuideUIController>(ctrl, "_pageGuideUIController");
            var dot = Host.Set(guide, "_dotPrefab", new GameObject("Dot", typeof(Image)));
            var count = Host.Get<TextMeshProUGUI>(ctrl, "_peaceCount");
            InputActionReference Input(string name) => Host.Get<InputActionReference>(state, name);
            // Which hidden pieces of the centre panel are uncovered, and which page dot is lit.
            int[] Shown() => panels[2].GetComponentsInChildren<Image>(true).Where(i => i.CompareTag("PanelHidden"))
                .Select((img, k) => (img, k)).Where(p => !p.img.enabled).Select(p => p.k).OrderBy(k => k).ToArray();
            // This is -1 when no dot has the selected sprite.
            int Lit() => Host.Get<List<Image>>(guide, "_dots").FindIndex(d => d.sprite == Host.Get<Sprite>(guide, "_selectedSprite"));
            EngineLoop.Tick();

            Assert.Equal(("15/15", 15, 0), (count.text, Shown().Length, Lit()));
            // Submit on a full page expands it to that page's first sprite.
            Press(Input("_submit"));
            Assert.True(ctrl.IsExpanded);
            Assert.True(expand.gameObject.activeSelf);
            Assert.Same(pages[0], expand.sprite);
            // While expanded, a page move is refused, so the count stays and no cursor sound
            // plays.
            Press(Input("_right"), 40);
            Assert.Equal("15/15", count.text);
            Press(Input("_back"));
            Assert.False(expand.gameObject.activeSelf);
            Assert.Same(fsm.states[0], fsm.currentState);

            Press(Input("_right"), 40);
            Assert.Equal(("5/15", 1), (count.text, Lit()));
            // The uncovered pieces are the first five of the seeded order, sorted the same way as
            // Shown.
            Assert.Equal(Order(save.PanelPeaceSeed).Take(5).OrderBy(k => k), Shown());
            // Page 1 is not full, so submit does not expand it.
            Press(Input("_submit"));
            Assert.False(ctrl.IsExpanded);
            // Paging wraps both ways: from page 1, two moves right reach page 0 again, and one
            // move left from there reaches page 2.
            Press(Input("_right"), 40);
            Press(Input("_right"), 40);
            Assert.Equal(("15/15", 0), (count.text, Lit()));
            Press(Input("_left"), 40);
            Assert.Equal(("0/15", 2, 0), (count.text, Lit(), Shown().Length));

            // Esc switches to the next character, Hikaru, whose order uses the seed plus one and
            // whose two pages give two dots.
            Press(Input("_esc"));
            Assert.Equal(("3/15", 0), (count.text, Lit()));
            Assert.Equal(Order(save.PanelPeaceSeed + 1).Take(3).OrderBy(k => k), Shown());
            Assert.Equal(2, Host.Get<List<Image>>(guide, "_dots").Count);

            Press(Input("_back"));
            Assert.Same(back, fsm.currentState);
            // The move refused while expanded made no cursor sound.
            Assert.Equal(4, sounds.Count(p => p.clip == cursor));
        }

        [Fact]
        public void DemoEndPlaysTheClipAndRoutesTheMenu()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            // Hikaru is chosen, so the controller should pick Hikaru's clip.
            Host.Resolve<OnePlaySaveHolder>(root).SelectedCharacter = CharacterType.Hikaru;
            // Made first so that its Start (which hides the texts) runs before the state shows them.
            var menu = new GameObject("Menu").AddComponent<DemoEndController>();
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(DemoEndState));
            var state = fsm.states[0].behaviours[0];
            var next = fsm.AddState("Next");
            Host.Link(state, "_nextState", next);
            menu.transform.SetParent(scene.transform);
            var video = new GameObject("Video").AddComponent<DemoEndVideoController>();
            video.transform.SetParent(scene.transform);
            var wish = Host.Set(menu, "_textWish", new GameObject("Wish").AddComponent<TextMeshProUGUI>());
            var title = Host.Set(menu, "_textReturnTitle", new GameObject("Title").AddComponent<TextMeshProUGUI>());
            SceneBlanks.Fill(scene);
            InputActionReference Input(string name) => Host.Get<InputActionReference>(state, name);
            // The unselected text is drawn at half alpha, and the selected one in white.
            var dim = new Color(1f, 1f, 1f, 0.5f);
            EngineLoop.Tick();

            var player = Host.Get<VideoPlayer>(video, "_player");
            Assert.Same(Host.Get<VideoClip>(video, "_clipHikaru"), player.clip);
            Assert.True(player.isPlaying);
            Assert.True(wish.gameObject.activeSelf && title.gameObject.activeSelf);
            Assert.Equal((Color.white, dim), (wish.color, title.color));
            Press(Input("_down"));
            Assert.Equal((dim, Color.white), (wish.color, title.color));
            Press(Input("_up"));
            Assert.Equal((Color.white, dim), (wish.color, title.color));

            // Submit on the first text opens a store page and keeps the state, while submit on the
            // second text follows _nextState.
            Press(Input("_submit"));
            Assert.StartsWith("https://store.steampowered.com/app/", Application.LastOpenedUrl);
            Assert.Same(fsm.states[0], fsm.currentState);
            Press(Input("_down"));
            Press(Input("_submit"));
            Assert.Same(next, fsm.currentState);
        }
    }
}
