/*
 * Plays a short tutorial chart on auto and checks TutorialControl's centre guide at set song
 * times: its text, its voice one-shot, its face image and its y position. The setup callback
 * places TutorialControl under PlayTests.Scope and gives it a log script, a seven-row text sheet
 * in which only row 0 has a face, one Daia sprite and seven voice clips. With the language set to
 * en, the table turns key k{i} into line{i}.
 */
using System.Linq;
using Example;
using MomottoCrash;
using MornLocalize;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        // Guides open on the '1' ticks 0, 4, 8, 12 (lines 0-3) and close on the '2' ticks; after the soul phase's
        // presses the guide at tick 32 shows the result line its catch count picks (4 cheer, 5 small, 6 fail).
        [Theory]
        [InlineData(6, 4)]
        [InlineData(4, 5)]
        [InlineData(3, 6)]
        public void TutorialGuideOpensAndClosesOnItsTicks(int presses, int resultColumn)
        {
            var clips = Enumerable.Range(0, 7).Select(i => new AudioClip { name = $"voice{i}" }).ToArray();
            TutorialControl tutorial = null;
            // 16 empty steps, then presses pairs of "10" padded to 16 steps (6 presses give 12
            // characters plus 4 zeros), then 7 empty steps and E: 40 steps in all.
            var chart = "0000000000000000" + string.Concat(Enumerable.Repeat("10", presses)).PadRight(16, '0') + "0000000E";
            var fsm = PlayTests.Play(chart, out _, out _, auto: true, setup: (_, music) =>
            {
                music.isTutorial = true;
                tutorial = new GameObject("Tutorial").AddComponent<TutorialControl>();
                tutorial.transform.SetParent(PlayTests.Scope.transform);
                Host.Set(tutorial, "_logScript", new TextAsset("1020102010201020\n00000000 00000000\n1020"));
                var sheet = ScriptableObject.CreateInstance<MomocraTextSheet>();
                sheet.sheets.Add(new MomocraTextSheet.Sheet());
                // Row 0 uses face 0; every other row has -1, meaning no portrait.
                sheet.sheets[0].list.AddRange(clips.Select((_, i) => new MomocraTextSheet.Param { jp = $"k{i}", face = i == 0 ? 0 : -1 }));
                Host.Set(tutorial, "_faceDaia", new[] { new Sprite() });
                Host.Set(tutorial, "_sheet", sheet);
                var voices = ScriptableObject.CreateInstance<TutorialVoiceSet>();
                voices.Voice = clips;
                Host.Set(tutorial, "_voiceSetDaia", voices);
                SceneBlanks.Fill(PlayTests.Scope.gameObject);
            });
            // The table is set after Play, with the language chosen next, so text reads line{i}
            // from the en column.
            Host.Set(MornLocalizeGlobal.I, "_table", new TextAsset("key,jp,en\n" +
                string.Concat(clips.Select((_, i) => $"k{i},jp{i},line{i}\n"))));
            Host.Resolve<SaveManager>(PlayTests.Root).Current.Language = "en";
            var text = Host.Get<TextMeshProUGUI>(tutorial, "_centerText");
            var guide = Host.Get<GameObject>(tutorial, "_centerGuide").transform;
            var voice = Host.Get<AudioSource>(tutorial, "_voiceSource");
            var face = Host.Get<Image>(tutorial, "_centerImage");

            // At 0.2 s line0 is shown with its clip and its face, and the guide is at y 8.25; at
            // 0.4 s it is at -18.25.
            PlayTests.At(0.2);
            Assert.Equal(("line0", 8.25f), (text.text, guide.localPosition.y));
            Assert.Equal(clips[0], voice.OneShots.Last().clip);
            Assert.True(face.enabled);
            PlayTests.At(0.4);
            Assert.Equal(-18.25f, guide.localPosition.y);
            PlayTests.At(0.6);
            Assert.Equal("line1", text.text);
            Assert.False(face.enabled); // line 1 has no portrait
            PlayTests.At(1.6);
            Assert.Equal("line3", text.text);

            // At 4.2 s the result line for the press count appears: 6 presses give column 4, 4
            // give 5 and 3 give 6.
            PlayTests.At(4.2);
            Assert.Equal(($"line{resultColumn}", 8.25f), (text.text, guide.localPosition.y));
            Assert.Equal(clips[resultColumn], voice.OneShots.Last().clip);
            PlayTests.At(4.45);
            Assert.Equal(-18.25f, guide.localPosition.y);
        }
    }
}
