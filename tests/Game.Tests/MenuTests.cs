/*
 * Drives the game's state machine, scene loading, save slots, menu screens and small UI widgets
 * through a scripted engine loop, then checks what they changed and which events they sent to the
 * GameManager's PlayMaker FSM. The helpers build everything from code: Menu creates a UIController
 * with its own EventSystem and assigns private fields by reflection, and Open registers that
 * builder under a scene name so GameManager.LoadScene produces it. Save writes keys into a chosen
 * slot and then puts the selected slot back. Most tests call Boot first, then advance with
 * Loop.Step, Frames or Seconds so Update methods and coroutines run before each assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Rewired;
using TMPro;
using UIControllers;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Game state, scenes and menus. The FSM graph is scene data: tests play its part and read
    /// the events the game sent to it.</summary>
    public class MenuTests : EngineTest
    {
        /// <summary>
        /// Rewired player number that menu actions (UISubmit, UICancel, UIPageLeft/Right,
        /// UIHorizontal) are pressed on; in-game actions such as Pause and Interact are pressed on
        /// player 0 instead.
        /// </summary>
        const int UI = 3;

        /// <summary>
        /// Evaluated anew on every access, so an assertion sees every event the game has sent to
        /// the GameManager's FSM so far, in order; GameManager.Instance must exist when it is read.
        /// </summary>
        static string[] Events => PlayMakerHost.Received(GameManager.Instance.GetComponent<PlayMakerFSM>()).ToArray();

        /// <summary>
        /// DeclaredOnly limits each GetField call to one type, so Set walks the base types itself;
        /// without that walk a private field declared on a base class would not be found.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static void Set(object target, string field, object value)
        {
            // The search starts at the runtime type, so a field on a derived screen class is found
            // before any base class is tried.
            Type t = target.GetType();
            while (t.GetField(field, Fields) == null) t = t.BaseType;
            // The value is stored as given, so a tuple entry such as ("_range", 2f) must already
            // carry the field's type.
            t.GetField(field, Fields).SetValue(target, value);
        }

        /// <summary>The player presses and releases an action of a Rewired player, or any button.</summary>
        static void Press(int player, string action) => Press(on => RewiredHost.SetAction(player, action, on ? 1 : 0));

        /// <summary>
        /// One press spans two frames: the first step lets Update see the button down, the second
        /// lets it see the release, so both down and up handlers fire once per call.
        /// </summary>
        static void Press(Action<bool> button)
        {
            button(true);
            Loop.Step();
            button(false);
            Loop.Step();
        }

        /// <summary>Writes keys into a slot's save, as the game's savers would.</summary>
        static void Save(int slot, params (string key, object value)[] data)
        {
            // SaveSystem.SaveData has no slot argument, so the selected slot is switched for the
            // writes and restored afterwards; a test that has just called ResetValues keeps its -1
            // selection.
            int selected = GameManager.Instance.SaveFileSelected;
            GameManager.Instance.SaveFileSelected = slot;
            foreach ((string key, object value) in data) SaveSystem.SaveData(key, value);
            GameManager.Instance.SaveFileSelected = selected;
        }

        /// <summary>
        /// Writes a collectable mask to slot 0 and has the manager reload it at once, so ownership
        /// checks see it without a scene load; callers pass flags such as PhotosToCollect.Photo2.
        /// </summary>
        static void Collected(string key, object mask)
        {
            Save(0, (key, mask));
            CollectablesManager.Instance.LoadCollectables();
        }

        /// <summary>
        /// A started Netcode client plus IsOnline set to true is the guest case; tests use it to
        /// show that scene loads, ScenesLoadManager notices and FSM events are skipped for a guest.
        /// </summary>
        static void Guest()
        {
            NetworkManager.Singleton.StartClient();
            PlayerManager.Instance.IsOnline.Value = true;
        }

        /// <summary>
        /// Only the entry key is set; the tests then compare shown text with the key itself, e.g.
        /// Loc("Photo") is expected to show as "Photo".
        /// </summary>
        static LocalizedString Loc(string key) => new LocalizedString { TableEntryReference = key };

        /// <summary>
        /// Checks animator layer 0 only.
        /// </summary>
        static bool Playing(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);

        /// <summary>A menu screen of a state, with its event system, in the active scene.</summary>
        static T Menu<T>(GameStates state, params (string, object)[] fields) where T : UIController => (T)Menu(typeof(T), state, fields);

        /// <summary>
        /// Builds a screen of any UIController type; activation comes last so the screen starts
        /// with its event system, state and extra fields already in place.
        /// </summary>
        static UIController Menu(Type type, GameStates state, params (string field, object value)[] fields)
        {
            GameObject go = Build(type.Name);
            var screen = (UIController)go.AddComponent(type);
            // Each screen gets its own EventSystem child, which lets the loading test check that
            // only the current screen's event system ends up enabled.
            Set(screen, "_eventSystem", Build("EventSystem", go).AddComponent<EventSystem>());
            Set(screen, "_state", state);
            foreach ((string field, object value) in fields) Set(screen, field, value);
            go.SetActive(true);
            return screen;
        }

        /// <summary>The screen's scene, loaded additively as the FSM's states load it.</summary>
        static UIController Open(Type type, Scenes scene, GameStates state, params (string, object)[] fields)
        {
            UIController screen = null;
            // The closure runs only when the scene named scene.ToString() loads, so screen stays
            // null until then; if the load never happens Open returns null.
            Loop.SceneBuilders[scene.ToString()] = () => screen = Menu(type, state, fields);
            GameManager.Instance.LoadScene(scene, LoadSceneMode.Additive, TransitionType.None);
            // Two frames let the additive load finish and the builder run before the built screen
            // is returned.
            Loop.Frames(2);
            return screen;
        }

        /// <summary>Bread and Fred: the handles and their input, on bodies the scene keeps still.</summary>
        static PenguinInputController Penguins()
        {
            // Fred is built with id 1 and Bread with id 0; only Bread's input is returned because
            // the tests check whether Bread's input is left enabled or disabled.
            Penguin<Fred>(1);
            return Penguin<Bread>(0);
        }

        static PenguinInputController Penguin<T>(int id) where T : PenguinHandle
        {
            // The body carries only PenguinActionsController, so nothing moves it and its position
            // changes only when a test sets it.
            var body = Build(typeof(T).Name + "Body").AddComponent<PenguinActionsController>();
            GameObject handle = Build(typeof(T).Name);
            // The input and the handle share the same body, and the handle also gets the input;
            // the handle object is activated only after both components have their fields.
            var input = Add<PenguinInputController>(handle, ("_penguin", body), ("_penguinID", id));
            Add<T>(handle, ("_penguin", body), ("_input", input));
            handle.SetActive(true);
            return input;
        }

        [Fact]
        public void ChangingStateRaisesTheEventAndTellsTheUIManager()
        {
            // SetFSMState is given the FSM name mapped from the Options scene, ChangeGameState
            // then raises OnGameStateChange once, and SendEvent only forwards "Credits" to the FSM
            // without changing CurrentState.
            Boot();
            GameManager gm = GameManager.Instance;
            var raised = new List<GameStates>();
            gm.OnGameStateChange.AddListener(raised.Add);

            gm.SetFSMState(gm.GetFSMStateName(Scenes.Options.ToString()));
            gm.ChangeGameState(GameStates.OptionsMenu);
            gm.SendEvent(UIStateMachineEvents.Credits);

            // GetLastState reports Game, the state held before the change to OptionsMenu; the
            // Options scene's FSM state is named "Options MainMenu".
            Assert.Equal((GameStates.OptionsMenu, GameStates.Game, "Options MainMenu"), (gm.CurrentState, gm.GetLastState(), gm.GetCurrentFSMStateName()));
            Assert.Equal(new[] { GameStates.OptionsMenu }, raised);
            Assert.Equal(new[] { "Credits" }, Events);
        }

        [Theory]
        [InlineData("MainMenu", "MainMenu", GameStates.MainMenu)]
        [InlineData("Controls", "Controls OptionsMainMenu", GameStates.Controls)]
        [InlineData("AssistModeMenu", "Assist OptionsMainMenu", GameStates.AssistOptions)]
        [InlineData("SaveFiles", "SaveFiles", GameStates.SaveFiles)]
        [InlineData("VictorGame", "Game", GameStates.Game)]
        [InlineData("SinglePlayer", "Game", GameStates.Game)]
        [InlineData("BellHouse", "BellHouse", GameStates.BellHouse)]
        [InlineData("Laboratory", "Laboratory", GameStates.Laboratory)]
        [InlineData("TimeTrial3", "TimeTrial3", GameStates.TimeTrial)]
        public void SceneNamesMapToFsmStatesAndGameStates(string scene, string fsmState, GameStates state)
        {
            // Starting from Pause makes every case prove that SetFSMState set the game state.
            Boot();
            GameManager gm = GameManager.Instance;
            gm.ChangeGameState(GameStates.Pause);

            gm.SetFSMState(gm.GetFSMStateName(scene));

            // Only SinglePlayer sets GameMode to 1; VictorGame maps to the same "Game" FSM state
            // but leaves the mode at 0.
            Assert.Equal((fsmState, state, scene == "SinglePlayer" ? 1 : 0), (gm.GetCurrentFSMStateName(), gm.CurrentState, gm.GameMode));
        }

        [Fact]
        public void RunSettingsResetAndPickTheModesSceneAndTheTrialsScene()
        {
            Boot(2);
            GameManager gm = GameManager.Instance;
            gm.SetSpeedrunMode(true);

            // ResetValues clears the run: no slot selected (-1) and speedrun off, even after
            // SetSpeedrunMode(true).
            gm.ResetValues();
            Assert.Equal((-1, false), (gm.SaveFileSelected, gm.SpeedRunMode));
            // Mode 1 picks the SinglePlayer scene and mode 2 picks VictorGame; SetTimeTrial(4)
            // appends the number, giving "TimeTrial4".
            gm.SetGameMode(1);
            Assert.Equal(Scenes.SinglePlayer, gm.GetGameMode());
            gm.SetGameMode(2);
            Assert.Equal(Scenes.VictorGame, gm.GetGameMode());
            gm.SetTimeTrial(4);
            Assert.Equal("TimeTrial4", gm.GetTimeTrialScene());
            gm.ToggleSpeedrunMode();
            Assert.True(gm.SpeedRunMode);

            // Exit takes effect within one step, after which GameManager.Instance is null.
            gm.Exit();
            Loop.Step();
            Assert.Null(GameManager.Instance);
        }

        [Fact]
        public void LoadingASceneClosesTheScreenThenEnablesOnlyTheCurrentScreensEventsAndAGuestOnlySeesTheTransition()
        {
            Boot();
            // A loading screen with a LoadingBar slider is handed to TransitionSystem so the load
            // with the loading flag can show it.
            GameObject loading = Build("LoadingScreen");
            Add<LoadingBar>(loading, ("_loadingBar", Build("Bar", loading).AddComponent<Slider>()));
            Set(TransitionSystem.Instance, "_loadingScreen", loading);
            // The main menu screen is built first and stepped once so it is the screen open when
            // PlayMenu loads.
            UIController menu = Menu<UIController>(GameStates.MainMenu), play = null;
            Loop.Step();
            Loop.SceneBuilders["PlayMenu"] = () => play = Menu<UIController>(GameStates.PlayMenu);
            int loads = 0;
            // Counts every scene load during the test, used to show that a scene already loaded is
            // not loaded a second time.
            SceneManager.sceneLoaded += (scene, mode) => loads++;
            Material material = Get<Material>(TransitionSystem.Instance, "_transitionMaterial");

            GameManager.Instance.ChangeGameState(GameStates.PlayMenu);
            GameManager.Instance.LoadScene(Scenes.PlayMenu, LoadSceneMode.Additive, TransitionType.Iris, true);
            // Halfway through, the loading screen is up, the bar reads full and the iris shader's
            // _Transition value is above 0.5; after a further 0.6 s the screen is hidden and
            // _Transition is back to 0.
            Loop.Seconds(0.6f);
            Assert.True(loading.activeSelf);
            Assert.Equal(1f, LoadingBar.Instance.Value);
            Assert.True(RenderingHost.GetFloat(material, "_Transition") > 0.5f);
            Loop.Seconds(0.6f);

            Assert.False(loading.activeSelf);
            Assert.Equal(0f, RenderingHost.GetFloat(material, "_Transition"));
            EventSystem playEvents = Get<EventSystem>(play, "_eventSystem");
            // After the load, only the new PlayMenu screen's event system is on; the main menu's
            // has been turned off.
            Assert.True(playEvents.enabled && !Get<EventSystem>(menu, "_eventSystem").enabled);
            // Loading PlayMenu again while it is open does no second load (loads stays 1) but
            // still turns the current screen's event system back on.
            playEvents.enabled = false;
            GameManager.Instance.LoadScene(Scenes.PlayMenu, LoadSceneMode.Additive, TransitionType.Iris);
            Loop.Step();
            Assert.Equal(1, loads);
            Assert.True(playEvents.enabled);

            // As a guest, a single-mode load of VictorGame does not happen but marks the player
            // manager as transitioning, and LoadSavedScene sends no FSM event even with BellHouse
            // saved.
            Save(0, ("SavedScene", GameStates.BellHouse));
            Guest();
            GameManager.Instance.ChangeGameState(GameStates.CharacterSelect);
            GameManager.Instance.LoadScene(Scenes.VictorGame, LoadSceneMode.Single, TransitionType.Iris);
            GameManager.Instance.LoadSavedScene();
            Loop.Step();
            Assert.False(TransitionSystem.Instance.IsSceneLoaded(Scenes.VictorGame));
            Assert.True(PlayerManager.Instance.DoingTransition);
            // Empty for the whole test: neither ChangeGameState nor LoadScene sends FSM events.
            Assert.Empty(Events);
        }

        [Theory]
        [InlineData("BellHouse", "BellHouse")]
        [InlineData("Laboratory", "Laboratory")]
        [InlineData("Credits", "Game")]
        public void UnpausingResumesTheSceneLastPlayed(string fsmState, string resumed)
        {
            // SetEnablePause(true) is needed before the Pause action has any effect.
            Boot();
            GameManager.Instance.SetFSMState(fsmState);
            Pause.Instance.SetEnablePause(true);

            // Pausing sends "Pause"; pausing again sends the event of the state left, except that
            // Credits resumes to "Game".
            Press(0, "Pause");
            Press(0, "Pause");

            Assert.Equal(new[] { "Pause", resumed }, Events);
        }

        [Fact]
        public void DoorsSaveTheGameBeforeSendingTheirEvent()
        {
            Boot();
            // Bread and Fred sit at the origin, which puts them within the door's range of 2 so
            // its interact icon shows after one step.
            PenguinInputController bread = Penguins();
            GameObject icon = Build("Icon");
            var door = Add<InGameSceneChanger>(Build("Door"), ("_eventToLoad", UIStateMachineEvents.BellHouse), ("_range", 2f), ("_interactIcon", icon));
            door.gameObject.SetActive(true);
            var trigger = Add<ChangeSceneTrigger>(Build("Exit"), ("_eventToLoad", UIStateMachineEvents.Laboratory));
            trigger.gameObject.SetActive(true);
            var penguin = Build("Penguin").AddComponent<BoxCollider2D>();
            var savedAt = new List<int>();
            // Each save records how many FSM events had been sent at that moment, so [0, 1] proves
            // each save came before its event.
            void Saved() => savedAt.Add(Events.Length);
            // OnSave is a static event, so the listener is removed in finally to keep it from
            // reaching later tests even if an assertion inside fails.
            SaveSystem.OnSave.AddListener(Saved);
            try
            {
                Loop.Step();
                Assert.True(icon.activeSelf);
                Press(0, "Interact");
                // The first trigger call, with the collider on its default layer, causes neither a
                // save nor an event; only after the layer change does the trigger save and send
                // "Laboratory".
                trigger.SendMessage("OnTriggerEnter2D", penguin);
                penguin.gameObject.layer = 9;
                trigger.SendMessage("OnTriggerEnter2D", penguin);
            }
            finally { SaveSystem.OnSave.RemoveListener(Saved); }

            Assert.Equal(new[] { 0, 1 }, savedAt);
            Assert.Equal(new[] { "BellHouse", "Laboratory" }, Events);
            // After an interaction that changes scene, Bread's input component is disabled.
            Assert.False(bread.enabled);

            var scenes = Build("Scenes").AddComponent<ScenesLoadManager>();
            scenes.gameObject.SetActive(true);
            var told = new List<string>();
            scenes.SceneLoaded += told.Add;
            scenes.SceneUnloaded += name => told.Add("-" + name);
            // Loading and unloading raise SceneLoaded and SceneUnloaded with the scene name; as a
            // guest, loading "Mine" raises nothing.
            scenes.LoadScene("Cave");
            scenes.UnloadScene("Cave");
            Guest();
            scenes.LoadScene("Mine");
            Assert.Equal(new[] { "Cave", "-Cave" }, told);
        }

        [Fact]
        public void MenuInputReachesTheUIDelegatesOnlyWhileEnabled()
        {
            Boot();
            UIManager ui = UIManager.Instance;
            var got = new List<string>();
            // Zero vectors are filtered out so only the horizontal press itself is recorded, as
            // "Move 1".
            ui.UIMovement += move => { if (move != Vector2.zero) got.Add("Move " + move.x); };
            ui.UISubmitDown += () => got.Add("Submit");
            ui.UICancelDown += () => got.Add("Cancel");
            ui.UICancelUp += () => got.Add("CancelUp");
            ui.UIPageLeftDown += () => got.Add("Left");
            ui.UIPageRightDown += () => got.Add("Right");
            void All()
            {
                // Each action gets a full press and release on the UI player in this order, which
                // fixes the expected order of the recorded list.
                foreach (string action in new[] { "UISubmit", "UICancel", "UIPageLeft", "UIPageRight", "UIHorizontal" }) Press(UI, action);
            }

            All();
            // With InputEnabled off, the second round of presses reaches no delegate, so the list
            // keeps only the first round.
            ui.InputEnabled = false;
            All();

            // Cancel appears twice because the release in Press raises UICancelUp as well as the
            // earlier UICancelDown.
            Assert.Equal(new[] { "Submit", "Cancel", "CancelUp", "Left", "Right", "Move 1" }, got);
        }

        [Theory]
        [InlineData(typeof(AchievementsUIController), Scenes.Achievements, GameStates.Achievements)]
        [InlineData(typeof(ActionScreenUIController), Scenes.ActionScreen, GameStates.ActionScreen)]
        [InlineData(typeof(AlbumUIController), Scenes.Album, GameStates.Album)]
        [InlineData(typeof(ManualUIController), Scenes.Manual, GameStates.Manual)]
        [InlineData(typeof(JukeboxUIController), Scenes.Jukebox, GameStates.Pause)]
        [InlineData(typeof(SaveFilesController), Scenes.SaveFiles, GameStates.SaveFiles)]
        public void OverlayScreensUnloadTheirSceneOnExit(Type type, Scenes scene, GameStates state)
        {
            Boot();
            Penguins();
            // SaveFilesController is given an empty _files array; the other screens need no extra
            // fields.
            Open(type, scene, state, type == typeof(SaveFilesController) ? new[] { ("_files", (object)new SaveFile[0]) } : new (string, object)[0]);
            // The Jukebox case belongs to the Pause state, not a state of its own.
            GameManager.Instance.ChangeGameState(state);
            Assert.True(TransitionSystem.Instance.IsSceneLoaded(scene));

            // Leaving the screen's state and stepping once unloads the screen's additive scene.
            GameManager.Instance.ChangeGameState(GameStates.MainMenu);
            Loop.Step();

            Assert.False(TransitionSystem.Instance.IsSceneLoaded(scene));
        }

        [Fact]
        public void ScreensTornDownWithoutAnExitKeepTheirSceneAndLeaveInputOff()
        {
            Boot();
            PenguinInputController bread = Penguins();
            Open(typeof(JukeboxUIController), Scenes.Jukebox, GameStates.Pause);
            // Leaving the Jukebox's Pause state for Game turns Bread's input back on even after
            // DisableInput.
            GameManager.Instance.ChangeGameState(GameStates.Pause);
            Bread.Instance.DisableInput();
            GameManager.Instance.ChangeGameState(GameStates.Game);
            Loop.Step();
            Assert.True(bread.enabled);

            Open(typeof(JukeboxUIController), Scenes.Jukebox, GameStates.Pause);
            Bread.Instance.DisableInput();
            // Unloading the scene directly, with no state change, leaves Bread's input off.
            TransitionSystem.Instance.UnloadScene(Scenes.Jukebox);
            Loop.Step();
            Assert.False(bread.enabled);

            UIController saveFiles = Open(typeof(SaveFilesController), Scenes.SaveFiles, GameStates.SaveFiles, ("_files", new SaveFile[0]));
            GameManager.Instance.ChangeGameState(GameStates.SaveFiles);
            // After OnApplicationQuit, leaving the SaveFiles state no longer unloads its scene.
            saveFiles.SendMessage("OnApplicationQuit");
            GameManager.Instance.ChangeGameState(GameStates.MainMenu);
            Loop.Step();
            Assert.True(TransitionSystem.Instance.IsSceneLoaded(Scenes.SaveFiles));
        }

        [Fact]
        public void IntroScreensGoToTheMainMenuOnceSkippedOrEnded()
        {
            Boot();
            // The logos screen comes from the scene Boot loads.
            var logos = UnityEngine.Object.FindObjectOfType<InitialLogosUIController>();
            // The first any-button press shows the skip icon, fully opaque after 1.2 s, and sends
            // nothing; two more presses send a single "MainMenu".
            Press(RewiredHost.SetAnyButton);
            Loop.Seconds(1.2f);
            Assert.Equal(1f, Get<Image>(logos, "_skipIcon").color.a);
            Assert.Empty(Events);
            Press(RewiredHost.SetAnyButton);
            Press(RewiredHost.SetAnyButton);
            Assert.Equal(new[] { "MainMenu" }, Events);
            logos.gameObject.SetActive(false);
            GameObject arts = Build("Arts");
            GameObject[] art = { Build("Art0", arts), Build("Art1", arts), Build("Art2", arts) };
            // Only the first art starts active; ChangeSplashArt(2) shows index 2 and hides the
            // rest.
            art[1].SetActive(false);
            art[2].SetActive(false);
            var splash = Add<SplashArtSelector>(arts, ("_splashArts", art));
            var animator = arts.AddComponent<Animator>();
            var action = Add<ActionScreenSkip>(arts, ("_animator", animator));
            arts.SetActive(true);
            Loop.Step();

            splash.ChangeSplashArt(2);
            Assert.Equal(new[] { false, false, true }, art.Select(a => a.activeSelf));
            // The skip is ignored until EndAnimation; the next press then plays
            // ActionScreen_Disappear, and UnloadScene sends the second "MainMenu".
            Press(RewiredHost.SetAnyButton);
            Assert.False(Playing(animator, "ActionScreen_Disappear"));
            action.EndAnimation();
            Press(RewiredHost.SetAnyButton);
            Assert.True(Playing(animator, "ActionScreen_Disappear"));
            action.UnloadScene();
            Assert.Equal(new[] { "MainMenu", "MainMenu" }, Events);

            Build("Demo").AddComponent<FinalDemoUIController>().gameObject.SetActive(true);
            int loads = 0;
            // Counts only loads of the MainMenu scene.
            SceneManager.sceneLoaded += (scene, mode) => loads += scene.name == "MainMenu" ? 1 : 0;
            Loop.Step();
            // Two submits then 1.2 s lead the demo screen to load MainMenu exactly once and make
            // it the active scene.
            Press(UI, "UISubmit");
            Press(UI, "UISubmit");
            Loop.Seconds(1.2f);
            Assert.Equal(1, loads);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        // Started without the Epic launcher, there is no exchange code: the Epic store's login fails.
        [Theory]
        [InlineData(ShopSelector.Shops.Steam)]
        [InlineData(ShopSelector.Shops.Epic)]
        public void TheMainMenuResetsTheRunAndTriesTheEpicLoginOnTheEpicStore(ShopSelector.Shops shop)
        {
            Boot(2);
            // The shop is forced through the private field so both stores run the same boot.
            Set(ShopSelector.Instance, "_currentShop", shop);
            Loop.SceneBuilders["MainMenu"] = BootScene.BuildMainMenu;
            // A time scale of 0 before the load shows that reaching the main menu puts it back to
            // 1.
            Time.timeScale = 0f;

            GameManager.Instance.LoadScene(Scenes.MainMenu, LoadSceneMode.Single, TransitionType.Iris);
            Loop.Seconds(1.2f);

            GameManager gm = GameManager.Instance;
            // Reaching the main menu clears the selected slot to -1, puts the FSM and game state
            // on MainMenu and restores the time scale.
            Assert.Equal((-1, "MainMenu", GameStates.MainMenu, 1f), (gm.SaveFileSelected, gm.GetCurrentFSMStateName(), gm.CurrentState, Time.timeScale));
            Assert.False(EOSLoginController.Instance.CheckIfLoggedIn());
            // The login error is logged only when the shop is Epic; on Steam the login is not
            // tried.
            Assert.Equal(shop == ShopSelector.Shops.Epic, Loop.Log.Contains("Error: Error logging in. [InvalidParameters]"));
        }

        /// <summary>
        /// Filled by the SaveFiles builder below; null until that scene loads, and replaced by a
        /// new array on every load.
        /// </summary>
        SaveFile[] _slots;

        /// <summary>The save-slots scene with three slots, loaded as the FSM loads it.</summary>
        void OpenSaveFiles()
        {
            Loop.SceneBuilders["SaveFiles"] = () =>
            {
                GameObject root = Build("SaveFiles");
                EventSystem events = Build("EventSystem", root).AddComponent<EventSystem>();
                // The controller receives this array before the slots are built into it, so it
                // sees the filled slots through the same array.
                _slots = new SaveFile[3];
                var controller = Add<SaveFilesController>(root, ("_files", _slots), ("_eventSystem", events), ("_state", GameStates.SaveFiles));
                for (int i = 0; i < 3; i++) _slots[i] = Slot(root, i, events, controller);
                // The root is activated only after the controller and all three slots have their
                // fields.
                root.SetActive(true);
            };
            GameManager.Instance.LoadScene(Scenes.SaveFiles, LoadSceneMode.Additive, TransitionType.None);
            Loop.Frames(2);
        }

        /// <summary>
        /// Builds one slot; children start inactive unless marked active, and only Button and Empty
        /// start active, so a slot shows as empty until its save is read.
        /// </summary>
        static SaveFile Slot(GameObject root, int id, EventSystem events, SaveFilesController controller)
        {
            GameObject go = Build("Slot" + id, root);
            GameObject Child(string name, bool active = false)
            {
                GameObject child = Build(name, go);
                child.SetActive(active);
                return child;
            }
            TextMeshProUGUI Text() => Child("Text").AddComponent<TextMeshProUGUI>();
            // Called twice, so the selected and not-selected views get separate texts and badges.
            SaveFile.SaveFileSceneObjects Info() => new SaveFile.SaveFileSceneObjects
            {
                multiHeight = Text(), singleHeight = Text(), photosCollected = Text(), achievements = Text(), totalTimer = Text(),
                gameCompletedBadge = Child("Badge"), multiPlayerCompletedBadge = Child("Badge"), singlePlayerCompletedBadge = Child("Badge"),
                allMisionsCompletedBadge = Child("Badge"), noAssitCompletedBadge = Child("Badge"),
            };
            return Add<SaveFile>(go, ("_fileID", id), ("_eventSystem", events), ("_button", Child("Button", true)), ("_controller", controller),
                ("_selectedFileObjects", Info()), ("_notSelectedFileObjects", Info()), ("_fileObject", Child("File")), ("_emptyFileObject", Child("Empty", true)),
                ("_gameMode", Child("GameMode")), ("_timerNotSelectedObject", Child("Timer")), ("_timerSelectedObject", Child("Timer")),
                ("_deleteFile", Child("Delete")));
        }

        /// <summary>
        /// Reads a private GameObject field of a slot and reports whether it is active.
        /// </summary>
        static bool Shown(SaveFile slot, string part) => Get<GameObject>(slot, part).activeSelf;

        [Fact]
        public void SaveSlotsShowTheProgressOfTheirSave()
        {
            Boot(1);
            Penguins();
            // The expected heights equal the mean y of the two penguins at each save: (119 + 121)
            // / 2 = 120 for the multiplayer save, then (119 - 29) / 2 = 45 for the single-player
            // save.
            Bread.Instance.PenguinTransform.position = new Vector3(0, 119);
            Fred.Instance.PenguinTransform.position = new Vector3(0, 121);
            // The achievement checker is present and stepped once before the saves.
            Build("Achievements").AddComponent<ComplexAchievementChecker>().gameObject.SetActive(true);
            Loop.Step();
            SaveSystem.SaveGame();
            GameManager.Instance.SetGameMode(1);
            Fred.Instance.PenguinTransform.position = new Vector3(0, -29);
            SaveSystem.SaveGame();
            // Three photo flags give "3/12", and a TotalTimer of 26 hours 5 minutes shows as
            // "26:05", so hours are not wrapped at 24.
            Save(1, ("PhotosCollected", PhotosToCollect.Photo1 | PhotosToCollect.Photo2 | PhotosToCollect.Photo5),
                ("AchievementsCompleted", Achievements.FinishMulty | Achievements.AllMisions | Achievements.Mision1 | Achievements.Mision2 | Achievements.Mision3),
                ("TotalTimer", new TimeSpan(26, 5, 0).Ticks), ("SecretBadge", true), ("IsSpeedrunMode", true));

            OpenSaveFiles();

            // The selected view of slot 1 is read; slot 0 stays empty and shows its empty object.
            var info = Get<SaveFile.SaveFileSceneObjects>(_slots[1], "_selectedFileObjects");
            Assert.Equal(new[] { "120m", "45m", "3/12", "25%", "26:05" },
                new[] { info.multiHeight, info.singleHeight, info.photosCollected, info.achievements, info.totalTimer }.Select(t => t.text));
            Assert.Equal(new[] { true, true, true, false, false },
                new[] { info.multiPlayerCompletedBadge, info.allMisionsCompletedBadge, info.noAssitCompletedBadge, info.singlePlayerCompletedBadge, info.gameCompletedBadge }.Select(b => b.activeSelf));
            Assert.True(Shown(_slots[1], "_timerSelectedObject") && Shown(_slots[1], "_fileObject"));
            Assert.True(Shown(_slots[0], "_emptyFileObject") && !Shown(_slots[0], "_fileObject"));
        }

        [Fact]
        public void EnteringASlotSelectsItAndConfirmingADeleteRemovesItsSave()
        {
            Boot();
            // The speedrun flag saved in slot 1 is restored when the slot is selected, since
            // ResetValues has cleared it beforehand.
            Save(1, ("IsSpeedrunMode", true));
            GameManager.Instance.ResetValues();
            OpenSaveFiles();

            _slots[1].SelectFile();
            Assert.Equal(1, GameManager.Instance.SaveFileSelected);
            Assert.True(GameManager.Instance.SpeedRunMode);
            Assert.Equal(new[] { "PlayMenu" }, Events);

            // DeleteFile only shows the confirmation; ConfirmDeleteFile(true) removes the save
            // file and switches the slot to its empty look.
            _slots[1].DeleteFile();
            Assert.True(Shown(_slots[1], "_deleteFile"));
            _slots[1].ConfirmDeleteFile(true);
            Assert.False(SaveSystem.FileExist(1));
            Assert.True(Shown(_slots[1], "_emptyFileObject"));
        }

        [Theory]
        [InlineData(Achievements.FinishSingle, true)]
        [InlineData(Achievements.Mision1, false)]
        public void AnEmptySlotAsksForNormalOrTimedOnlyOnceAGameWasFinished(Achievements otherSlot, bool asks)
        {
            Boot();
            // Another slot holding FinishSingle makes an empty slot show the mode chooser; Mision1
            // alone does not.
            Save(2, ("AchievementsCompleted", otherSlot));
            GameManager.Instance.ResetValues();
            OpenSaveFiles();

            _slots[0].SelectFile();
            Assert.Equal(asks, Shown(_slots[0], "_gameMode"));
            // When the chooser is shown, PlayMenu is sent only after a mode is picked; either way
            // slot 0 ends up selected and one event is sent.
            if (asks) _slots[0].SelectSpeedrunMode(true);

            Assert.Equal(asks, GameManager.Instance.SpeedRunMode);
            Assert.Equal(0, GameManager.Instance.SaveFileSelected);
            Assert.Equal(new[] { "PlayMenu" }, Events);
        }

        [Fact]
        public void ACancelledDeleteKeepsTheSlotAndADeletedTimedSlotStartsUntimed()
        {
            Boot();
            Save(1, ("AchievementsCompleted", Achievements.FinishMulty), ("IsSpeedrunMode", true));
            GameManager.Instance.ResetValues();
            OpenSaveFiles();

            // A cancelled delete keeps the save, so selecting the slot goes straight to PlayMenu
            // without the chooser.
            _slots[1].DeleteFile();
            _slots[1].ConfirmDeleteFile(false);
            _slots[1].SelectFile();
            Assert.False(Shown(_slots[1], "_gameMode"));
            Assert.Equal(new[] { "PlayMenu" }, Events);

            // Once the timed save is deleted no finished game remains, so selecting the slot sends
            // the second event with speedrun off.
            GameManager.Instance.ResetValues();
            _slots[1].DeleteFile();
            _slots[1].ConfirmDeleteFile(true);
            _slots[1].SelectFile();
            Assert.False(GameManager.Instance.SpeedRunMode);
            Assert.Equal(2, Events.Length);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ThePlayMenuReadsTheSaveAndItsButtonsSetTheMode(bool completedSaved)
        {
            Boot();
            Save(0, ("PhotosCollected", PhotosToCollect.Photo3));
            // The flag in memory is set opposite to the save, so the assertion proves the play
            // menu loaded it from the save.
            if (completedSaved) Save(0, ("GameJustCompleted", true));
            GameManager.Instance.GameJustCompleted = !completedSaved;

            var menu = Menu<PlayMenuController>(GameStates.PlayMenu);
            Loop.Step();
            Assert.Equal(completedSaved, GameManager.Instance.GameJustCompleted);
            // The play menu also reloads collectables from the save.
            Assert.True(CollectablesManager.Instance.HasPhoto(PhotosToCollect.Photo3));

            // Choosing single player also turns on the PullingRope assist; choosing multiplayer
            // sets GameMode back to 0.
            menu.SetGameModeSingle();
            Assert.True(AssistModeManager.Instance.PullingRope);
            Assert.Equal(Scenes.SinglePlayer, GameManager.Instance.GetGameMode());
            menu.SetGameModeMulti();
            Assert.Equal(0, GameManager.Instance.GameMode);
        }

        [Fact]
        public void OptionsStartFromSavedDefaultsApplyAtOnceAndAreLoadedBack()
        {
            Boot();
            // On a fresh boot the saved options hold the defaults: volumes 100, fullscreen,
            // resolution 1, vsync 0.
            var saved = SaveSystem.LoadOptionData<OptionsManager.OptionsData>("OptionsData");
            Assert.Equal((100f, 100f, true, 1, 0), (saved.MusicVolume, saved.SFXVolume, saved.Fullscreen, saved.Resolution, saved.Vsync));
            OptionsManager options = OptionsManager.Instance;
            options.SetMusicVolume(40);
            options.SetFullscreen(false);
            options.SetResolution(0);
            options.SetLocale(2);
            Loop.Step();
            // After one step the music volume of 40 has been pushed to the FMOD global parameter,
            // and resolution 0 gives a 1280-wide windowed screen.
            Assert.Equal(40f, FmodHost.Pushed(Get<StudioGlobalParameterTrigger>(options, "_musicVolume")));
            Assert.Equal((1280, FullScreenMode.Windowed), (Screen.width, Screen.fullScreenMode));
            options.SaveOptions();
            Loop.Quit();
            // The screen is forced back to 1920x1080 fullscreen so the second boot must reapply
            // the saved resolution and mode.
            Screen.SetResolution(1920, 1080, true);

            Boot();

            OptionsManager.OptionsData data = OptionsManager.Instance.OptionData;
            // Every saved option comes back, and locale 2 selects "fr-FR".
            Assert.Equal((40f, false, 0, 2), (data.MusicVolume, data.Fullscreen, data.Resolution, data.Locale));
            Assert.Equal((1280, FullScreenMode.Windowed), (Screen.width, Screen.fullScreenMode));
            Assert.Equal("fr-FR", LocalizationSettings.SelectedLocale.ToString());
            Assert.Equal(40f, FmodHost.Pushed(Get<StudioGlobalParameterTrigger>(OptionsManager.Instance, "_musicVolume")));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void CreditsPlayTheModesTimelineMarkTheGameCompletedAndSpeedUpWhileAKeyIsHeld(int mode)
        {
            Boot();
            // Both timelines last 60 s; only the one for the current mode should play.
            var multi = Add<PlayableDirector>(Build("Multi"), ("_duration", 60.0));
            var single = Add<PlayableDirector>(Build("Single"), ("_duration", 60.0));
            var credits = Menu<CreditsController>(GameStates.Credits, ("_multiPlayerTimeline", multi), ("_singlePlayerTimeline", single));
            Loop.Step();
            GameManager.Instance.SetGameMode(mode);

            // Entering the Credits FSM state plays the multiplayer timeline for mode 0 or the
            // single-player one for mode 1, and saves GameJustCompleted.
            GameManager.Instance.SetFSMState("Credits");
            Assert.Equal((mode == 0, mode == 1), (PlayablesHost.IsPlaying(multi), PlayablesHost.IsPlaying(single)));
            Assert.True(SaveSystem.LoadData<bool>("GameJustCompleted"));
            // While any key is held the time scale is 3; once released it returns to 1 on the next
            // step.
            InputHost.AnyKey = true;
            Loop.Step();
            Assert.Equal(3f, Time.timeScale);
            InputHost.AnyKey = false;
            Loop.Step();
            Assert.Equal(1f, Time.timeScale);

            // BackToMainMenu sends "Game", the only FSM event of the test.
            credits.BackToMainMenu();
            Assert.Equal(new[] { "Game" }, Events);
        }

        [Fact]
        public void NotificationsShowOneAtATimeAtTheCameraWithTheirText()
        {
            Boot();
            var camera = Build("Camera").AddComponent<CameraController>();
            camera.transform.position = new Vector3(3, 4, -10);
            camera.gameObject.SetActive(true);
            // The notification prefab is placed under a "Prefabs" object and holds all the parts
            // Notification needs.
            GameObject note = Build("Notification", Build("Prefabs"));
            Add<Notification>(note, ("_title", note.AddComponent<LocalizeStringEvent>()), ("_subTitle", note.AddComponent<LocalizeStringEvent>()),
                ("_sprite", note.AddComponent<SpriteRenderer>()), ("_spritebg", note.AddComponent<SpriteRenderer>()), ("_emitter", note.AddComponent<StudioEventEmitter>()));
            Add<NotificationManager>(Build("Notifications"), ("_notificationPrefab", note.GetComponent<Notification>())).gameObject.SetActive(true);
            Notification[] Shown() => camera.transform.Cast<Transform>().Select(t => t.GetComponent<Notification>()).ToArray();
            string Title(Notification n) => LocalizationHost.Shown(Get<LocalizeStringEvent>(n, "_title"));

            foreach (string title in new[] { "Photo", "Skin" })
                NotificationManager.Instance.ShowNotification(new NotificationData { _notificationTitle = Loc(title) });
            Loop.Step();
            Notification first = Assert.Single(Shown());
            Assert.Equal("Photo", Title(first));
            // A shown notification is parented to the camera and placed at its x and y with z 0.
            Assert.Equal(new Vector3(3, 4, 0), first.transform.position);

            // Destroying the shown one lets the next in the queue appear within two frames.
            first.DestroyNotification();
            Loop.Frames(2);
            Assert.Equal("Skin", Title(Assert.Single(Shown())));
        }

        [Fact]
        public void TheAlbumShowsOwnedPhotosAndPreviewsOneUntilCancel()
        {
            Boot();
            // Only Photo2 is owned.
            Collected("PhotosCollected", PhotosToCollect.Photo2);
            GameObject root = Build("Album");
            root.transform.position = new Vector3(1, 2, 0);
            var events = Build("EventSystem", root).AddComponent<EventSystem>();
            var page = Add<AlbumPage>(root, ("_initialButton", Build("First", root)), ("_eventSystem", events), ("_selectionOutline", Build("Outline", root)));
            GameObject preview = Build("Preview", Build("Prefabs"));
            var sprite = new Sprite();
            PhotoAlbum Photo(PhotosToCollect photo)
            {
                GameObject go = Build(photo.ToString(), root);
                go.AddComponent<Image>();
                return Add<PhotoAlbum>(go, ("_photoPrefab", preview), ("_photo", sprite), ("_cameraPosition", root.transform), ("_albumPage", page), ("_photoNumber", photo));
            }
            PhotoAlbum owned = Photo(PhotosToCollect.Photo2), missing = Photo(PhotosToCollect.Photo5);
            Image missingImage = missing.GetComponent<Image>();
            root.SetActive(true);
            Loop.Step();
            Assert.Same(sprite, owned.GetComponent<Image>().sprite);
            // The missing photo's image gets no sprite, and its PhotoAlbum is destroyed, so
            // Unity's overloaded == compares it equal to null.
            Assert.True(missingImage.sprite == null && missing == null);

            owned.SpawnPhoto();
            // The preview spawns 10 units in front of the camera transform: (1, 2, 0) becomes (1,
            // 2, 10).
            Assert.Equal(new Vector3(1, 2, 10), GameObject.Find("Preview(Clone)").transform.position);
            // While previewing, the album's event system is off; cancel turns it back on and
            // reselects the photo that was opened.
            Assert.False(events.enabled);
            Press(UI, "UICancel");

            Assert.True(events.enabled);
            Assert.Same(owned.gameObject, events.currentSelectedGameObject);
        }

        [Fact]
        public void TheManualTurnsPastLockedPagesZoomsAndShowsItsButtonOnceOwned()
        {
            Boot();
            // Swing and Ice are owned; Grab and Mines are not.
            Collected("ManualPagesCollected", ManualPages.Swing | ManualPages.Ice);
            GameObject root = Build("Manual");
            var events = Build("EventSystem", root).AddComponent<EventSystem>();
            var pages = new[] { ManualPages.None, ManualPages.Swing, ManualPages.Grab, ManualPages.Mines, ManualPages.Ice }
                .Select(p => Add<ManualPage>(Build(p.ToString(), root), ("_manualPage", p))).ToList();
            // Only the first page, None, starts shown.
            pages.Skip(1).ToList().ForEach(p => p.gameObject.SetActive(false));
            var animator = root.AddComponent<Animator>();
            var manual = Add<ManualController>(root, ("_pages", pages), ("_eventSystem", events));
            var camera = Add<Camera>(Build("Camera", root), ("_orthographicSize", 5f));
            Add<ManualZoom>(root, ("_camera", camera), ("_zoom", 2f));
            GameObject button = Build("Manual", root), locked = Build("Locked", root);
            Add<ManualButtonEnabler>(locked, ("_unlockedButton", button));
            GameObject book = Build("Book", root);
            var bookPages = new List<GameObject> { Build("Cover", book), Build("Page1", book), Build("Page2", book) };
            bookPages[1].SetActive(false);
            var bookAnimator = book.AddComponent<Animator>();
            var bookController = Add<BookController>(book, ("_pages", bookPages), ("_eventSystem", events));
            root.SetActive(true);
            Loop.Step();
            int[] Turn(string direction, string animation)
            {
                // Each turn presses a direction, checks the animation it started, then calls the
                // two page methods by hand and returns the indices of the shown pages.
                Press(UI, direction);
                Assert.True(Playing(animator, animation));
                manual.ChangePage();
                manual.ChangePageAvailable();
                return Enumerable.Range(0, pages.Count).Where(i => pages[i].gameObject.activeSelf).ToArray();
            }

            // From the cover, right goes to Swing (1); right again skips Grab and Mines to Ice
            // (4); left returns past them to Swing.
            Assert.Equal(new[] { 1 }, Turn("UIPageRight", "OpenBook"));
            Assert.Equal(new[] { 4 }, Turn("UIPageRight", "CloseBook"));
            Assert.Equal(new[] { 1 }, Turn("UIPageLeft", "CloseBookReverse"));
            // The book controller moves from the cover to Page1 and plays OpenBook.
            bookController.ChangePage();
            Assert.True(Playing(bookAnimator, "OpenBook") && bookPages[1].activeSelf && !bookPages[0].activeSelf);
            // Submit zooms the camera to the zoom size of 2; submitting again restores the
            // original size of 5.
            Press(UI, "UISubmit");
            Assert.Equal(2f, camera.orthographicSize);
            Press(UI, "UISubmit");
            Assert.Equal(5f, camera.orthographicSize);
            Assert.True(button.activeSelf && !locked.activeSelf);
        }

        /// <summary>
        /// Each track's unlocking flag may differ from its disc's, which lets a disc hold a track
        /// the player does not own.
        /// </summary>
        static Track Song(string name, Music unlocked) => new Track { Song = FmodHost.Event("event:/" + name), Title = Loc(name), Unlocked = unlocked };

        static Disk Disc(GameObject root, Music music, params Track[] tracks)
        {
            GameObject go = Build(music.ToString(), root);
            // The unlock text key is "Unlock" plus the disc's music name, e.g. "UnlockRemix1".
            return Add<Disk>(go, ("_unlockSprite", Build("On", go)), ("_lockedSprite", Build("Off", go)), ("_animator", go.AddComponent<Animator>()),
                ("_tracks", tracks), ("_music", music), ("_unlockText", Loc("Unlock" + music)));
        }

        [Fact]
        public void TheJukeboxPlaysUnlockedDiscsShowsHowToUnlockTheOthersAndSkipsTracksNotOwned()
        {
            Boot();
            // Base, Random and Remix2 are unlocked; Bits and Remix1 are not.
            Collected("MusicUnlocked", Music.Base | Music.Random | Music.Remix2);
            GameObject root = Build("Jukebox");
            var title = Build("Title", root).AddComponent<LocalizeStringEvent>();
            // The Secret track needs Remix1, so the Base disc holds one track that is not owned.
            Track[] baseTracks = { Song("Base0", Music.Base), Song("Secret", Music.Remix1), Song("Base2", Music.Base) };
            Disk[] discs = { Disc(root, Music.Base, baseTracks), Disc(root, Music.Bits, Song("Bits0", Music.Bits)), Disc(root, Music.Remix2, Song("Remix0", Music.Remix2)),
                Disc(root, Music.Remix1, Song("Remix1", Music.Remix1)) };
            GameObject right = Build("Right", root);
            right.transform.position = new Vector3(500, 0, 0);
            Add<Jukebox>(root, ("_animationTime", 0.1f), ("_disks", discs),
                ("_songTitle", new[] { title }), ("_titleAnimator", root.AddComponent<Animator>()), ("_lockedDisk", root.AddComponent<StudioEventEmitter>()),
                ("_selectDisk", root.AddComponent<StudioEventEmitter>()), ("_leftArrow", Build("Left", root)), ("_rightArrow", right));
            root.SetActive(true);
            Loop.Step();
            // Each turn pages left and waits 0.2 s, longer than the 0.1 s animation time, before
            // reading the title and the playing music.
            string Turn()
            {
                Press(UI, "UIPageLeft");
                Loop.Seconds(0.2f);
                return LocalizationHost.Shown(title) + " " + MusicManager.Instance.GetCurrentMusic();
            }

            Assert.Equal("Base0", LocalizationHost.Shown(title));
            // Paging left from the first disc wraps to Remix1; being locked it shows its unlock
            // text and Base keeps playing, and horizontal presses on it change nothing.
            Assert.Equal("UnlockRemix1 Base", Turn());
            Press(UI, "UIHorizontal");
            Press(UI, "UIHorizontal");
            Assert.Equal("UnlockRemix1", LocalizationHost.Shown(title));
            // Remix2 is unlocked, so its track plays; Bits is locked, so Remix2 keeps playing
            // under its unlock text.
            Assert.Equal("Remix0 Remix2", Turn());
            Assert.Equal("UnlockBits Remix2", Turn());
            Assert.Equal("Base0 Base", Turn());
            // Back on Base, the next track skips Secret and plays Base2.
            Press(UI, "UIHorizontal");

            Assert.Same(baseTracks[2], MusicManager.Instance.CurrentTrack);
            Assert.Equal("Base2", LocalizationHost.Shown(title));
            // The right arrow is back near its starting x of 500 after its animation.
            Assert.InRange(right.transform.position.x, 490f, 510f);
        }

        [Fact]
        public void NavigationTargetsAreRewrittenAndPlatformOnlyOnesAreLeftAlone()
        {
            // No Boot: these widgets need only their own objects and event system.
            GameObject root = Build("Menu");
            var events = Build("EventSystem", root).AddComponent<EventSystem>();
            Button Button(string name, bool active = true)
            {
                var button = Build(name, root).AddComponent<Button>();
                button.gameObject.SetActive(active);
                return button;
            }
            Button current = Button("Current"), hidden = Button("Hidden", false), shown = Button("Shown"), hover = Button("Hover");
            // The direct target is inactive, so the navigation falls back to the secondary target
            // for left.
            Add<DirectionButtonNavigation>(current.gameObject, ("_currentButton", current), ("_targetButton", hidden), ("_secondaryTarget", shown));
            // The first active option, shown, becomes the down target.
            Add<DownNavigationButtonSelector>(root, ("_currentButton", current), ("_buttonsOptions", new[] { hidden, shown }));
            Add<RemoveNavigationUp>(shown.gameObject, ("replaceButton", current));
            var mouseOver = hover.gameObject.AddComponent<ButtonSelectedOnMouseDown>();
            Transform[] rows = { Build("Row0", root).transform, Build("Row1", root).transform, Build("Row2", root).transform };
            // The selection starts on a child of the middle row before the arrangement runs.
            events.SetSelectedGameObject(Build("Selectable", rows[1].gameObject));
            Add<MenuButtonsArrangement>(root, ("buttons", rows), ("eventSystem", events));
            root.SetActive(true);
            Loop.Step();

            Assert.Same(shown, current.navigation.selectOnLeft);
            Assert.Same(shown, current.navigation.selectOnDown);
            Assert.Null(shown.navigation.selectOnUp);
            // After one step the rows are spaced at 3.3, 0 and -3.3, rounded to two decimals.
            Assert.Equal(new[] { 3.3f, 0f, -3.3f }, rows.Select(r => (float)Math.Round(r.localPosition.y, 2)));
            // Pointer enter selects the button only while mouse button 0 is held.
            mouseOver.OnPointerEnter(new PointerEventData());
            Assert.NotSame(hover.gameObject, events.currentSelectedGameObject);
            RewiredHost.SetButton(ReInput.controllers.GetController(ControllerType.Mouse, 0), 0, true);
            mouseOver.OnPointerEnter(new PointerEventData());
            Assert.Same(hover.gameObject, events.currentSelectedGameObject);
            Material cutout = Build("Cutout").AddComponent<CutoutMaskUI>().materialForRendering;
            // The cutout mask's rendering material uses NotEqual as its stencil comparison.
            Assert.Equal((float)UnityEngine.Rendering.CompareFunction.NotEqual, RenderingHost.GetFloat(cutout, "_StencilComp"));
        }

        [Fact]
        public void TextAnimationsChangeOnlyThePartNamed()
        {
            var text = Build("Text").AddComponent<TextMeshProUGUI>();
            text.text = "Hi you";
            // Each character has four vertices; this reads the second vertex of a character's
            // quad.
            Vector3 Vertex(int character) => text.textInfo.meshInfo[0].vertices[character * 4 + 1];
            T Animation<T>(string field, object value) where T : TextAnimationBase, new()
            {
                var animation = new T();
                Set(animation, field, value);
                return animation;
            }

            // "you" starts at character 3 of "Hi you", so colors[12] is its first vertex and turns
            // red while character 0 stays white.
            Animation<TextColorAnimation>("color", Color.red).AnimationUpdate(text, "you");
            Color32[] colors = text.textInfo.meshInfo[0].colors32;
            Assert.Equal(new Color32(255, 0, 0, 255), colors[3 * 4]);
            Assert.Equal(new Color32(255, 255, 255, 255), colors[0]);
            Animation<TextShakeAnimation>("shakeAmount", 0.5f).AnimationUpdate(text, "you");
            // The shake moves the vertex of character 3 but leaves character 0 where it was.
            Assert.NotEqual(new Vector3(3, 1, 0), Vertex(3));
            Assert.Equal(new Vector3(0, 1, 0), Vertex(0));
            var wave = Animation<TextWaveAnimation>("amplitude", 2f);
            Set(wave, "frequency", 1f);
            wave.AnimationUpdate(text, "you");
            // With amplitude 2 and frequency 1, character 3's vertex y becomes 1 + 2 * sin(3);
            // character 1 is untouched. Compared to four decimal places.
            Assert.Equal(1 + 2 * Mathf.Sin(3), Vertex(3).y, 4);
            Assert.Equal(new Vector3(1, 1, 0), Vertex(1));
        }

        [Fact]
        public void SingletonsKeepTheirFirstInstanceAndPersistentOnesSurviveASceneLoad()
        {
            Boot();
            GameManager gm = GameManager.Instance;
            GameObject second = Build("GameManager2");
            second.AddComponent<PlayMakerFSM>();
            // A second GameManager on an object that also has a PlayMakerFSM; after one step it is
            // destroyed and the first instance stays.
            second.AddComponent<GameManager>();
            second.SetActive(true);
            var later = Build("UIManager2").AddComponent<UIManager>();
            later.gameObject.SetActive(true);
            var epic = Build("Epic").AddComponent<SingletonEpic>();
            epic.gameObject.SetActive(true);
            Build("Epic2").AddComponent<SingletonEpic>().gameObject.SetActive(true);

            Loop.Step();
            Assert.Same(gm, GameManager.Instance);
            Assert.True(second == null);
            // UIManager keeps the newer instance, while SingletonEpic keeps the first one built.
            Assert.Same(later, UIManager.Instance);
            Assert.Same(epic, SingletonEpic.Instance);

            // After a single-mode load the GameManager and SingletonEpic survive, while the later
            // UIManager is destroyed; the null checks use Unity's destroyed-object equality.
            SceneManager.LoadScene("MainMenu");
            Loop.Step();
            Assert.True(gm != null && epic != null && later == null);
        }
    }
}
