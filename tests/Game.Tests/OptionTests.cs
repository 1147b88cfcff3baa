/*
 * Drives the option menus through an Arbor state machine and checks what reaches the screen, the
 * localizer, the saved data and the Firebase database. Every test first calls Menu. Menu starts a
 * fresh world and root scope and stores the root, its SaveManager and the scene in fields that
 * later set-up and asserts read. Scene children are then wired by reflection through Host.Set and
 * Host.Link, and SceneBlanks.Fill plus one EngineLoop.Tick start the states. Tap presses the input
 * action held in a named behaviour field, and the two delete dialog tests share their set-up
 * through DeleteDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arbor;
using Example;
using Firebase.Database;
using MomottoCrash;
using MornInput;
using MornLocalize;
using MornSave;
using MornSound;
using MornUGUI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OptionTests
    {
        /// <summary>
        /// The other-items theory expects this page to open as it stands for jp, with "ko/"
        /// appended for ko and "en/" appended for other languages such as fr.
        /// </summary>
        private const string Guideline = "https://publisher.example/games/momocrash/guideline/";
        /// <summary>
        /// Set by Menu for the current test; they stay null until Menu runs.
        /// </summary>
        private RootLifetimeScope _root;
        private SaveManager _save;
        private GameObject _scene;

        [Fact]
        public void OptionRowsApplyAndSaveAndClosingSendsTheSettings()
        {
            // The option state is listed first so it is the one that starts; the close state is
            // states[1] and is linked as _previous, which cancel must reach.
            var fsm = Menu(typeof(OptionState), typeof(OptionCloseState));
            var state = fsm.states[0].behaviours[0];
            Host.Link(state, "_previous", fsm.states[1]);
            var db = Host.Resolve<OptionDatabase>(_root);
            // The saved 1280x720 is the first entry, so one right tap on the resolution row moves
            // to the second entry, 1600x900.
            db._resolution = new Vector2[] { new(1280, 720), new(1600, 900) };
            // List order matters: one right tap from jp reaches en.
            db._language = new[] { "jp", "en" };
            (db.Bgm, db.Movie, db.Se, db.Voice) = (new("bgm"), new("movie"), new("se"), new("voice"));
            _save.Current.Resolution = new Vector2Int(1280, 720);
            // Row order fixes what each _down tap reaches: fullscreen, then resolution, then BGM
            // volume, then language.
            var items = new[]
            {
                OptionItem.optionCategory.fullScreen, OptionItem.optionCategory.resolution,
                OptionItem.optionCategory.volumeBGM, OptionItem.optionCategory.language,
            }.Select(c =>
            {
                var item = TestScene.Child<OptionItem>(_scene, c.ToString());
                Host.Set(item, "_category", c);
                // Each row gets its own text component, so a row's value label such as "1600 x
                // 900" can be read on its own.
                Host.Set(item, "_textValue", item.gameObject.AddComponent<TextMeshProUGUI>());
                return item;
            }).ToArray();
            Host.Set(TestScene.Child<OptionController>(_scene, "Rows"), "_items", items);
            SceneBlanks.Fill(_scene);
            // One frame starts the option state, so its input actions answer the taps below.
            EngineLoop.Tick();

            // Right on the fullscreen row leaves it Windowed and keeps the saved 1280x720.
            Tap(state, "_right");
            Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            Tap(state, "_down");
            Tap(state, "_right");
            Assert.Equal((1600, 900, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            // The on-screen label uses " x " with spaces, while the value sent on close is
            // "1600x900".
            Assert.Equal("1600 x 900", Host.Get<TextMeshProUGUI>(items[1], "_textValue").text);
            Tap(state, "_down");
            // A single left tap on the BGM row; the saved volume reads 0.7 afterwards.
            Tap(state, "_left");
            Tap(state, "_down");
            Tap(state, "_right");
            Assert.Equal("en", Host.Resolve<MornLocalizeCore>(_root).CurrentLanguage);
            // Each change is saved before the menu closes: the stored data already holds all four
            // values.
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            Assert.Equal((false, new Vector2Int(1600, 900), 0.7f, "en"),
                (stored.FullScreen, stored.Resolution, stored.LoadVolume(db.Bgm), stored.Language));

            // Cancel takes the _previous link, and as asserted below the settings are then written
            // under users/{id}/option.
            TestScene.Press(MornUGUIGlobal.I.InputCancel);
            Assert.Same(fsm.states[1], fsm.currentState);
            var sent = (IDictionary<string, object>)FirebaseDatabase.DefaultInstance.RootReference
                .Child($"users/{_save.Current.FirebaseUserId}/option").GetValue();
            // Single: exactly one entry exists under the option path after one close.
            var row = (IDictionary<string, object>)sent.Values.Single();
            // Volumes are sent in tenths, so a stored 0.7 is sent as 7; voice is sent as 8
            // although its row was never touched.
            Assert.Equal(new object[] { false, "1600x900", 7f, 8f, "en" },
                new[] { row["isFullScreen"], row["Resolution"], row["bgm"], row["voice"], row["settingLanguage"] });
        }

        [Fact]
        public void KeyGuideTextsFollowTheScheme()
        {
            // The only state is the button state, which receives the hidden page below.
            var fsm = Menu(typeof(OptionButtonState));
            var page = TestScene.Child<Transform>(_scene, "ButtonPage").gameObject;
            // The page starts inactive and is handed to the button state; the texts are checked
            // only after the state has run.
            page.SetActive(false);
            Host.Set(fsm.states[0].behaviours[0], "_optionButtonSettingObject", page);
            var setting = ScriptableObject.CreateInstance<KeyGuideSettings>();
            setting._key = new MornLocalizeString { Key = "Back" };
            // Per-scheme icons: one for gamepad and two for keyboard, which are written joined in
            // order.
            Host.Set(setting, "_iconKeyGamepad", new[] { "<B>" });
            Host.Set(setting, "_iconKeyKeyboard", new[] { "<Esc>", "<BS>" });
            var guide = page.AddComponent<KeyGuideController>();
            // The same setting is used twice so the assert shows how two entries are joined.
            Host.Set(guide, "_settings", new[] { setting, setting });
            var guideText = Host.Set(guide, "_text", page.AddComponent<TextMeshProUGUI>());
            var changer = page.AddComponent<MenuKeyGuideTextChanger>();
            var menuText = Host.Set(changer, "_text", TestScene.Child<TextMeshProUGUI>(page, "MenuText"));
            menuText.text = "SUBMIT ok";
            // The changer swaps the word SUBMIT in the menu text for the text of the current
            // scheme.
            Host.Set(changer, "_guide", new[]
            {
                new MenuKeyGuideTextChanger.ButtonGuide { _replaceWord = "SUBMIT", _gamepad = "(A)", _keyboard = "[Enter]" },
            });
            SceneBlanks.Fill(_scene);
            EngineLoop.Tick();
            // Two frames run before the first assert.
            EngineLoop.Tick();

            // Each entry is its icons, two spaces, then the key text (here Back), with entries
            // split by a full-width space. The default scheme gives the keyboard texts.
            Assert.Equal(("<Esc><BS>  Back　<Esc><BS>  Back", "[Enter] ok"), (guideText.text, menuText.text));
            // Changing the input solver's scheme is enough for one frame to rewrite both texts.
            Host.Get<MornInputSolver>(_root, "_inputSolver").CurrentScheme = "Gamepad";
            EngineLoop.Tick();
            Assert.Equal(("<B>  Back　<B>  Back", "(A) ok"), (guideText.text, menuText.text));
        }

        [Theory]
        [InlineData(typeof(OptionLicenseState))]
        [InlineData(typeof(OptionCreditState))]
        public void LicenceAndCreditPagesStayWithinTheirEnds(Type type)
        {
            var state = Menu(type).states[0].behaviours[0];
            var licence = type == typeof(OptionLicenseState);
            // Three pages, either strings or sprites. pages keeps them so the shown page can be
            // compared by identity.
            object[] pages = licence
                ? Host.Set(state, "_licenseText", new[] { "a", "b", "c" })
                : Host.Set(state, "_creditSprites", new[] { new Sprite(), new Sprite(), new Sprite() });
            var count = Host.Set(state, "_pageCount", TestScene.Child<TextMeshProUGUI>(_scene, "Count"));
            // The credit page shows its sprite in the _credit image, so only the licence page
            // needs a text.
            if (licence) Host.Set(state, "_text", TestScene.Child<TextMeshProUGUI>(_scene, "Text"));
            SceneBlanks.Fill(_scene);
            // Shown reads what the current page displays, text or sprite.
            object Shown() => licence ? Host.Get<TextMeshProUGUI>(state, "_text").text : Host.Get<Image>(state, "_credit").sprite;
            EngineLoop.Tick();

            // Left on the first page stays there, and the count is 1-based: "1/3".
            Tap(state, "_left");
            Assert.Equal(("1/3", pages[0]), (count.text, Shown()));
            // Three rights from page 1 would pass the last page; the state stops at "3/3".
            Tap(state, "_right", 3);
            Assert.Equal(("3/3", pages[2]), (count.text, Shown()));
        }

        /// <summary>
        /// downs picks the row: 0 License, 1 Credit, 2 the guideline, 3 DeleteAll, 4 DeleteStory.
        /// Only the guideline row keeps the state and opens a page.
        /// </summary>
        [Theory]
        [InlineData("jp", 0, "License", null)]
        [InlineData("jp", 1, "Credit", null)]
        [InlineData("jp", 3, "DeleteAll", null)]
        [InlineData("jp", 4, "DeleteStory", null)]
        [InlineData("jp", 2, nameof(OptionOtherState), Guideline)]
        [InlineData("ko", 2, nameof(OptionOtherState), Guideline + "ko/")]
        [InlineData("fr", 2, nameof(OptionOtherState), Guideline + "en/")]
        public void OtherItemsTakeTheirLinksAndTheGuidelineOpensItsPage(string language, int downs, string expected, string url)
        {
            var fsm = Menu(typeof(OptionOtherState));
            var state = fsm.states[0].behaviours[0];
            // Each outgoing link goes to a state of its own name, so fsm.currentState.name tells
            // which link was taken.
            foreach (var (field, name) in new[] { ("_license", "License"), ("_credit", "Credit"), ("_deleteAll", "DeleteAll"), ("_deleteStory", "DeleteStory") })
            {
                Host.Link(state, field, fsm.AddState(name));
            }

            // The saved language chooses which guideline page opens.
            _save.Current.Language = language;
            // Rows follow the enum's declared order, so the number of _down taps indexes that
            // order.
            var items = Enum.GetValues<OptionOtherItem.optionOtherCategory>()
                .Select(c =>
                {
                    var item = TestScene.Child<OptionOtherItem>(_scene, c.ToString());
                    Host.Set(item, "_category", c);
                    return item;
                }).ToArray();
            var controller = TestScene.Child<OptionOtherController>(_scene, "Items");
            Host.Set(controller, "_items", items);
            SceneBlanks.Fill(_scene);
            EngineLoop.Tick();

            Tap(state, "_down", downs);
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            // For the guideline row the state stays, LastOpenedUrl is set and the item controller
            // stays active. For the other rows the state moves on, the URL stays null and the
            // controller is inactive.
            Assert.Equal((expected, url, url != null), (fsm.currentState.name, Application.LastOpenedUrl, controller.gameObject.activeSelf));
        }

        [Theory]
        [InlineData(OptionDeleteDataState.DeleteCategory.All)]
        [InlineData(OptionDeleteDataState.DeleteCategory.Story)]
        public void TenYesSubmitsDeleteTheCategory(OptionDeleteDataState.DeleteCategory category)
        {
            var fsm = DeleteDialog(category);
            var state = fsm.states[0].behaviours[0];

            // Right moves the choice to Yes; the no-and-cancel test goes back left to No.
            Tap(state, "_right");
            // Nine submits only count down, to "1", and delete nothing: the seeded score is still
            // there.
            for (var i = 0; i < 9; i++) TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            Assert.Equal(("1", 1), (Host.Get<TextMeshProUGUI>(state, "_countDown").text, _save.Current.ScoreList.Count));
            // The tenth submit deletes and takes the _delete link.
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);

            Assert.Equal("Deleted", fsm.currentState.name);
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            // Both categories wipe the save flags and the cleared map step; Story keeps the score
            // list, while All empties it.
            Assert.Empty(stored.SaveFlagList);
            Assert.False(stored.MapData.StepCleared(MapStepType.Daia, 0));
            Assert.Equal(category == OptionDeleteDataState.DeleteCategory.Story ? 1 : 0, stored.ScoreList.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NoAndCancelTakeThePreviousLink(bool cancel)
        {
            var fsm = DeleteDialog(OptionDeleteDataState.DeleteCategory.All);
            var state = fsm.states[0].behaviours[0];

            Tap(state, "_right");
            // One Yes submit has already been counted before backing out, and still nothing is
            // deleted.
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            if (cancel) TestScene.Press(MornUGUIGlobal.I.InputCancel);
            else
            {
                Tap(state, "_left");
                TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            }

            // Either way the dialog window is hidden and the seeded score remains.
            Assert.Equal(("Previous", false, 1), (fsm.currentState.name, Host.Get<GameObject>(state, "_window").activeSelf,
                _save.Current.ScoreList.Count));
        }

        /// <summary>
        /// Builds the delete dialog for a category and seeds one score, one flag and one cleared
        /// map step, so that a deletion shows in the save data.
        /// </summary>
        private ArborFSM DeleteDialog(OptionDeleteDataState.DeleteCategory category)
        {
            var fsm = Menu(typeof(OptionDeleteDataState));
            var state = fsm.states[0].behaviours[0];
            // Named targets let the asserts tell No/cancel ("Previous") from a done deletion
            // ("Deleted").
            Host.Link(state, "_previous", fsm.AddState("Previous"));
            Host.Link(state, "_delete", fsm.AddState("Deleted"));
            Host.Set(state, "_category", category);
            // Each button gets an on object and an off object.
            Host.Set(state, "_yesButton", new[] { TestScene.Child<Transform>(_scene, "Yes").gameObject, TestScene.Child<Transform>(_scene, "YesOff").gameObject });
            Host.Set(state, "_noButton", new[] { TestScene.Child<Transform>(_scene, "No").gameObject, TestScene.Child<Transform>(_scene, "NoOff").gameObject });
            _save.Current.ScoreList.Add(new SaveMusicResult { MusicName = "song" });
            _save.Current.RegisterFlag(new MornSaveFlag("OP"));
            _save.Current.MapData.ClearStep(MapStepType.Daia, 0);
            SceneBlanks.Fill(_scene);
            EngineLoop.Tick();
            return fsm;
        }

        private ArborFSM Menu(params Type[] states)
        {
            // A fresh world and root for each test, so saved data and settings from an earlier
            // test do not carry over.
            Host.NewWorld();
            _root = Host.BootRoot();
            _save = Host.Resolve<SaveManager>(_root);
            return Host.Scene(out _scene, states);
        }

        private static void Tap(object behaviour, string field, int times = 1)
        {
            // Reads the InputActionReference stored in the behaviour's field and presses its
            // action, times times.
            for (var i = 0; i < times; i++) TestScene.Press(Host.Get<InputActionReference>(behaviour, field).action);
        }
    }
}
