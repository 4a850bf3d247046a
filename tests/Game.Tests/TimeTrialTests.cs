/*
 * Checks time trials end to end: loading trial 3, timing a run, awarding and saving medals, and
 * the trial-selection popup. OpenTrial registers a scene builder, then opens the scene the way the
 * game does, filling the fields below once the scene loads. Run then plays out the intro, sets the
 * run time and fires the goal trigger. Saved results are read back through SaveSystem keys named
 * after the trial. OpenPopup builds a popup with five entries and returns its controller, while
 * filling the caller's list with the entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Time trials.</summary>
    public class TimeTrialTests : EngineTest
    {
        /// <summary>
        /// Set by the scene builder in OpenTrial, so they are valid only after OpenTrial returns.
        /// </summary>
        TimeTrialController _trial;
        PlayableDirector _intro, _final;
        TextMeshProUGUI _finalTime;
        SpriteRenderer _finalMedal;
        GameObject _confetti;
        PenguinInputController _input;
        /// <summary>
        /// Each Penguin call overwrites _input and _penguin, so after OpenTrial they hold Fred's,
        /// the second penguin built.
        /// </summary>
        Collider2D _penguin;

        /// <summary>Trial 3 as the popup's pick and the FSM open it: saved, loaded, its state set.
        /// Thresholds: platinum 60 s, gold 75, silver 90, bronze 120.</summary>
        void OpenTrial(Action beforeLoad = null)
        {
            Boot();
            beforeLoad?.Invoke();
            // The builder runs only when the scene load below happens, not when it is registered.
            Loop.SceneBuilders["TimeTrial3"] = () =>
            {
                Build("Timer").AddComponent<Timer>().gameObject.SetActive(true);
                Build("Camera").AddComponent<CameraController>().gameObject.SetActive(true);
                Penguin<Bread>("Bread");
                Penguin<Fred>("Fred");
                GameObject root = Build("TimeTrial");
                _confetti = Build("Confetti", root);
                _confetti.SetActive(false);
                // The intro lasts 2 s and the final 3 s; Run waits 2.5 s and 3 s to get past each.
                _intro = Add<PlayableDirector>(Build("Intro", root), ("_duration", 2.0));
                GameObject final = Build("Final", root);
                _final = Add<PlayableDirector>(final, ("_duration", 3.0));
                _finalTime = Build("Time", root).AddComponent<TextMeshProUGUI>();
                _finalMedal = Build("Medal", root).AddComponent<SpriteRenderer>();
                // Sprites are named after their medal number, bronze 1 to platinum 4, so a test
                // can compare the shown sprite with the saved medal.
                Add<TimeTrialFinalCinematic>(final, ("_time", _finalTime), ("_medalRenderer", _finalMedal),
                    ("_bronzeMedal", new Sprite { name = "1" }), ("_silverMedal", new Sprite { name = "2" }),
                    ("_goldMedal", new Sprite { name = "3" }), ("_platinumMedal", new Sprite { name = "4" }));
                // _timeForCopper is the bronze threshold of 120 s.
                _trial = Add<TimeTrialController>(root, ("_initialCinematic", _intro), ("_finalCinematic", _final),
                    ("_cameraFollow", root.transform), ("_confetti", _confetti), ("_timeForPlatinum", 60),
                    ("_timeForGold", 75), ("_timeForSilver", 90), ("_timeForCopper", 120));
                root.SetActive(true);
            };
            GameManager gm = GameManager.Instance;
            // Saving comes after beforeLoad, so data seeded there is already in the saved game
            // when trial 3 opens.
            SaveSystem.SaveGame();
            gm.SetTimeTrial(3);
            gm.LoadSceneByName(gm.GetTimeTrialScene(), LoadSceneMode.Single, TransitionType.Iris);
            Loop.Step();
            // The FSM state is looked up from the active scene's name, which needs the Step above
            // to have loaded TimeTrial3.
            gm.SetFSMState(gm.GetFSMStateName(SceneManager.GetActiveScene().name));
            Loop.Step();
        }

        /// <summary>A penguin's handle and its input; the body's movement plays no part here.</summary>
        void Penguin<T>(string name) where T : PenguinHandle
        {
            GameObject body = Build(name + "Body");
            body.layer = 9;
            _penguin = body.AddComponent<BoxCollider2D>();
            var actions = body.AddComponent<PenguinActionsController>();
            _input = Add<PenguinInputController>(body, ("_penguin", actions));
            Add<T>(Build(name), ("_penguin", actions), ("_input", _input)).gameObject.SetActive(true);
        }

        /// <summary>The intro plays out, the penguins run for that long and reach the goal.</summary>
        void Run(double seconds, bool end = true)
        {
            // 2.5 s outlasts the 2 s intro. The run time is then set as ticks (70 s is 700,000,000
            // ticks) before the goal is reached.
            Loop.Seconds(2.5f);
            _trial.EnablePlayerMovement();
            Timer.Instance.SetClientRunTime(TimeSpan.FromSeconds(seconds).Ticks);
            // Calls the goal trigger with the penguin's collider as if the body had entered it.
            _trial.SendMessage("OnTriggerEnter2D", _penguin);
            if (end) Loop.Seconds(3f);
        }

        /// <summary>
        /// The last event sent to the GameManager's FSM, or null if there is none.
        /// </summary>
        static string LastFsmEvent => PlayMakerHost.Received(GameManager.Instance.GetComponent<PlayMakerFSM>()).LastOrDefault();
        static bool AchievementsLocked => Get<bool>(CollectablesManager.Instance, "_achievementsLocked");

        [Fact]
        public void ATrialTimesTheRunFromTheEndOfTheIntroToTheGoal()
        {
            OpenTrial();
            Assert.Equal("TimeTrial3", SceneManager.GetActiveScene().name);
            Assert.True(PlayablesHost.IsPlaying(_intro));
            Assert.False(_input.enabled);
            Assert.True(AchievementsLocked);

            // The timer does not advance during the intro.
            TimeSpan beforeIntroEnds = Timer.Instance.RunTimer;
            Loop.Seconds(1f);
            Assert.Equal(beforeIntroEnds, Timer.Instance.RunTimer);
            // end: false stops at the goal while the final cinematic still plays, during which the
            // timer stays frozen.
            Run(70, end: false);

            Assert.False(_input.enabled);
            Assert.True(_confetti.activeSelf);
            Assert.True(PlayablesHost.IsPlaying(_final));
            TimeSpan atGoal = Timer.Instance.RunTimer;
            Loop.Seconds(1f);
            Assert.Equal(atGoal, Timer.Instance.RunTimer);
        }

        [Fact]
        public void TheFinalCinematicShowsAndSavesTheMedalThenGoesBackToTheGame()
        {
            OpenTrial();
            // 70 s is over the 60 s platinum and within the 75 s gold limits, so gold (3) is saved
            // with the time and shown as 01:10. The FSM then gets Game back, and achievements
            // unlock.
            Run(70);

            Assert.Equal(3, SaveSystem.LoadData<int>("TimeTrial3_Medal"));
            Assert.Equal(Timer.Instance.RunTimer.Ticks, SaveSystem.LoadData<long>("TimeTrial3_Time"));
            Assert.StartsWith("01:10:", _finalTime.text);
            Assert.Equal("3", _finalMedal.sprite.name);
            Assert.Equal("Game", LastFsmEvent);
            Assert.False(AchievementsLocked);
        }

        /// <summary>
        /// Each time sits just under a threshold; 120.1 s is past bronze, which gives 0, no medal.
        /// </summary>
        [Theory]
        [InlineData(59.9, 4)]
        [InlineData(74.9, 3)]
        [InlineData(89.9, 2)]
        [InlineData(119.9, 1)]
        [InlineData(120.1, 0)]
        public void TheMedalFollowsTheThresholds(double seconds, int medal)
        {
            OpenTrial();
            Run(seconds);
            Assert.Equal(medal, SaveSystem.LoadData<int>("TimeTrial3_Medal"));
        }

        [Theory]
        [InlineData(2, 80, 65, 3, 65)]
        [InlineData(4, 50, 100, 4, 50)]
        public void TheBestMedalAndTheBestTimeAreKept(int savedMedal, int savedSeconds, int seconds, int medal, int bestSeconds)
        {
            // Seeded before the trial loads. In the first row, silver in 80 s is beaten by 65 s,
            // so gold and 65 are kept. In the second, 100 s loses to platinum in 50 s, so both
            // saved values stay.
            OpenTrial(() =>
            {
                SaveSystem.SaveData("TimeTrial3_Medal", savedMedal);
                SaveSystem.SaveData("TimeTrial3_Time", TimeSpan.FromSeconds(savedSeconds).Ticks);
            });
            Run(seconds);
            Assert.Equal(medal, SaveSystem.LoadData<int>("TimeTrial3_Medal"));
            Assert.Equal(bestSeconds, (int)TimeSpan.FromTicks(SaveSystem.LoadData<long>("TimeTrial3_Time")).TotalSeconds);
        }

        [Fact]
        public void ARunThatUsedInfiniteJumpsSavesNothing()
        {
            OpenTrial();
            // Infinite jumps are on for a single step after the intro. That is enough for the 50 s
            // platinum to go unsaved, yet the FSM still returns to Game.
            Loop.Seconds(2.5f);
            AssistModeManager.Instance.InfiniteJumps = true;
            Loop.Step();
            AssistModeManager.Instance.InfiniteJumps = false;
            Run(50);

            Assert.False(SaveSystem.KeyExist("TimeTrial3_Medal"));
            Assert.Equal("Game", LastFsmEvent);
        }

        [Fact]
        public void AFirstPlatinumCountsAndIsKeptWhenTheGameReloadsItsSave()
        {
            OpenTrial();
            Run(50);
            // After the return to the game and a reload of the save, the platinum count is still
            // 1.
            GameManager.Instance.SetFSMState("Game"); // the FSM takes the Game event, the game scene reloads the save
            SaveSystem.LoadGame();
            Assert.Equal(1, CollectablesManager.Instance.TimeTrialsPlatinumObtained);
        }

        [Fact]
        public void OnlineTheIntroWaitsUntilBothHaveLoaded()
        {
            // When hosting online, the intro waits for HasLoaded, and the finished run resets
            // HasLoaded to false.
            OpenTrial(() =>
            {
                Unity.Netcode.NetworkManager.Singleton.StartHost();
                PlayerManager.Instance.IsOnline.Value = true;
            });
            Loop.Seconds(1f);
            Assert.False(PlayablesHost.IsPlaying(_intro));

            PlayerManager.Instance.HasLoaded.Value = true;
            Run(70);
            Assert.True(SaveSystem.KeyExist("TimeTrial3_Medal"));
            Assert.False(PlayerManager.Instance.HasLoaded.Value);
        }

        /// <summary>The popup with trials 1 to 5; trial 1 has silver in 1:05.05.</summary>
        TimeTrialsPopupController OpenPopup(List<TimeTrialMedal> entries)
        {
            // Trial 1 is seeded with silver, which unlocks trial 2 and leaves trial 3 locked.
            Boot();
            SaveSystem.SaveData("TimeTrial1_Medal", 2);
            SaveSystem.SaveData("TimeTrial1_Time", TimeSpan.FromSeconds(65.05).Ticks);
            GameObject popup = Build("TimeTrialsPopup"), list = Build("List", popup), selected = Build("Selected", popup);
            var pivots = new List<Transform>();
            for (int n = 1; n <= 5; n++)
            {
                // Each entry sits under its own Pivot in List, and its Play object sits under
                // Selected, inactive until picked.
                GameObject entry = Build("Entry", Build("Pivot", list)), play = Build("Play" + n, selected);
                entry.AddComponent<Button>();
                Build("Play", play).AddComponent<Button>();
                play.SetActive(false);
                pivots.Add(entry.transform.parent);
                // The medal objects, lock mark and time display start inactive and noMedal starts
                // active, so the entry shows only what its saved data turns on.
                entries.Add(Add<TimeTrialMedal>(entry, ("_timeTrialNumber", n), ("_bronzeMedal", Off(entry)), ("_silverMedal", Off(entry)),
                    ("_goldMedal", Off(entry)), ("_platinumMedal", Off(entry)), ("noMedal", Build("None", entry)), ("_blocked", Off(entry)),
                    ("_timeDisplay", Off(entry).AddComponent<TextMeshProUGUI>()), ("_timeTrialName", Build("Name", entry).AddComponent<TextMeshProUGUI>()),
                    ("_timeTrialSelected", play)));
            }
            var controller = Add<TimeTrialsPopupController>(popup, ("_eventSystem", Build("Events", popup).AddComponent<EventSystem>()),
                ("_timeTrials", entries), ("_timeTrialsPivotsNoLoop", pivots), ("_timeTrialsParent", list), ("_selectedUIParent", selected));
            popup.SetActive(true);
            Loop.Step();
            return controller;
        }

        /// <summary>
        /// Builds an inactive child under parent.
        /// </summary>
        static GameObject Off(GameObject parent)
        {
            GameObject go = Build("Off", parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Presses the action on player index 3 for one step, then releases it and waits half a
        /// second.
        /// </summary>
        static void Press(string action, float value)
        {
            RewiredHost.SetAction(3, action, value);
            Loop.Step();
            RewiredHost.SetAction(3, action, 0);
            Loop.Seconds(0.5f);
        }

        [Fact]
        public void AnEntryShowsItsMedalAndIsLockedUntilThePreviousTrialHasOne()
        {
            var entries = new List<TimeTrialMedal>();
            TimeTrialsPopupController popup = OpenPopup(entries);

            Assert.True(Get<GameObject>(entries[0], "_silverMedal").activeSelf);
            Assert.False(Get<GameObject>(entries[0], "noMedal").activeSelf);
            Assert.Equal("01:05:50", Get<TextMeshProUGUI>(entries[0], "_timeDisplay").text);
            Assert.True(entries[1].GetComponent<Button>().interactable);
            Assert.False(entries[1]._blocked.activeSelf);
            Assert.False(entries[2].GetComponent<Button>().interactable);
            Assert.True(entries[2]._blocked.activeSelf);

            entries[0].HoverButton(true);
            Assert.Equal(Color.white, Get<TextMeshProUGUI>(entries[0], "_timeTrialName").color);
            entries[1].SelectTimeTrial();
            // _currentSelected holds the trial number, 2, not the list index 1. Selecting also
            // hides the list and shows that entry's Play object.
            Assert.Equal(2, popup._currentSelected);
            Assert.True(entries[1]._timeTrialSelected.activeSelf);
            Assert.False(Get<GameObject>(popup, "_timeTrialsParent").activeSelf);
        }

        [Fact]
        public void ThePopupScrollsRoundPicksATrialAndCancelsBackToTheGame()
        {
            var entries = new List<TimeTrialMedal>();
            TimeTrialsPopupController popup = OpenPopup(entries);
            // Up from the first entry wraps round to the last, leaving only the pivot at index 3
            // hidden; down wraps back to the first.
            Press("UIVertical", 1);
            Assert.Same(entries[4].gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.Equal(new[] { true, true, true, false, true }, entries.Select(e => e.transform.parent.gameObject.activeSelf));
            Press("UIVertical", -1);
            Assert.Same(entries[0].gameObject, EventSystem.current.currentSelectedGameObject);

            entries[1].SelectTimeTrial();
            // Cancel with a trial selected only returns to the list.
            Press("UICancel", 1);
            Assert.True(Get<GameObject>(popup, "_timeTrialsParent").activeSelf);
            Assert.False(entries[1]._timeTrialSelected.activeSelf);
            // Picking trial 2 points the game at its scene and writes MultiSkinsCollected to the
            // save.
            popup.SetTimeTrial(2);
            Assert.Equal("TimeTrial2", GameManager.Instance.GetTimeTrialScene());
            Assert.True(SaveSystem.KeyExist("MultiSkinsCollected"));
            Assert.NotEqual("Game", LastFsmEvent);
            // With nothing selected, cancel sends Game to the FSM.
            Press("UICancel", 1);
            Assert.Equal("Game", LastFsmEvent);
            // An empty LoopList throws on any index.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => new AlleNex.LoopList<Transform>()[0]);
        }
    }
}
