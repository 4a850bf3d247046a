/*
 * Tests the co-op level's cinematics, notifications, run reset and checkpoint flags by building
 * the level by hand and loading it the way the game does. Play boots the engine if no GameManager
 * exists and fills the collectables' notification lists. It then registers Level as the builder
 * for the VictorGame scene and loads that scene through the TransitionSystem. Level stores the
 * penguins, camera, Charlie and timelines in fields, so each later Play replaces them with fresh
 * objects. Tests drive input through RewiredHost via Hold and Press and advance time through Loop.
 * They check save data, timeline playback and the last event the game's PlayMaker FSM received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EVVONEX.Effects.Audio;
using FMODUnity;
using UIControllers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Cinematics and checkpoints.</summary>
    public class CinematicTests : EngineTest
    {
        /// <summary>
        /// Layer given to test ground. The penguins' _groundLayer mask is 1 &lt;&lt; 8 = 256, and
        /// Ground's raycast stub answers only masks that contain this bit.
        /// </summary>
        const int GROUND = 8;
        /// <summary>
        /// Assigned by Level each time the scene is built, so after a second Play these point at
        /// the new scene's objects, not the first ones.
        /// </summary>
        Bread _bread;
        Fred _fred;
        InGameUIController _ui;
        PlayableDirector _intro, _loop, _dlc;
        CheckpointAnimation _charlie;
        GameObject _camera;

        /// <summary>
        /// Shortcuts to the singletons that Boot and the loaded scene create; they read null until
        /// then.
        /// </summary>
        static CollectablesManager Collectables => StaticInstance<CollectablesManager>.Instance;
        static GameManager Game => StaticInstance<GameManager>.Instance;
        static AssistModeManager Assists => StaticInstance<AssistModeManager>.Instance;
        /// <summary>
        /// Last event recorded by PlayMakerHost for the FSM on the GameManager; Last() throws if no
        /// event has been received yet.
        /// </summary>
        static string LastEvent => PlayMakerHost.Received(Game.GetComponent<PlayMakerFSM>()).Last();

        /// <summary>The managers (their notification data set), then the co-op level as the game loads it.</summary>
        void Play(bool intro = false)
        {
            // Unity's bool conversion of the GameManager means a second Play in the same test
            // reuses the running engine instead of booting again.
            if (!Game) Boot();
            // One notification entry per enum value, named after the value, so Shown can report
            // notifications as names such as "FinishMulty".
            Collectables._achievementsNotifications = Enum.GetValues<Achievements>().Select(a => new AchievementNotification { Achievement = a, Data = Data(a) }).ToList();
            Collectables._skinsNotifications = Enum.GetValues<Skins>().Select(a => new SkinNotification { Skin = a, Data = Data(a) }).ToList();
            Collectables._musicNotifications = Enum.GetValues<Music>().Select(a => new MusicNotification { Music = a, Data = Data(a) }).ToList();
            // The lambda captures intro, so the scene built by the next load decides whether the
            // intro timeline is wired in.
            Loop.SceneBuilders["VictorGame"] = () => Level(intro);
            StaticInstance<TransitionSystem>.Instance.LoadScene(Scenes.VictorGame, LoadSceneMode.Single);
            // Two frames pass so the loaded scene's components have run before the caller asserts
            // anything.
            Loop.Frames(2);
        }

        /// <summary>
        /// Builds the scene in dependency order: camera and notification prefab first, then
        /// checkpoints, penguins, timer, Charlie and the in-game UI that holds the 5 s intro, 4 s
        /// loop and 3 s DLC timelines.
        /// </summary>
        void Level(bool intro)
        {
            _camera = Build("Camera");
            // The (1,1) damping is the value the Charlie test expects the camera to return to
            // after the checkpoint transition.
            Add<CameraController>(_camera, ("_penguinsFollow", Build("Follow").transform), ("_damping", new Vector2(1f, 1f)));
            GameObject note = Build("Notification", Build("Prefabs"));
            Add<Notification>(note, ("_title", note.AddComponent<LocalizeStringEvent>()),
                ("_subTitle", note.AddComponent<LocalizeStringEvent>()), ("_sprite", note.AddComponent<SpriteRenderer>()),
                ("_spritebg", note.AddComponent<SpriteRenderer>()), ("_emitter", note.AddComponent<StudioEventEmitter>()));
            // The notification manager lives on the camera, which is why Shown searches the
            // camera's children for displayed notifications.
            Add<NotificationManager>(_camera, ("_notificationPrefab", note.GetComponent<Notification>()));
            _camera.SetActive(true);
            Add<CheckpointController>(Build("Checkpoints")).gameObject.SetActive(true);
            // Bread is player 0 at x = -1 and Fred is player 1 at x = 1; the checkpoint tests'
            // expected flag positions start from these x values.
            _bread = Penguin<Bread>(0, -1f);
            _fred = Penguin<Fred>(1, 1f);
            // The speed-run popup sits under the same "Prefabs" parent as the notification; one
            // test counts its "(Clone)" instances.
            Add<Timer>(Build("Timer"), ("_popUp", Build("SpeedrunPopUp", note.transform.parent.gameObject))).gameObject.SetActive(true);
            _charlie = Charlie();
            GameObject ui = Build("InGameUI");
            (_intro, _loop, _dlc) = (Timeline(ui, 5f), Timeline(ui, 4f), Timeline(ui, 3f));
            // Without intro the initial timeline is null, so the scene starts with the loop
            // timeline or with player input.
            _ui = Add<InGameUIController>(ui, ("_initialTimeline", intro ? _intro : null), ("_loopTimeline", _loop), ("_dlcTimeline", _dlc), ("_state", GameStates.Game));
            ui.SetActive(true);
        }

        static NotificationData Data(Enum value) => new NotificationData { name = value.ToString() };

        /// <summary>The notifications shown, in turn: each one leaves through its animation event.</summary>
        List<string> Shown()
        {
            var shown = new List<string>();
            // Each pass removes the current notification and steps one frame so the next queued
            // one can appear; the loop ends once the camera holds none.
            for (Notification note; (note = _camera.GetComponentInChildren<Notification>()) != null; Loop.Step())
            {
                shown.Add(note.Data.name);
                note.DestroyNotification();
            }
            return shown;
        }

        /// <summary>The ending: the trigger at the top of the level and the marks the penguins walk to.</summary>
        static FinalCinematic Ending(float walk)
        {
            GameObject go = Build("Ending");
            GameObject breadMark = Build("BreadMark", go), fredMark = Build("FredMark", go);
            breadMark.transform.position = new Vector3(10f, 0f, 0f);
            fredMark.transform.position = new Vector3(12f, 0f, 0f);
            var ending = Add<FinalCinematic>(go, ("_breadPoint", breadMark.transform), ("_fredPoint", fredMark.transform),
                ("_followCameraPoint", Build("CameraMark", go).transform), ("_transitionTime", walk), ("_achievements", Achievements.FinishMulty),
                ("_playableDirector", Timeline(go, 10f)), ("OnCinematicStarted", new UnityEvent()));
            go.SetActive(true);
            return ending;
        }

        /// <summary>Ground under every penguin, tagged as the level's tilemap would be.</summary>
        static void Ground(string tag)
        {
            GameObject ground = Build("Ground");
            ground.layer = GROUND;
            ground.tag = tag;
            var box = ground.AddComponent<BoxCollider2D>();
            ground.SetActive(true);
            // Replaces the raycast for the rest of the test: any cast whose mask includes the
            // GROUND bit hits this box 0.5 units away at its own origin, and every other cast
            // misses.
            PhysicsHost.Raycast = (origin, direction, distance, mask) => (mask & (1 << GROUND)) != 0 ? (box, origin, 0.5f) : null;
        }

        /// <summary>
        /// The duration is set through PlayablesHost, so the cinematic steps that follow can run
        /// out after that many seconds of Loop time.
        /// </summary>
        static PlayableDirector Timeline(GameObject parent, float seconds)
        {
            var director = Build("Timeline", parent).AddComponent<PlayableDirector>();
            PlayablesHost.SetDuration(director, seconds);
            return director;
        }

        /// <summary>
        /// Builds a penguin on layer 9 with one default action. Its ground mask is the GROUND
        /// layer, and its input controller reads the Rewired player given by id.
        /// </summary>
        static T Penguin<T>(int id, float x) where T : PenguinHandle
        {
            GameObject go = Build(typeof(T).Name);
            go.layer = 9;
            go.transform.position = new Vector3(x, 0f, 0f);
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<PlayMakerFSM>();
            var actions = Add<PenguinActionsController>(go, ("_actions", new[] { new PenguinAction() }),
                ("_animator", go.AddComponent<Animator>()), ("_groundLayer", (LayerMask)(1 << GROUND)));
            var input = Add<PenguinInputController>(go, ("_penguinID", id), ("_penguin", actions));
            T handle = Add<T>(go, ("_penguin", actions), ("_input", input), ("_audioPlayer", Build("Audio", go).AddComponent<AudioPlayer>()),
                ("_spriteRenderer", go.AddComponent<SpriteRenderer>()));
            go.SetActive(true);
            return handle;
        }

        static StudioEventEmitter Emitter(GameObject parent) => Build("Sound", parent).AddComponent<StudioEventEmitter>();

        /// <summary>Charlie, the bird that brings the penguins back to their flag.</summary>
        static CheckpointAnimation Charlie()
        {
            GameObject go = Build("Checkpoint");
            GameObject bird = Build("Charlie", go);
            bird.transform.localPosition = new Vector3(-5f, 3f, 0f);
            GameObject target = Build("Target", go);
            target.transform.localPosition = new Vector3(0f, 1f, 0f);
            var charlie = Add<CheckpointAnimation>(go, ("_charlie", bird.transform), ("_spriteRenderer", bird.AddComponent<SpriteRenderer>()),
                ("_charlieAnimator", bird.AddComponent<Animator>()), ("_breadAndFredSprites", Build("Carried", go)), ("_targetPoint", target.transform),
                ("_callCharlieDuration", 1f), ("_rope", go.AddComponent<LineRenderer>()),
                ("_searchInBagBreadSound", Emitter(go)), ("_searchInBagFredSound", Emitter(go)),
                ("_callCharlieBreadSound", Emitter(go)), ("_callCharlieFredSound", Emitter(go)), ("_grabPlayers", Emitter(go)),
                ("OnStartPlantingFlag", new UnityEvent()), ("OnStartCallingCharlie", new UnityEvent()), ("OnCharlieCalled", new UnityEvent()), ("OnCharlieLanded", new UnityEvent()));
            go.SetActive(true);
            return charlie;
        }

        /// <summary>
        /// Checks the current state on animator layer 0 only.
        /// </summary>
        static bool Playing(PenguinHandle penguin, string state) => penguin.Penguin._animator.GetCurrentAnimatorStateInfo(0).IsName(state);
        static bool InputOn(PenguinHandle penguin) => Get<PenguinInputController>(penguin, "_input").enabled;

        /// <summary>
        /// Sets the action's axis to 1 or 0 and then steps one frame so the penguin's input
        /// controller reads the change.
        /// </summary>
        static void Hold(int player, string action, bool held)
        {
            RewiredHost.SetAction(player, action, held ? 1f : 0f);
            Loop.Step();
        }

        /// <summary>
        /// Keeps the plant button down for 1.2 s; the planting test shows 0.5 s is too short to
        /// save a flag and 1.2 s is enough.
        /// </summary>
        static void Plant(int player)
        {
            Hold(player, "SaveCheckpoint", true);
            Loop.Seconds(1.2f);
            Hold(player, "SaveCheckpoint", false);
        }

        /// <summary>
        /// Down for one frame, up the next, giving a single press.
        /// </summary>
        static void Press(int player, string action)
        {
            Hold(player, action, true);
            Hold(player, action, false);
        }

        /// <summary>An NPC with one line of dialog: its box, its range trigger and its manager.</summary>
        static DialogManager Npc(string name, GameObject parent)
        {
            GameObject go = Build(name, parent);
            GameObject box = Build("Box", go);
            var dialoger = Add<Dialoger>(go, ("_interactIcon", Build("Icon", go)), ("_dialogBox", box),
                ("_nameText", Build("Name", box).AddComponent<TMPro.TextMeshPro>()), ("_dialogText", Build("Text", box).AddComponent<TMPro.TextMeshPro>()),
                ("_portraits", new[] { Build("Left", box).AddComponent<Animator>(), Build("Right", box).AddComponent<Animator>() }));
            var line = new NPCDialog();
            line.Dialogs.Add(new Dialog { Text = new LocalizedString(), Name = new LocalizedString() });
            go.AddComponent<Animator>();
            return Add<DialogManager>(go, ("_dialoger", dialoger), ("_dialogCollider", Add<DialogCollider>(Build("Range", go))),
                ("_dialogs", new List<NPCDialog> { line }));
        }

        /// <summary>
        /// Fails if any log line starts with "Exception" and prints the whole log as the failure
        /// message.
        /// </summary>
        static void NoExceptions() => Assert.True(!Loop.Log.Any(line => line.StartsWith("Exception")), string.Join("\n", Loop.Log));
        /// <summary>
        /// Vectors count as equal when they are less than 0.001 apart.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

        [Fact]
        public void TheFirstEntryPlaysTheIntroAndLaterEntriesResumeTheSave()
        {
            Play(intro: true);
            Assert.True(PlayablesHost.IsPlaying(_intro));
            Assert.False(InputOn(_bread));
            // The first entry writes Multiplayer_Saved; the second Play below finds that key and
            // skips the intro, with input on at once.
            Assert.True(SaveSystem.LoadData<bool>("Multiplayer_Saved"));

            Play(intro: true);
            Assert.False(PlayablesHost.IsPlaying(_intro));
            Assert.True(InputOn(_bread) && InputOn(_fred));
            NoExceptions();
        }

        /// <summary>
        /// Runs both offline and as a host with one remote client connected.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ResettingTheRunZeroesItClearsProgressAndReloadsTheGame(bool online)
        {
            Boot();
            if (online && Unity.Netcode.NetworkManager.Singleton.StartHost())
                NetcodeHost.ConnectRemoteClient();
            // Saves a 90-minute run, one photo and two skins so the reset has progress to clear.
            SaveSystem.SaveData("Multiplayer_Saved", true);
            SaveSystem.SaveData("RunTimer", TimeSpan.FromMinutes(90).Ticks);
            SaveSystem.SaveData("PhotosCollected", PhotosToCollect.Photo1);
            SaveSystem.SaveData("MultiSkinsCollected", Skins.SuperHero | Skins.Fish);
            Play();
            Assert.Equal((online, PhotosToCollect.Photo1), (PlayerManager.Instance.IsOnline.Value, Collectables.CollectedPhotos()));

            StaticInstance<Timer>.Instance.ResetRun();
            // Three frames give the reset time to reload VictorGame before the assertions.
            Loop.Frames(3);

            Assert.Equal(Scenes.VictorGame.ToString(), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(StaticInstance<Timer>.Instance.RunTimer < TimeSpan.FromSeconds(1));
            // Fish is removed and SuperHero is kept, both in memory and in the saved
            // MultiSkinsCollected value.
            Assert.Equal((PhotosToCollect.None, Skins.SuperHero), (Collectables.CollectedPhotos(), Collectables.CollectedSkins()));
            Assert.Equal(PhotosToCollect.None, SaveSystem.LoadData<PhotosToCollect>("PhotosCollected"));
            Assert.Equal(Skins.SuperHero, SaveSystem.LoadData<Skins>("MultiSkinsCollected"));
            Assert.Equal("Game", LastEvent);
            NoExceptions();
        }

        [Fact]
        public void TheEndingWalksThePenguinsToTheirMarksAndRollsTheCredits()
        {
            Play();
            // Plain ground, so the penguins' raycasts against the ground layer hit during the walk
            // to their marks.
            Ground("Untagged");
            FinalCinematic ending = Ending(0.5f);
            // Bread alone enters the trigger. The achievement, the completion flag and the stopped
            // total timer are all expected at once, before any frame passes.
            ending.SendMessage("OnTriggerEnter2D", _bread.GetComponent<Collider2D>());
            Assert.True(Collectables.HasAchievement(Achievements.FinishMulty) && Game.MultiPlayerCompleted);
            Assert.False(Get<System.Diagnostics.Stopwatch>(StaticInstance<Timer>.Instance, "_currentTotalTimer").IsRunning);
            // One second covers the 0.5 s walk, after which the penguins are expected on their
            // marks, enabled again, and the 10 s ending timeline playing.
            Loop.Seconds(1f);

            Near(new Vector3(10f, 0f, 0f), _bread.PenguinTransform.position);
            Near(new Vector3(12f, 0f, 0f), _fred.PenguinTransform.position);
            Assert.True(_bread.Penguin.enabled && _fred.Penguin.enabled);
            Assert.True(PlayablesHost.IsPlaying(Get<PlayableDirector>(ending, "_playableDirector")));

            ending.RollCredits();
            Assert.Equal("Credits", LastEvent);
            Assert.True(SaveSystem.LoadData<Achievements>("AchievementsCompleted").HasFlag(Achievements.FinishMulty));
            NoExceptions();
        }

        /// <summary>
        /// Minutes per row: 24*60+10 = 1450 for both timers, 119 run with 180 total, and 29 run
        /// with 600 total. Each row's expected flags match runMinutes against 120 and 30.
        /// </summary>
        [Theory]
        [InlineData(24 * 60 + 10, 24 * 60 + 10, false, false)]
        [InlineData(119, 180, true, false)]
        [InlineData(29, 600, true, true)]
        public void TheEndingAwardsTheTimeAchievementsOnTheWholeTime(int runMinutes, int totalMinutes, bool under2Hours, bool under30Minutes)
        {
            Boot();
            SaveSystem.SaveData("Multiplayer_Saved", true);
            SaveSystem.SaveData("RunTimer", TimeSpan.FromMinutes(runMinutes).Ticks);
            SaveSystem.SaveData("TotalTimer", TimeSpan.FromMinutes(totalMinutes).Ticks);
            Play();
            // A zero walk time and Fred's collider start the ending; the achievements are checked
            // without stepping time.
            Ending(0f).SendMessage("OnTriggerEnter2D", _fred.GetComponent<Collider2D>());

            Assert.Equal(under2Hours, Collectables.HasAchievement(Achievements.CompleteGame2H));
            Assert.Equal(under30Minutes, Collectables.HasAchievement(Achievements.Speedrun2));
            NoExceptions();
        }

        [Fact]
        public void AfterTheCreditsTheLoopTimelineShowsTheCompletionOnce()
        {
            Play();
            // Finishes the game, then clears the ending's notifications so the later Shown call
            // sees only what the loop timeline queues.
            Ending(0f).SendMessage("OnTriggerEnter2D", _fred.GetComponent<Collider2D>());
            Shown();
            GameObject credits = Build("Credits");
            Add<CreditsController>(credits, ("_multiPlayerTimeline", Timeline(credits, 60f)), ("_state", GameStates.Credits));
            credits.SetActive(true);
            Game.SetFSMState("Credits");
            Loop.Step();
            // Entering the Credits state with a CreditsController present is expected to set
            // GameJustCompleted, both in memory and in the save.
            Assert.True(Game.GameJustCompleted && SaveSystem.LoadData<bool>("GameJustCompleted"));

            credits.GetComponent<CreditsController>().BackToMainMenu();
            Game.SetFSMState("Game");
            Play();
            // Without intro, the rebuilt scene starts the 4 s loop timeline; ending it starts the
            // 3 s DLC timeline, and 3.1 s later the DLC is marked as shown.
            Assert.True(PlayablesHost.IsPlaying(_loop));
            Loop.Seconds(4f);
            _ui.EndLoopTimeline();
            Assert.True(PlayablesHost.IsPlaying(_dlc));
            Loop.Seconds(3.1f);

            Assert.True(Game.DLCTimeLineShown);
            // The completion notifications appear in this order: the ending's achievement, a skin,
            // the Remix1 music, then the two time achievements.
            Assert.Equal(new[] { "FinishMulty", "Robot", "Remix1", "CompleteGame2H", "Speedrun2" }, Shown());
            _ui.EndLoopTimeline();
            // A second end of the loop timeline queues nothing, so the completion is shown only
            // once.
            Assert.Empty(Shown());
            Assert.True(Collectables.HasMusic(Music.Remix1));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "SpeedrunPopUp(Clone)");
            NoExceptions();
        }

        [Fact]
        public void TimelineSignalsHandBackInputAndOpenTheTimeTrialPopup()
        {
            // With the intro playing, pause starts disabled; the timeline's input signal enables
            // both penguins and pause together.
            Play(intro: true);
            Assert.False(StaticInstance<Pause>.Instance.PauseEnabled);
            _ui.EnablePlayerInputs();
            Assert.True(InputOn(_bread) && InputOn(_fred) && StaticInstance<Pause>.Instance.PauseEnabled);

            _ui.ShowTimeTrialPopUp();
            // After 0.6 s the popup has sent TimeTrialsPopup to the game FSM and turned both
            // penguins' input and pause off again.
            Loop.Seconds(0.6f);
            Assert.Equal("TimeTrialsPopup", LastEvent);
            Assert.False(InputOn(_bread) || InputOn(_fred) || StaticInstance<Pause>.Instance.PauseEnabled);
            NoExceptions();
        }

        [Fact]
        public void RingingTheBellEndsTheBellHouseAndReturnsToTheGame()
        {
            Play();
            GameObject house = Build("BellHouse");
            GameObject dlc = Build("DLCCinematic", house), follow = Build("CameraMark", house);
            DialogManager bell = Npc("Bell", house);
            var ending = Add<BellHouseFinalCinematic>(house, ("_bell", bell), ("_endCinematic", Timeline(house, 5f)),
                ("_newCameraFollow", follow.transform), ("_dlcCinematicObject", dlc));
            dlc.SetActive(false);
            house.SetActive(true);
            GameObject bellToy = Build("BellToy");
            // The toy sits on the GRABS layer with a Grabbable, which is what the bell house's
            // trigger reacts to.
            bellToy.layer = LayerUtils.GRABS;
            bellToy.AddComponent<BoxCollider2D>();
            Add<Grabbable>(bellToy).gameObject.SetActive(true);
            Loop.Step();

            house.SendMessage("OnTriggerEnter2D", bellToy.GetComponent<Collider2D>());
            Loop.Step();
            // !bellToy is true once Unity has destroyed the toy. The house is also expected to
            // have shown the DLC object and turned Bread's input off.
            Assert.True(!bellToy && dlc.activeSelf && !InputOn(_bread));
            // Player 3's submit press moves the bell's one-line dialog forward, which completes
            // the bell house.
            Press(3, "UISubmit");
            Loop.Step();

            Assert.True(SaveSystem.LoadData<bool>("BellLabCompleted") && Game.BellHouseJustCompleted);
            Assert.True(PlayablesHost.IsPlaying(Get<PlayableDirector>(ending, "_endCinematic")));
            Assert.False(InputOn(_bread) || InputOn(_fred));
            // The camera follow target moves to the house's mark; LoadScene then sends "Game" to
            // the FSM.
            Assert.Same(follow.transform, Get<Transform>(StaticInstance<CameraController>.Instance, "_target"));
            ending.LoadScene();
            Assert.Equal("Game", LastEvent);
            NoExceptions();
        }

        [Fact]
        public void TheMolesCinematicPlaysThenTheMolesDance()
        {
            Play();
            GameObject place = Build("MolesPlace");
            GameObject mole = Build("Mole", place), home = Build("Home", place), stage = Build("Stage", place);
            stage.transform.position = new Vector3(30f, 2f, 0f);
            var moleController = Add<MoleController>(mole, ("_dialogManager", Npc("Dialog", mole)), ("_spriteRenderer", mole.AddComponent<SpriteRenderer>()),
                ("_moleAnimator", mole.AddComponent<Animator>()), ("_basePosition", home.transform), ("_finalPosition", stage.transform),
                ("_particles", mole.AddComponent<ParticleSystem>()), ("_dialog", Build("Bubble", mole)));
            GameObject cinematicParent = Build("Cinematic", place), scenery = Build("Scenery", place), follow = Build("CameraMark", place);
            var order = Add<MoleOrderController>(place, ("_moles", new[] { moleController }));
            var director = Timeline(cinematicParent, 2f);
            var cinematic = Add<MolesCinematic>(cinematicParent, ("_range", 3f), ("_interactIcon", Build("Icon", cinematicParent)),
                ("_followCameraPoint", follow.transform), ("_playableDirector", director), ("_molesController", order), ("_scenary", scenery));
            // The order controller needs the cinematic, which is created after it, so the private
            // _cinematic field is set by reflection.
            typeof(MoleOrderController).GetField("_cinematic", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(order, cinematic);
            scenery.SetActive(false);
            place.SetActive(true);
            Loop.Step();

            // Player 0's Interact starts the 2 s cinematic within the cinematic's 3-unit range;
            // input is cut and the camera follows the place's mark.
            Press(0, "Interact");
            Assert.True(PlayablesHost.IsPlaying(director));
            Assert.False(InputOn(_bread) || InputOn(_fred));
            Assert.Same(follow.transform, Get<Transform>(StaticInstance<CameraController>.Instance, "_target"));
            // 3.2 s covers the 2 s timeline plus the mole's move, after which the scenery is shown
            // and the mole dances on the stage at (30, 2).
            Loop.Seconds(3.2f);

            Assert.True(scenery.activeSelf);
            Near(stage.transform.position, mole.transform.position);
            Assert.True(mole.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Dance"));
            // Stopping the cinematic hands both penguins their input and audio back.
            cinematic.StopCinematic();
            Assert.True(InputOn(_bread) && InputOn(_fred));
            Assert.True(Get<AudioPlayer>(_bread, "_audioPlayer").AudioEnabled && Get<AudioPlayer>(_fred, "_audioPlayer").AudioEnabled);
            NoExceptions();
        }

        [Fact]
        public void HoldingThePlantButtonSavesTheFlagInFrontOfThePenguin()
        {
            Play();
            Assists.SetCheckPoints(true);
            // Turns Bread to face left, which the saved facing of -1 reflects.
            _bread.PenguinTransform.localScale = new Vector3(-1f, 1f, 1f);

            Hold(0, "SaveCheckpoint", true);
            Assert.True(Playing(_bread, "PlantFlag"));
            // Released after 0.5 s, the plant is abandoned: Bread returns to Idle and no
            // CheckpointPosition key exists.
            Loop.Seconds(0.5f);
            Hold(0, "SaveCheckpoint", false);
            Loop.Seconds(1f);
            Assert.True(Playing(_bread, "Idle") && !SaveSystem.KeyExist("CheckpointPosition"));
            Hold(0, "SaveCheckpoint", true);
            Loop.Seconds(1.2f);

            // Bread stands at x = -1 facing left, so the flag is saved 0.6 units ahead of it, at
            // -1 - 0.6 = -1.6.
            Assert.Equal(new Vector3(-1.6f, 0f, 0f), SaveSystem.LoadData<Vector3>("CheckpointPosition"));
            Assert.Equal(-1f, SaveSystem.LoadData<float>("CheckpointFacing"));
            NoExceptions();
        }

        [Theory]
        [InlineData("Ice")]
        [InlineData("MovablePlatform")]
        [InlineData("DestructableBlocks")]
        public void NoFlagIsPlantedOnIceOrOnMovingOrBreakableGround(string ground)
        {
            Play();
            // Sets the ground's tag before planting; each of these tags is expected to end in
            // FailPlantFlag with nothing saved.
            Ground(ground);
            Assists.SetCheckPoints(true);
            Hold(1, "SaveCheckpoint", true);
            Loop.Seconds(1.2f);

            Assert.True(Playing(_fred, "FailPlantFlag"));
            Assert.False(SaveSystem.KeyExist("CheckpointPosition"));
            NoExceptions();
        }

        [Fact]
        public void CharlieIsRefusedWithoutAFlagOrToASecondCallerAndFliesBackOnRelease()
        {
            Play();
            Assists.SetCheckPoints(true);
            int calls = 0, loads = 0;
            _charlie.OnStartCallingCharlie.AddListener(() => calls++);
            _charlie.OnCharlieCalled.AddListener(() => loads++);
            // With no flag planted, Fred's press does not start a call.
            Press(1, "LoadCheckpoint");
            Assert.Equal(0, calls);

            Plant(0);
            Hold(0, "LoadCheckpoint", true);
            // Fred's call while Bread is already calling is refused: the call counter stays at 1
            // and Fred never enters CallCharlie.
            Hold(1, "LoadCheckpoint", true);
            Assert.Equal(1, calls);
            Assert.False(Playing(_fred, "CallCharlie"));
            Loop.Seconds(0.5f);
            // Released after 0.5 s, short of the 1 s call duration, so the checkpoint is never
            // loaded and Charlie flies back to (-5, 3).
            Hold(0, "LoadCheckpoint", false);
            Loop.Seconds(1f);

            Assert.Equal(0, loads);
            Assert.True(Playing(_bread, "Idle"));
            Near(new Vector3(-5f, 3f, 0f), Get<Transform>(_charlie, "_charlie").localPosition);
            NoExceptions();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CallingCharlieBringsBothPenguinsBackToTheFlag(bool online)
        {
            Boot();
            if (online && Unity.Netcode.NetworkManager.Singleton.StartHost())
                NetcodeHost.ConnectRemoteClient();
            Play();
            Assert.Equal(online, PlayerManager.Instance.IsOnline.Value);
            Assists.SetCheckPoints(true);
            // Fred is moved onto Bread so the flag, planted at x = -1 + 0.6 = -0.4 facing right,
            // is where both should land.
            _fred.PenguinTransform.position = _bread.PenguinTransform.position;
            Plant(0);
            // The penguins are moved far away so the return to the flag can be measured.
            _bread.PenguinTransform.position = new Vector3(20f, 5f, 0f);
            _fred.PenguinTransform.position = new Vector3(22f, 5f, 0f);
            var events = new List<string>();
            _charlie.OnCharlieCalled.AddListener(() => events.Add("called"));
            _charlie.OnCharlieLanded.AddListener(() => events.Add("landed"));

            Hold(0, "LoadCheckpoint", true);
            Assert.True(Playing(_bread, "CallCharlie"));
            Loop.Seconds(1.5f);
            // After 1.5 s Charlie has been called but has not landed. Fred's input and Bread's
            // sprite are off, and the screen transition has begun.
            Assert.Equal(new[] { "called" }, events);
            Assert.False(InputOn(_fred) || _bread.GetComponent<SpriteRenderer>().enabled);
            Assert.True(RenderingHost.GetFloat(Get<Material>(StaticInstance<TransitionSystem>.Instance, "_transitionMaterial"), "_Transition") > 0f);
            Loop.Seconds(1.7f);

            // After 1.7 s more, both penguins stand on the flag, Fred's input and Bread's sprite
            // are back on, and the camera damping is back to (1, 1).
            Assert.Equal(new[] { "called", "landed" }, events);
            Near(new Vector3(-0.4f, 0f, 0f), _bread.PenguinTransform.position);
            Near(new Vector3(-0.4f, 0f, 0f), _fred.PenguinTransform.position);
            Assert.True(InputOn(_fred) && _bread.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(new Vector2(1f, 1f), Get<Vector2>(_camera.GetComponent<CameraController>(), "_currentDamping"));
            NoExceptions();
        }
    }
}
