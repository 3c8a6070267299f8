/*
 * Holds UiKit, which builds screen-space UI, wires dialogue fields by reflection, registers the
 * language table and makes scripts. It also tests a dialogue opened by a condition value, and a
 * duel whose questions decide between Lilit's losing lines and a death transition. Each test's
 * setup callback puts the controller in the hall, wires it, and gives it a script, a screen and a
 * phrase container. Tap then clicks over two frames, and Lines reads the texts back.
 */
using System.Linq;
using Abandoned;
using Abandoned.Cola.Components;
using Abandoned.Puzzles.Ta3;
using Abandoned.Ta3;
using Example;
using FenleZo.Abandoned.Controllers;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Flag = Abandoned.Cola.Button;

namespace Tests
{
    /// <summary>UI parts, saved flags, sounds, scripts and the language table of the dialogue and note tests.</summary>
    internal static class UiKit
    {
        /// <summary>
        /// Screen-pixel centre and size of the 1920×1080 screen.
        /// </summary>
        public static readonly Vector2 Centre = new Vector2(960, 540), Full = new Vector2(1920, 1080);

        /// <summary>
        /// The inventory's parent is the screen canvas that the UI parts are added to.
        /// </summary>
        public static Transform Screen(ChapterScene s) => s.Inventory.transform.parent;

        public static T Ui<T>(Transform parent, string name, Vector2 position, Vector2 size) where T : Component
        {
            var rect = ChapterScene.Child(parent, name).AddComponent<RectTransform>();
            rect.sizeDelta = size;
            rect.position = position;
            return rect.gameObject.AddComponent<T>();
        }

        public static UnityEngine.UI.Button Panel(Transform parent, string name, Vector2 position, Vector2 size, UnityEngine.Events.UnityAction onClick = null)
        {
            // The image under the button gives clicks something to hit; onClick is added only when
            // one is given.
            var button = Ui<Image>(parent, name, position, size).gameObject.AddComponent<UnityEngine.UI.Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// Fills a dialogue's saved values with push buttons of the room (0/1, saved as the scene's are), its sounds with
        /// sources of the room, its phrase prefabs and its scrollbar, each named as its field.
        /// </summary>
        public static void Wire(MonoBehaviour target, Transform room)
        {
            // The type checks come first, so a field is filled by its type before the Prefab name
            // rule applies; fields that match nothing are left as they are.
            foreach (var f in target.GetType().GetFields())
            {
                // Each saved value becomes a push button named after the field and placed on the
                // room.
                if (f.FieldType == typeof(Abandoned.Cola.AbstractValue)) f.SetValue(target, ChapterScene.Set(ChapterScene.Child(room, f.Name).AddComponent<Flag>(), "kind", Abandoned.Cola.Enums.ButtonType.Push));
                else if (f.FieldType == typeof(SoundPlay)) f.SetValue(target, Sound(room, f.Name));
                else if (f.FieldType == typeof(Scrollbar)) f.SetValue(target, ChapterScene.Child(room, f.Name).AddComponent<Scrollbar>());
                else if (f.Name.EndsWith("Prefab")) f.SetValue(target, Host.NewAsset(f.Name).AddComponent<TextMeshProUGUI>().gameObject);
            }
        }

        public static SoundPlay Sound(Transform parent, string name)
        {
            GameObject go = ChapterScene.Child(parent, name);
            // The source's clip is named after the field, and Played counts how often that source
            // was played.
            go.AddComponent<AudioSource>().clip = ChapterScene.Clip(name);
            return go.AddComponent<SoundPlay>();
        }

        public static int Played(SoundPlay sound) => sound.GetComponent<AudioSource>().PlayCount;

        public static GameObject Phrases(Transform screen) => ChapterScene.Child(screen, "Phrases").AddComponent<ContentSizeFitter>().gameObject;
        /// <summary>
        /// Returns every text under the container in hierarchy order, so a phrase with two texts
        /// gives two entries.
        /// </summary>
        public static string[] Lines(GameObject container) => container.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();

        /// <summary>The English table: each key's text is the key in capitals.</summary>
        public static void Language(params string[] keys) =>
            LanguageManager.RegisterLanguage("en", keys.ToDictionary(k => k, k => k.ToUpperInvariant()));

        public static void Tap(Vector2 screen)
        {
            // Press for one frame and release on the next, so a tap takes two frames.
            Input.SetMouse(screen);
            Input.SetButton(0, true);
            Host.Frame();
            Input.SetButton(0, false);
            Host.Frame();
        }

        public static LilitDialog Script(params LilitDialog.Phrase[] phrases)
        {
            var dialog = ScriptableObject.CreateInstance<LilitDialog>();
            dialog.phrases = phrases;
            return dialog;
        }

        public static LilitDialog.Phrase Say(bool lilit, string key, params LilitDialog.Question[] questions) =>
            new LilitDialog.Phrase { ownerLilit = lilit, text = key, questions = questions };

        /// <summary>
        /// isWin marks the winning question; a loopDialog plays in full before the script goes on,
        /// as the loop test checks.
        /// </summary>
        public static LilitDialog.Question Ask(string key, string answer = "", bool win = false, LilitDialog loop = null) =>
            new LilitDialog.Question { text = key, answer = answer, isWin = win, loopDialog = loop };
    }

    public class DialogueTests : SceneTest
    {
        private DialogueController _d;

        private void LoadDialogue(params LilitDialog.Phrase[] phrases) => Load(s =>
        {
            Transform room = s.Rooms[0].transform;
            var d = _d = ChapterScene.Child(room, "Dialogue").AddComponent<DialogueController>();
            UiKit.Wire(d, room);
            d.dialogue = UiKit.Script(phrases);
            d.dialogueScreen = UiKit.Panel(UiKit.Screen(s), "DialogueScreen", UiKit.Centre, UiKit.Full).gameObject;
            d.phrasesContainer = UiKit.Phrases(d.dialogueScreen.transform);
        });

        private string[] Lines => UiKit.Lines(_d.phrasesContainer);

        [Fact]
        public void ConditionOpensTheDialogueAndClicksAddPhrasesUntilItClosesAgain()
        {
            UiKit.Language("who", "guest");
            LoadDialogue(UiKit.Say(true, "who"), UiKit.Say(false, "guest"));
            Assert.True(_d.dialogueScreen.activeSelf); // closeOnStart: closed after dialogueCloseDelay
            // By 1.6 s the start close has happened.
            Host.Run(1.6f);
            Assert.False(_d.dialogueScreen.activeSelf);

            _d.condition.Value = 1;
            // One frame after the condition turns 1 the screen is open and the start sound has
            // played, but the first phrase arrives only after a delay.
            Host.Frame();
            Assert.True(_d.dialogueScreen.activeSelf);
            Assert.Equal(1, UiKit.Played(_d.dialogueStart));
            Assert.Empty(Lines);
            Host.Run(0.3f);
            // Each phrase adds two texts, the second empty, and Lilit's are named phraseLilit.
            Assert.Equal(new[] { "WHO", "" }, Lines);
            Assert.All(_d.phrasesContainer.transform.Cast<Transform>(), c => Assert.StartsWith("phraseLilit", c.name));

            UiKit.Tap(UiKit.Centre);
            UiKit.Tap(UiKit.Centre); // within nextPhraseDelay: ignored
            Host.Run(0.3f);
            // Only the first tap counted: the player's phrase follows, named phrasePlayer, and
            // each phrase sound has played once.
            Assert.Equal(new[] { "WHO", "", "GUEST", "" }, Lines);
            Assert.StartsWith("phrasePlayer", _d.phrasesContainer.transform.GetChild(2).name);
            Assert.Equal((1, 1, 0d), (UiKit.Played(_d.dialoguePhraseLilit), UiKit.Played(_d.dialoguePhraseHero), _d.dialogueFinished.Value));

            UiKit.Tap(UiKit.Centre);
            // A tap after the last phrase sets dialogueFinished at once, while the screen stays
            // open for about two more seconds.
            Assert.Equal(1, _d.dialogueFinished.Value);
            Host.Run(1.9f);
            Assert.True(_d.dialogueScreen.activeSelf);
            Host.Run(0.2f);
            Assert.Equal((false, 0d, 2), (_d.dialogueScreen.activeSelf, _d.condition.Value, UiKit.Played(_d.dialogueEnd))); // the end sound also closed it at start
            Assert.Empty(Host.Exceptions);
        }
    }

    public class DuelTests : SceneTest
    {
        private static readonly Vector2 Question1 = new Vector2(960, 800), Question2 = new Vector2(960, 300);
        private C7Logic _c;

        public DuelTests() => UiKit.Language("hello", "qwin", "awin", "qlose", "bye", "lost", "loop1", "loop2");

        /// <summary>
        /// The script is hello, then a question phrase whose first question wins with the answer
        /// awin and whose second loses, optionally looping, then bye. lose holds Lilit's losing
        /// lines, and winCount is the number of round wins needed.
        /// </summary>
        private ChapterScene LoadDuel(LilitDialog loop = null, int winCount = 1, params LilitDialog.Phrase[] lose) => Load(s =>
        {
            Transform room = s.Rooms[0].transform, screen = UiKit.Screen(s);
            var c = _c = ChapterScene.Child(room, "Duel").AddComponent<C7Logic>();
            c.lilitDialog = UiKit.Script(UiKit.Say(true, "hello"), UiKit.Say(true, "ask", UiKit.Ask("qwin", "awin", true), UiKit.Ask("qlose", loop: loop)), UiKit.Say(true, "bye"));
            UiKit.Wire(c, room);
            (c.lilitLoseDialog, c.winCount) = (UiKit.Script(lose), winCount);
            // A click anywhere on the duel screen calls NextPhrase, and each question button calls
            // its own Ask method.
            c.dialogScreen = UiKit.Panel(screen, "DuelScreen", UiKit.Centre, UiKit.Full, c.NextPhrase).gameObject;
            c.questionsGroup = ChapterScene.Child(c.dialogScreen.transform, "Questions");
            TextMeshProUGUI Question(Vector2 at, UnityEngine.Events.UnityAction ask) =>
                UiKit.Ui<TextMeshProUGUI>(UiKit.Panel(c.questionsGroup.transform, "Question", at, new Vector2(800, 100), ask).transform, "Text", at, new Vector2(800, 100));
            (c.question1, c.question2) = (Question(Question1, c.AskQuestion1), Question(Question2, c.AskQuestion2));
            c.phrasesContainer = UiKit.Phrases(c.dialogScreen.transform);
            c.disableLayer = ChapterScene.Child(room, "DisableLayer");
            c.deathScreen = UiKit.Ui<Image>(screen, "Death", UiKit.Centre, UiKit.Full).gameObject;
            // The death transition is an instant rectangle leading to the study, which the death
            // test checks.
            c.deathTransition = room.GetComponentInChildren<Abandoned.Helpers.Transitions>().AddRectangular("Death", TransitionType.Instant, 0, 40, 1, 1);
            ChapterScene.Set(c.deathTransition, "destination", "Study");
        });

        private string[] Lines => UiKit.Lines(_c.phrasesContainer);

        [Fact]
        public void WinningQuestionsWinTheDuelAfterLilitsLosingLines()
        {
            LoadDuel(lose: UiKit.Say(true, "lost"));
            // At load the disable layer is up and the duel screen is closed; after a second the
            // location counts as started.
            Assert.True(_c.disableLayer.activeSelf);
            Assert.False(_c.dialogScreen.activeSelf);
            Host.Run(1f);
            Assert.Equal(1, _c.isLocationStarted.Value);

            Host.Run(2.6f);
            // By 3.6 s Lilit's greeting is shown with both questions; here each phrase gives one
            // text.
            Assert.Equal(new[] { "HELLO" }, Lines);
            Assert.True(_c.questionsGroup.activeSelf);
            Assert.Equal(("QWIN", "QLOSE"), (_c.question1.text, _c.question2.text));

            UiKit.Tap(Question1);
            // Asking hides the questions; the question and its answer are added, and the round
            // counts as won.
            Assert.False(_c.questionsGroup.activeSelf);
            Host.Run(0.2f);
            UiKit.Tap(UiKit.Centre);
            Host.Run(1.4f);
            Assert.Equal(new[] { "HELLO", "QWIN", "AWIN" }, Lines);
            Assert.Equal(1, _c.puzzlePlayerWinRound.Value);

            UiKit.Tap(UiKit.Centre);
            Host.Run(0.6f);
            Assert.Equal("BYE", Lines.Last());
            UiKit.Tap(UiKit.Centre);
            Host.Run(2.1f);
            // With one round won against a winCount of 1, Lilit's losing lines follow bye, along
            // with the win sound.
            Assert.Equal("LOST", Lines.Last());
            Assert.Equal(1, UiKit.Played(_c.dialogueWin));
            Host.Run(1.5f);
            // 1.5 s later the player's win is set, Lilit's stays 0, and the screen and disable
            // layer close.
            Assert.Equal((1d, 0d), (_c.puzzlePlayerWin.Value, _c.puzzleLilitWin.Value));
            Assert.False(_c.dialogScreen.activeSelf);
            Assert.False(_c.disableLayer.activeSelf);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TooFewWinsShowTheDeathScreenThenRunTheDeathTransition()
        {
            var scene = LoadDuel();
            Host.Run(3.6f);
            UiKit.Tap(Question2);
            Host.Run(0.1f);
            Assert.Equal(new[] { "HELLO", "QLOSE" }, Lines);
            // The losing question adds no answer and wins no round.
            Assert.Equal(0, _c.puzzlePlayerWinRound.Value);
            UiKit.Tap(UiKit.Centre);
            Host.Run(0.6f);
            UiKit.Tap(UiKit.Centre);

            Host.Run(1.6f);
            // Zero wins against a winCount of 1 give Lilit the win, clear isLocationStarted and
            // show the death screen with its sound; 2 s later the transition has moved the player
            // to the study.
            Assert.Equal((0d, 1d, 0d), (_c.puzzlePlayerWin.Value, _c.puzzleLilitWin.Value, _c.isLocationStarted.Value));
            Assert.True(_c.deathScreen.activeSelf);
            Assert.Equal(1, UiKit.Played(_c.dialogueDeath));
            Host.Run(2f);
            Assert.False(_c.deathScreen.activeSelf);
            Assert.False(_c.dialogScreen.activeSelf);
            Assert.Equal("Study", scene.Map.LocationName);
        }

        [Fact]
        public void ALoopDialoguePlaysThroughBeforeTheScriptGoesOn()
        {
            LoadDuel(UiKit.Script(UiKit.Say(true, "loop1"), UiKit.Say(false, "loop2")));
            Host.Run(3.6f);
            UiKit.Tap(Question2);
            for (int i = 0; i < 3; i++)
            {
                Host.Run(0.6f);
                UiKit.Tap(UiKit.Centre);
            }
            Host.Run(0.6f);
            // The loop's two phrases play in full before bye.
            Assert.Equal(new[] { "HELLO", "QLOSE", "LOOP1", "LOOP2", "BYE" }, Lines);
        }

        [Fact]
        public void ADuelAlreadyWonIsNotPlayedAgainOnReturn()
        {
            // With winCount 0, even the losing question ends in a player win.
            LoadDuel(winCount: 0);
            Host.Run(4.2f);
            for (int i = 0; i < 3; i++)
            {
                UiKit.Tap(i == 0 ? Question2 : UiKit.Centre);
                Host.Run(0.6f);
            }
            Host.Run(1.5f);
            Assert.Equal(1, _c.puzzlePlayerWin.Value);

            GameObject room = _c.transform.parent.gameObject;
            room.SetActive(false);
            room.SetActive(true);
            // Deactivating and reactivating the room restarts it. With the duel already won, it
            // neither opens the screen nor raises the disable layer, and the location is not
            // marked started.
            Host.Run(4f);
            Assert.False(_c.dialogScreen.activeSelf);
            Assert.False(_c.disableLayer.activeSelf);
            Assert.Equal(0, _c.isLocationStarted.Value);
        }
    }
}
