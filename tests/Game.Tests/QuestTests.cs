/*
 * Builds small game scenes in code and checks NPC dialogs, missions, quests, seasonal events and
 * environment effects against them. Each test drives its scene with trigger messages, simulated
 * Rewired button presses and stepped frames, then asserts on component state and save data.
 * World() must run first in every test. It boots the game, creates the singletons the features
 * reach for, and spawns the two penguins Bread and Fred at the origin. Feature helpers such as
 * Npc, Moles, Tree and Halloween then wire each component's fields by name through Add. Save
 * checks call SaveSystem.SaveGame or LoadGame and read single keys back with LoadData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Scripts.Map.DLC;
using _Scripts.SeasonalEvents.Halloween;
using Cinemachine;
using FMODUnity;
using TMPro;
using UIControllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Playables;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityHost;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>NPCs, dialogs, quests and events.</summary>
    public class QuestTests : EngineTest
    {
        /// <summary>
        /// Set by World; the tests walk these two into trigger ranges and use their transforms as
        /// the holder when an object is grabbed.
        /// </summary>
        Bread _bread;
        Fred _fred;
        /// <summary>
        /// Tests also build their own templates under this root, such as the journal entry and the
        /// painting previewer, so those stay dormant until the code under test instantiates them.
        /// </summary>
        GameObject _prefabs;

        /// <summary>
        /// These are expression-bodied, so each use reads Instance anew; after a test destroys and
        /// rebuilds the mission controller, Misions refers to the new one.
        /// </summary>
        static CollectablesManager Collectables => CollectablesManager.Instance;
        static DialogMisionController Misions => DialogMisionController.Instance;

        /// <summary>A level on the boot scene: the camera, the notifications and store, the missions and
        /// both penguins at the origin; prefabs wait under an inactive root.</summary>
        void World()
        {
            // Boot comes first because every later step adds objects to the booted scene and reads
            // singletons it creates.
            Boot();
            Add<CameraController>(Build("Camera")).gameObject.SetActive(true);
            _prefabs = Build("Prefabs");
            // The notification template lives under the prefab root; its title, subtitle, two
            // sprites and FMOD emitter are all components of that one object.
            GameObject note = Build("Notification", _prefabs);
            Add<Notification>(note, ("_title", note.AddComponent<LocalizeStringEvent>()), ("_subTitle", note.AddComponent<LocalizeStringEvent>()),
                ("_sprite", note.AddComponent<SpriteRenderer>()), ("_spritebg", note.AddComponent<SpriteRenderer>()), ("_emitter", note.AddComponent<StudioEventEmitter>()));
            // The manager is handed the template's Notification component as the prefab it spawns
            // from.
            Add<NotificationManager>(Build("Notifications"), ("_notificationPrefab", note.GetComponent<Notification>())).gameObject.SetActive(true);
            var shop = Build("Shop").AddComponent<ShopAchievementsManager>();
            shop.gameObject.SetActive(true);
            // The shop field is set through reflection; SetValue on an instance field throws when
            // its target is null, so this line relies on Boot having created the collectables
            // manager.
            typeof(CollectablesManager).GetField("_shopAchievementsManager", (System.Reflection.BindingFlags)36).SetValue(Collectables, shop);
            // One entry with empty NotificationData per enum value, so a lookup for any
            // achievement, skin or music track finds a notification to show.
            Collectables._achievementsNotifications = Enum.GetValues<Achievements>().Select(a => new AchievementNotification { Achievement = a, Data = new NotificationData() }).ToList();
            Collectables._skinsNotifications = Enum.GetValues<Skins>().Select(s => new SkinNotification { Skin = s, Data = new NotificationData() }).ToList();
            Collectables._musicNotifications = Enum.GetValues<Music>().Select(m => new MusicNotification { Music = m, Data = new NotificationData() }).ToList();
            Build("Misions").AddComponent<DialogMisionController>().gameObject.SetActive(true);
            // The ids 0 and 1 match the Rewired players that Press uses, so Press(0, …) acts for
            // Bread and Press(1, …) for Fred.
            _bread = Penguin<Bread>(0);
            _fred = Penguin<Fred>(1);
            Loop.Step();
        }

        /// <summary>
        /// The actions controller, skin controller, input controller and the returned handle all
        /// share one SpriteRenderer, and the id goes to both the skin and the input controller.
        /// </summary>
        static T Penguin<T>(int id) where T : PenguinHandle
        {
            GameObject go = Build(typeof(T).Name);
            go.layer = 9;
            // These are added with default settings; only their presence is needed.
            foreach (Type type in new[] { typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(DistanceJoint2D), typeof(PlayMakerFSM) }) go.AddComponent(type);
            var sprite = go.AddComponent<SpriteRenderer>();
            // A single default action, so the actions controller has exactly one entry to work
            // with.
            var actions = Add<PenguinActionsController>(go, ("_actions", new[] { new PenguinAction() }), ("_animator", go.AddComponent<Animator>()), ("_spriteRenderer", sprite));
            // Empty texture arrays: the skin controller has no skin or hand textures to swap in.
            Add<SkinController>(Build("Skin", go), ("_penguinID", id), ("_spriteRenderer", sprite), ("_actionsController", actions),
                ("_skins", new Texture2D[0]), ("_hands", new Texture2D[0]));
            var input = Add<PenguinInputController>(go, ("_penguinID", id), ("_penguin", actions));
            T handle = Add<T>(go, ("_penguin", actions), ("_input", input));
            // Activated only after every field is wired, so the components start with their
            // references already set.
            go.SetActive(true);
            return handle;
        }

        /// <summary>
        /// The dialog and cinematic tests use this to tell whether control was taken from a penguin
        /// and later given back.
        /// </summary>
        static bool InputOn(PenguinHandle penguin) => Get<PenguinInputController>(penguin, "_input").enabled;

        /// <summary>A press of a Rewired player's button, held for one frame.</summary>
        static void Press(int player, string action)
        {
            // The first step lets a frame see the action held at 1; the release and second step
            // end the press before the caller's next action.
            RewiredHost.SetAction(player, action, 1f);
            Loop.Step();
            RewiredHost.SetAction(player, action, 0f);
            Loop.Step();
        }

        /// <summary>
        /// SendMessage calls OnTriggerEnter2D on every MonoBehaviour of the trigger's object, with
        /// the other object's collider, and no physics contact is needed. Both penguins and Grab
        /// objects carry a BoxCollider2D.
        /// </summary>
        static void Enter(Component trigger, Component other) => trigger.gameObject.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
        static void Exit(Component trigger, Component other) => trigger.gameObject.SendMessage("OnTriggerExit2D", other.GetComponent<Collider2D>());

        static GameObject Hidden(string name, GameObject parent)
        {
            GameObject go = Build(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>A carried object (layer 13) with that tag.</summary>
        static Grabbable Grab(string tag)
        {
            // The tag equals the name, so the same string labels the object and is what tag checks
            // in triggers see.
            GameObject go = Build(tag);
            go.layer = 13;
            go.tag = tag;
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<BoxCollider2D>();
            // Activated before Grabbable is added, so Unity runs Grabbable's Awake and OnEnable
            // during AddComponent, with the body and collider already in place.
            go.SetActive(true);
            return go.AddComponent<Grabbable>();
        }

        /// <summary>
        /// One NPCDialog whose lines use the given strings as table entry references with empty
        /// speaker names. The assertions expect the same strings back as the shown text, e.g.
        /// Lines("Hi", "Bye") reads as "Hi" then "Bye".
        /// </summary>
        static NPCDialog Lines(params string[] texts)
        {
            var dialog = new NPCDialog();
            dialog.Dialogs.AddRange(texts.Select(text => new Dialog { Text = new LocalizedString { TableEntryReference = text }, Name = new LocalizedString() }));
            return dialog;
        }

        /// <summary>An NPC: its dialog box, its range trigger and its manager.</summary>
        static DialogManager Npc(string name, GameObject parent, params NPCDialog[] dialogs)
        {
            // The box starts hidden; BoxOpen reports whether the dialog has shown it.
            GameObject go = Build(name, parent), box = Hidden("Box", go);
            // The name and text labels sit inside the box, and two portrait animators, left then
            // right, go with them.
            var dialoger = Add<Dialoger>(go, ("_interactIcon", Hidden("Icon", go)), ("_dialogBox", box),
                ("_nameText", Build("Name", box).AddComponent<TextMeshPro>()), ("_dialogText", Build("Text", box).AddComponent<TextMeshPro>()),
                ("_portraits", new[] { Build("Left", box).AddComponent<Animator>(), Build("Right", box).AddComponent<Animator>() }));
            // The range trigger is a child object, so tests send enter and exit messages to that
            // child and not to the NPC itself.
            var manager = Add<DialogManager>(go, ("_dialoger", dialoger), ("_dialogCollider", Add<DialogCollider>(Build("Range", go))),
                ("_dialogs", dialogs.ToList()));
            // Only top-level NPCs are activated here; an NPC under a parent becomes active with
            // that parent, as the moles' dialogs do.
            if (parent == null) go.SetActive(true);
            return manager;
        }

        static DialogCollider Range(DialogManager npc) => Get<DialogCollider>(npc, "_dialogCollider");
        static T Box<T>(DialogManager npc, string field) => Get<T>(Get<Dialoger>(npc, "_dialoger"), field);
        static string Shown(DialogManager npc) => Box<TMP_Text>(npc, "_dialogText").text;
        static bool BoxOpen(DialogManager npc) => Box<GameObject>(npc, "_dialogBox").activeSelf;
        static bool Prompt(DialogManager npc) => Box<GameObject>(npc, "_interactIcon").activeSelf;

        /// <summary>Both penguins walk up, Bread talks and the lines are read to the end, then they leave.</summary>
        List<string> Talk(DialogManager npc)
        {
            // Both penguins enter because, as the first test shows, the prompt needs both in
            // range; Bread starts the talk as player 0.
            var read = new List<string>();
            Enter(Range(npc), _bread);
            Enter(Range(npc), _fred);
            Press(0, "Interact");
            // Each pass records the current line, then submits as player 3. The cap of 9 stops a
            // dialog that never closes from looping forever.
            for (int i = 0; i < 9 && BoxOpen(npc); i++)
            {
                read.Add(Shown(npc));
                Press(3, "UISubmit");
            }
            // Both penguins leave so the next Talk starts from outside the range again.
            Exit(Range(npc), _bread);
            Exit(Range(npc), _fred);
            return read;
        }

        #region Dialogs, Missions
        [Fact]
        public void BothPenguinsInRangeTalkToAnNpcLineByLine()
        {
            World();
            // Two dialogs: the first conversation plays the first one and the next conversation
            // plays the second.
            DialogManager npc = Npc("Maggie", null, Lines("Hi", "Bye"), Lines("Again"));
            Loop.Step();

            // A ball entering the range does not count as a penguin toward the prompt.
            Enter(Range(npc), Grab("Ball"));
            Enter(Range(npc), _bread);
            // With only Bread in range no prompt shows; Fred's arrival makes it appear.
            Assert.False(Prompt(npc));
            Enter(Range(npc), _fred);
            Assert.True(Prompt(npc));

            Press(0, "Interact");
            Assert.Equal("Hi", Shown(npc));
            // Bread loses input while a line is on screen; after the last submit the box closes
            // and input returns.
            Assert.False(InputOn(_bread));
            Press(3, "UISubmit");
            Assert.Equal("Bye", Shown(npc));
            Press(3, "UISubmit");
            Assert.False(BoxOpen(npc));
            Assert.True(InputOn(_fred));

            // With Bread gone and only Fred left, the prompt stays, and Fred (player 1) can start
            // the second dialog.
            Exit(Range(npc), _bread);
            Assert.True(Prompt(npc));
            Press(1, "Interact");
            Assert.Equal("Again", Shown(npc));
            Press(3, "UISubmit");
            // Once both have left, the prompt hides.
            Exit(Range(npc), _fred);
            Assert.False(Prompt(npc));
            // ForceStartDialog(0) opens the first dialog with nobody in range.
            Add<DialogExternalFuctions>(npc.gameObject).ForceStartDialog(0);
            Assert.Equal("Hi", Shown(npc));
        }

        [Theory]
        [InlineData(true, "Done")]
        [InlineData(false, "Own", "Done")]
        public void ACompletedMissionDialogReplacesOrFollowsTheOwnOne(bool substitute, params string[] lines)
        {
            // With substitute true the mission lines replace the NPC's own ("Done"); with false
            // they follow them ("Own", "Done").
            World();
            DialogManager npc = Npc("Pol", null, Lines("Own"));
            // The mission dialog is added to the NPC's own list before the frame step, keyed on
            // Ball_Delivered.
            Get<List<NPCDialogMision>>(npc, "_misionDialogs").Add(new NPCDialogMision
                { SubstitudeNormalDialogs = substitute, Mision = DialogMision.Ball_Delivered, Dialogs = Lines("Done") });
            Loop.Step();

            // Before the mission is completed, only the NPC's own line is read.
            Assert.Equal(new[] { "Own" }, Talk(npc));
            Misions.MisionCompleted(DialogMision.Ball_Delivered);
            Assert.Equal(lines, Talk(npc));
        }

        [Fact]
        public void GrabsAndDeliveriesSetMissionFlagsThatTheSaveKeeps()
        {
            World();
            Grabbable ball = Grab("Ball"), jeff = Grab("Jeff");
            // The controller from World is destroyed and a frame passes, so a new one can be built
            // with the test's ball wired in.
            Object.Destroy(Misions.gameObject);
            Loop.Step();
            Add<DialogMisionController>(Build("Misions"), ("_ball", ball)).gameObject.SetActive(true);
            var completed = new List<DialogMision>();
            // Every completion raised by the new controller is collected in order for the check at
            // the end.
            Misions.OnMisionCompleted.AddListener(completed.Add);

            // Grabbing the controller's ball completes Ball_Grabbed at once, without a frame step.
            ball.Grab(_bread.transform);
            Assert.True(Misions.IsMisionCompleted(DialogMision.Ball_Grabbed));
            ball.ReleaseObjectNoForce();
            // Completing Jeff_Delivered adds it to the collected list, while uncompleting
            // Seal_Delivered raises no completion, so the list holds two entries.
            Misions.MisionCompleted(DialogMision.Jeff_Delivered);
            Misions.MisionUnCompleted(DialogMision.Seal_Delivered);
            Assert.Equal(new[] { DialogMision.Ball_Grabbed, DialogMision.Jeff_Delivered }, completed);
            SaveSystem.SaveGame();
            // The whole mission state is read back from the single key DialogMisions as one
            // DialogMision value.
            Assert.Equal(DialogMision.Jeff_Delivered, SaveSystem.LoadData<DialogMision>("DialogMisions"));

            Object.Destroy(Misions.gameObject);
            Loop.Step();
            // A fresh controller with Jeff wired in loads the saved state. Jeff_Delivered is
            // already completed there, and the test expects Jeff destroyed one frame later.
            Add<DialogMisionController>(Build("Misions"), ("_jeff", jeff)).gameObject.SetActive(true);
            SaveSystem.LoadGame();
            Loop.Step();
            // This uses Unity's overloaded ==, which is true for a destroyed object; Assert.Null
            // would see the managed reference and fail.
            Assert.True(jeff == null);
        }
        #endregion

        #region Moles, Christmas tree
        /// <summary>The moles' scene: the order controller, each mole with its dialog, and the finale.</summary>
        MoleOrderController Moles(params Music[] tracks)
        {
            // The finale holds the closing cinematic and its scenery, hidden until the last mole
            // is done.
            GameObject root = Build("Moles"), finale = Hidden("Finale", root);
            var cinematic = Add<MolesCinematic>(Build("Cinematic", finale), ("_interactIcon", Build("Icon", finale)), ("_scenary", Hidden("Scenary", finale)));
            // Mole i gets its own NPC whose only line is "Dig i" and the i-th music track. Its
            // base and final positions are both its own transform, so it does not move.
            MoleController[] moles = tracks.Select((track, i) =>
            {
                GameObject go = Build("Mole" + i, root);
                DialogManager npc = Npc("Dialog", go, Lines("Dig " + i));
                return Add<MoleController>(go, ("_dialogManager", npc), ("_spriteRenderer", go.AddComponent<SpriteRenderer>()),
                    ("_moleAnimator", go.AddComponent<Animator>()), ("_track", track), ("_basePosition", go.transform),
                    ("_finalPosition", go.transform), ("_particles", go.AddComponent<ParticleSystem>()), ("_dialog", npc.gameObject));
            }).ToArray();
            // The order controller is added to the root and the root is activated last, so every
            // mole and its dialog wake together.
            var order = Add<MoleOrderController>(root, ("_moles", moles), ("_cinematic", cinematic));
            root.SetActive(true);
            return order;
        }

        /// <summary>
        /// GetComponentInChildren(true) also searches inactive objects; it is needed because later
        /// moles' dialogs start inactive.
        /// </summary>
        static DialogManager Mole(MoleOrderController order, int i) => Get<MoleController[]>(order, "_moles")[i].GetComponentInChildren<DialogManager>(true);

        [Fact]
        public void MolesTalkedToInOrderUnlockTheirTracksAndTheLastRemix2()
        {
            World();
            MoleOrderController order = Moles(Music.Bits, Music.Remix1);
            Loop.Frames(2);
            // After two frames only the first mole is active; the second waits its turn.
            Assert.False(Mole(order, 1).gameObject.activeInHierarchy);

            Assert.Equal(new[] { "Dig 0" }, Talk(Mole(order, 0)));
            // Talking to mole 0 unlocks its track, Bits, and activates mole 1.
            Assert.True(Collectables.HasMusic(Music.Bits));
            Assert.True(Mole(order, 1).isActiveAndEnabled);
            // Talking to mole 0 again does not move the order; the save still records mole 1 as
            // current.
            Talk(Mole(order, 0));
            SaveSystem.SaveGame();
            Assert.Equal(1, SaveSystem.LoadData<int>("CurrentMole"));

            Talk(Mole(order, 1));
            // The last mole gives its own track plus Remix2, the AllMoles achievement and the
            // finale cinematic. HasMusic is asked about both tracks at once as combined flags.
            Assert.True(Collectables.HasMusic(Music.Remix1 | Music.Remix2));
            Assert.True(Collectables.HasAchievement(Achievements.AllMoles));
            Assert.True(Get<MolesCinematic>(order, "_cinematic").isActiveAndEnabled);
        }

        ChristmasTree Tree()
        {
            GameObject go = Build("Tree");
            var tree = Add<ChristmasTree>(go, ("_animator", go.AddComponent<Animator>()), ("_feedbackParticles", go.AddComponent<ParticleSystem>()),
                ("_skinsAppear", Hidden("Skins", go).AddComponent<ParticleSystem>()));
            go.SetActive(true);
            return tree;
        }

        /// <summary>
        /// The tree's progress is read from the animator's "State" parameter, which counts the
        /// presents delivered.
        /// </summary>
        static object State(ChristmasTree tree) => RenderingHost.GetParameter(tree.GetComponent<Animator>(), "State");

        static ChristmasPresent Present(int i)
        {
            Grabbable grab = Grab("ChristmasPresent");
            // The object's name becomes the save-key prefix, e.g. Present5 saves its position
            // under "Present5_Position".
            grab.gameObject.name = "Present" + i;
            grab.transform.position = new Vector3(i, 1, 0);
            return Add<ChristmasPresent>(grab.gameObject, ("_grabbable", grab));
        }

        [Fact]
        public void PresentsBroughtToTheTreeCountOnceAndSixUnlockTheChristmasSkin()
        {
            World();
            ChristmasTree tree = Tree();
            ChristmasPresent first = Present(0);
            // The same present entering three times counts once, and a ball counts not at all.
            for (int i = 0; i < 3; i++) Enter(tree, first);
            Enter(tree, Grab("Ball"));
            // Presents 1 to 4 bring the count to 5; the 1.1-second waits give the tree time before
            // its state and rewards are read.
            for (int i = 1; i < 5; i++) Enter(tree, Present(i));
            Loop.Seconds(1.1f);
            Assert.Equal(5, State(tree));
            Assert.False(Collectables.HasMultiplayerSkin(Skins.Christmas));
            // The sixth present unlocks the Christmas multiplayer skin.
            Enter(tree, Present(5));
            Loop.Seconds(1.1f);
            Assert.True(Collectables.HasMultiplayerSkin(Skins.Christmas));
            SaveSystem.SaveGame();
            Assert.Equal(new Vector3(5, 1, 0), SaveSystem.LoadData<Vector3>("Present5_Position"));

            // A fresh world with the same present names reloads the save: state 6 comes back and
            // Present0, already delivered, can no longer be grabbed. Present9 was never saved and
            // stays grabbable.
            Loop.Quit();
            World();
            tree = Tree();
            first = Present(0);
            Grabbable other = Present(9).GetComponent<Grabbable>();
            SaveSystem.LoadGame();
            Assert.Equal(6, State(tree));
            Assert.False(first.GetComponent<Grabbable>().Grab(_bread.transform));
            Assert.True(other.Grab(_bread.transform));

            // A present delivered after the last save is carried and counted again once that save loads.
            Enter(tree, other);
            // Loading resets the state to 6. Saving afterwards writes no key for Present9, which
            // can be grabbed and delivered again, giving 7.
            SaveSystem.LoadGame();
            SaveSystem.SaveGame();
            Assert.Equal(6, State(tree));
            Assert.False(SaveSystem.KeyExist("Present9_Position"));
            Assert.True(other.Grab(_bread.transform));
            Enter(tree, other);
            Assert.Equal(7, State(tree));
        }
        #endregion

        #region Halloween, Seasonal events
        /// <summary>
        /// Each cinematic gets a duration of 2, so the tests' 2.1-second waits outlast it.
        /// </summary>
        static PlayableDirector Director(GameObject go, string name) => Add<PlayableDirector>(Build(name, go), ("_duration", 2.0));
        static bool Playing(PlayableDirector director) => PlayablesHost.IsPlaying(director);
        /// <summary>
        /// Lists the events that the GameManager's PlayMaker FSM has received, in the host's record
        /// of them.
        /// </summary>
        static IReadOnlyList<string> Events() => PlayMakerHost.Received(GameManager.Instance.GetComponent<PlayMakerFSM>());

        /// <summary>The Halloween event's screen, with an ending for each named culprit.</summary>
        static HalloweenEventController Halloween(List<PlayableDirector> cinematics, params string[] culprits)
        {
            GameObject go = Build("Halloween");
            // The ending type is nested in the controller and fetched by reflection, so the
            // endings list is built as a List of that runtime type to fit the _endings field.
            Type type = typeof(HalloweenEventController).GetNestedType("EventEnding", (System.Reflection.BindingFlags)32);
            var endings = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (string culprit in culprits)
            {
                object ending = Activator.CreateInstance(type);
                type.GetField("Suspect").SetValue(ending, Enum.Parse<HalloweenEventController.Suspects>(culprit));
                cinematics.Add(Director(go, culprit));
                type.GetField("Cinematic").SetValue(ending, cinematics.Last());
                type.GetField("CameraFollowPoint").SetValue(ending, go.transform);
                endings.Add(ending);
            }
            // Besides the endings, the controller gets an intro cinematic, a cinematic for when
            // all suspects have talked, and a background FMOD parameter trigger, all on one
            // object.
            var controller = Add<HalloweenEventController>(go, ("_initialCinematic", Director(go, "Intro")), ("_initialCinematicCameraFollowPoint", go.transform),
                ("_allSuspectsTalkedCinematic", Director(go, "AllSuspects")), ("_allSuspectsTalkedCinematicCameraFollowPoint", go.transform),
                ("_endings", endings), ("_backgroundSfx", go.AddComponent<StudioGlobalParameterTrigger>()));
            go.SetActive(true);
            return controller;
        }

        [Theory]
        [InlineData("Greg", 1)]
        [InlineData("Jeff", 0)]
        [InlineData("Bob", -1)]
        public void TheHalloweenMysteryEndsOnTheNamedCulpritAndGivesTheDetectiveSkins(string culprit, int ending)
        {
            // The culprits are Jeff then Greg, so Jeff is ending 0, Greg is ending 1, and Bob, who
            // has no ending, is -1.
            World();
            GameObject door = Build("Entrance");
            // The penguins stand at the origin, inside the entrance's range of 2, so Bread's
            // Interact reaches it.
            Add<HalloweenEventEntrance>(door, ("_range", 2f), ("_interactIcon", Build("Icon", door)));
            door.SetActive(true);
            Loop.Step();
            Press(0, "Interact");
            Assert.Contains("Halloween", Events());

            var cinematics = new List<PlayableDirector>();
            // Two frames let the controller start before the intro is checked.
            HalloweenEventController mystery = Halloween(cinematics, "Jeff", "Greg");
            Loop.Frames(2);
            // When the event starts, the intro plays, the background parameter is pushed to 1 and
            // Fred wears the Detective skin.
            Assert.True(Playing(Get<PlayableDirector>(mystery, "_initialCinematic")));
            Assert.Equal(1f, FmodHost.Pushed(mystery.GetComponent<StudioGlobalParameterTrigger>()));
            Assert.True(_fred.Penguin.GetComponentInChildren<SkinController>().IsSkinEquiped(Skins.Detective));
            // Bread's input is off for the intro and returns once its 2 seconds have passed.
            Assert.False(InputOn(_bread));
            Loop.Seconds(2.1f);
            Assert.True(InputOn(_bread));

            PlayableDirector allTalked = Get<PlayableDirector>(mystery, "_allSuspectsTalkedCinematic");
            // Jeff is named twice, so only four distinct suspects have talked and the all-talked
            // cinematic stays idle; Charlie is the fifth and starts it.
            foreach (string suspect in new[] { "Jeff", "Bob", "Pol", "Maggie", "Jeff" }) mystery.TalkWithCharacter(suspect);
            Assert.False(Playing(allTalked));
            mystery.TalkWithCharacter("Charlie");
            Assert.True(Playing(allTalked));

            mystery.PlayEndingCinematic(culprit);
            // Only the named culprit's cinematic plays; for Bob both entries are false.
            Assert.Equal(new[] { ending == 0, ending == 1 }, cinematics.Select(Playing));
            Loop.Seconds(2.1f);
            // The "Game" event is sent after an ending, and only when the culprit has one.
            Assert.Equal(ending >= 0, Events().Contains("Game"));
            Object.Destroy(mystery.gameObject);
            Loop.Step();
            // Destroying the controller leaves the Detective and Halloween bits in the saved
            // skins; the mask ignores any other skins stored there.
            Assert.Equal(Skins.Detective | Skins.Halloween, SaveSystem.LoadData<Skins>("MultiSkinsCollected") & (Skins.Detective | Skins.Halloween));
        }

        [Theory]
        [InlineData(0, SeasonalEvent.Christmas)]
        [InlineData(1, SeasonalEvent.Christmas)]
        [InlineData(2, SeasonalEvent.None)]
        public void TheSeasonalEventIsTheOneWhoseWindowHoldsToday(int window, SeasonalEvent expected)
        {
            // 0: a window across the new year that holds today; 1: one inside today's month;
            // 2: one inside the month on the other side of the new year from today.
            DateTime today = DateTime.Today;
            // The month on the far side of the new year: January when today is July to December,
            // December when today is January to June. Window 2 spans days 1 to 28 of that month,
            // so it never holds today.
            int other = today.Month >= 7 ? 1 : 12;
            (Vector2Int start, Vector2Int finish) = window switch
            {
                0 when today.Month == 1 => (new Vector2Int(1, 12), new Vector2Int(today.Day, 1)),
                0 => (new Vector2Int(1, today.Month), new Vector2Int(1, 1)),
                1 => (new Vector2Int(1, today.Month), new Vector2Int(today.Day, today.Month)),
                _ => (new Vector2Int(1, other), new Vector2Int(28, other)),
            };
            // Vectors are (day, month). Example for 15 March: window 0 runs from 1 March to 1
            // January, across the new year, and window 1 from 1 March to 15 March. In January,
            // window 0 runs from 1 December to today.
            var events = new List<EventInfo> { new EventInfo { StartDate = start, FinishDate = finish, EventName = SeasonalEvent.Christmas } };
            // CurrentEvent is read straight after activation, with no frame step.
            Add<SeasonalEvents>(Build("Seasonal"), ("_events", events)).gameObject.SetActive(true);
            Assert.Equal(expected, SeasonalEvents.Instance.CurrentEvent);
        }
        #endregion

        #region Painter, Journal
        [Fact]
        public void TheCanvasBroughtToThePainterCompletesItsMissionAndOpensTheGallery()
        {
            World();
            // The third sprite is the easel's no-painting image; the first two are the paintings.
            Sprite[] sprites = { new Sprite(), new Sprite(), new Sprite() };
            // The previewer template sits under the inactive prefab root and is the one
            // PaintFanArt instantiates.
            GameObject prefab = Build("Previewer", _prefabs), easel = Build("Easel");
            var previewer = Add<PaintingPreviewer>(prefab, ("_spriteRenderer", prefab.AddComponent<SpriteRenderer>()), ("_textMeshPro", prefab.AddComponent<TextMeshPro>()),
                ("_transitionTime", 0.2f), ("_paintings", new List<Painting> { new Painting { sprite = sprites[0], Author = "Ana" }, new Painting { sprite = sprites[1], Author = "Bo" } }));
            // The easel has a range of 2, so the penguins at the origin are inside it.
            Add<PaintFanArt>(easel, ("_paintingSprite", easel.AddComponent<SpriteRenderer>()), ("_paintings", sprites.Take(2).ToArray()), ("_paintingPrefab", previewer),
                ("_range", 2f), ("_interactIcon", Hidden("Icon", easel)), ("_noPainting", sprites[2]));
            easel.SetActive(true);
            // The painter's NPC has no dialogs of its own; only the mission dialog is shown.
            DialogManager npc = Npc("Painter", null);
            GameObject go = npc.gameObject;
            var painter = Add<PainterCanvasReceiber>(go, ("_canvas", Hidden("Canvas", go)), ("_paintingPreview", Build("Preview", _prefabs)),
                ("_painterAnimator", go.AddComponent<Animator>()), ("_misionDialog", Lines("A canvas!")), ("_dialogManager", npc),
                ("_dialoger", npc.GetComponent<Dialoger>()), ("_cameraFollowPoint", go.transform), ("_achievement", Achievements.Mision3));
            // Before a canvas is delivered, Interact opens no previewer and the easel shows the
            // no-painting sprite.
            Press(0, "Interact");
            Assert.Null(Object.FindObjectOfType<PaintingPreviewer>());
            Assert.Equal(sprites[2], easel.GetComponent<SpriteRenderer>().sprite);

            Grabbable canvas = Grab("Canvas");
            canvas.Grab(_bread.transform);
            // The carried canvas enters the painter's trigger. One frame later the painter shows
            // its canvas and starts the mission line.
            Enter(painter, canvas);
            Loop.Step();
            Assert.True(Get<GameObject>(painter, "_canvas").activeSelf);
            Assert.Equal("A canvas!", Shown(npc));
            // Submitting the line moves the painter's animator to Painter_Paint.
            Press(3, "UISubmit");
            Assert.True(go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Painter_Paint"));
            // SpawnCanvas is called directly here; after a frame the mission is complete and the
            // Mision3 achievement is awarded.
            painter.SpawnCanvas();
            Loop.Step();
            Assert.True(Misions.IsMisionCompleted(DialogMision.Canvas_Delivered));
            Assert.True(Collectables.HasAchievement(Achievements.Mision3));

            // Interact now opens a previewer showing the first painting's author.
            Press(0, "Interact");
            PaintingPreviewer shown = Object.FindObjectOfType<PaintingPreviewer>();
            Assert.Equal("Ana", shown.GetComponent<TextMeshPro>().text);
            // Paging right waits out the 0.2-second transition, so the second painting's author
            // shows.
            Press(3, "UIPageRight");
            Loop.Seconds(0.5f);
            Assert.Equal("Bo", shown.GetComponent<TextMeshPro>().text);
            // Closing the previewer leaves the last selected painting on the easel, and its index,
            // 1, is saved.
            Object.Destroy(shown.gameObject);
            Loop.Frames(2);
            Assert.Equal(sprites[1], easel.GetComponent<SpriteRenderer>().sprite);
            SaveSystem.SaveGame();
            Assert.Equal(1, SaveSystem.LoadData<int>("CurrentPaintingSelected"));
        }

        [Fact]
        public void TheJournalOpensAtTheCameraWhileAPenguinIsInItsRange()
        {
            World();
            GameObject go = Build("Journal");
            // The entry template is kept under the prefab root; Find("Entry(Clone)") reveals
            // whether an instance was spawned.
            var journal = Add<Journal>(go, ("_interactSprite", Hidden("Prompt", go)), ("_journalEntry", Build("Entry", _prefabs)), ("_interactRange", 2f));
            go.SetActive(true);
            CameraController.Instance.transform.position = new Vector3(4, 5, -10);
            Loop.Step();

            // With nobody in range, Interact spawns nothing.
            Press(0, "Interact");
            Assert.Null(GameObject.Find("Entry(Clone)"));
            // Bread stays after Fred leaves, and one penguin in range is enough for the prompt and
            // the journal.
            Enter(journal, _bread);
            Enter(journal, _fred);
            Exit(journal, _fred);
            Assert.True(Get<GameObject>(journal, "_interactSprite").activeSelf);
            Press(0, "Interact");
            // The entry opens at the camera's x and y with z 0.
            Assert.Equal(new Vector3(4, 5, 0), GameObject.Find("Entry(Clone)").transform.position);
        }
        #endregion

        #region Background NPCs, Environment effects
        [Fact]
        public void TheLaundryFollowsTheWind()
        {
            World();
            // The wind waits 1 second, then blows for 1 second.
            Build("Timer").AddComponent<GlobalTimer>().gameObject.SetActive(true);
            GameObject wind = Build("Wind"), go = Build("Laundry");
            Add<WindController>(wind, ("_particleSystem", Build("Particles", wind)), ("_windSound", wind.AddComponent<StudioEventEmitter>()),
                ("_windWaitTime", 1f), ("_windActiveTime", 1f));
            wind.SetActive(true);
            SpriteRenderer flying = go.AddComponent<SpriteRenderer>(), hanging = Build("Hanging", go).AddComponent<SpriteRenderer>();
            Add<NPC_Laundry>(go, ("_animatedCloth", new[] { flying }), ("_staticCloth", new[] { hanging }),
                ("_pickCloth", Director(go, "Pick")), ("_hangCloth", Director(go, "Hang")));
            go.SetActive(true);

            Loop.Step();
            // Before the wind blows, the flying cloth is hidden.
            Assert.False(flying.enabled);
            Loop.Seconds(1.1f);
            // After 1.1 seconds the wind is blowing: the flying cloth shows and the hanging cloth
            // hides.
            Assert.Equal((true, false), (flying.enabled, hanging.enabled));
            Loop.Seconds(1f);
            // When the wind stops, the flying cloth hides and the hang director plays.
            Assert.False(flying.enabled);
            Assert.True(Playing(Get<PlayableDirector>(go.GetComponent<NPC_Laundry>(), "_hangCloth")));
        }

        [Fact]
        public void BackgroundNpcsAnimateOnlyWhileVisible()
        {
            World();
            GameObject npc = Build("Npc"), hat = Build("Hat", npc), miner = Build("Miner");
            var renderers = new[] { npc.AddComponent<SpriteRenderer>(), miner.AddComponent<SpriteRenderer>() };
            // The optimizer hides the hat along with the NPC's animation when it goes off screen.
            Add<NPCOptimizer>(npc, ("disableObject", new[] { hat }));
            Add<RandomCycleOffset>(miner, ("_parameterName", "Cycle"), ("_minValue", 0.2f), ("_maxValue", 0.4f));
            var rotator = miner.AddComponent<RotatorioVisible>();
            Animator[] animators = { npc.AddComponent<Animator>(), miner.AddComponent<Animator>() };
            npc.SetActive(true);
            miner.SetActive(true);
            Loop.Step();
            // RandomCycleOffset sets the miner's "Cycle" parameter within its 0.2 to 0.4 bounds.
            Assert.InRange((float)RenderingHost.GetParameter(animators[1], "Cycle"), 0.2f, 0.4f);
            Assert.True(rotator.IsVisible);

            // Off first, then on, because both renderers start visible.
            foreach (bool visible in new[] { false, true })
            {
                foreach (SpriteRenderer r in renderers) RenderingHost.SetVisible(r, visible);
                // The animators, the hat and the rotator's flag all follow the renderers'
                // visibility.
                Assert.True(animators.All(a => a.enabled == visible) && hat.activeSelf == visible && rotator.IsVisible == visible);
            }
        }

        [Fact]
        public void SnowFollowsTheLessSnowFlakesOption()
        {
            World();
            GameObject snow = Build("Snow"), flakes = Hidden("Flakes", snow);
            Add<SnowParticleReducer>(snow, ("_particles", new[] { flakes }));
            snow.SetActive(true);
            Loop.Step();
            // The flakes start hidden but are active after a frame while the snow option allows
            // them.
            Assert.True(flakes.activeSelf);

            // With the option off, the flakes hide once the game is unpaused.
            OptionsManager.Instance.SetSnowParticles(false);
            Pause.Instance.SetPause(false);
            Assert.False(flakes.activeSelf);
        }

        [Fact]
        public void AHouseLightFadesInAndItsIntensityIsSavedUnderItsHouse()
        {
            World();
            // The parent's name forms the save key, here "Igloo3_LightIntensity".
            GameObject light = Build("Light", Build("Igloo3"));
            var point = light.AddComponent<Light2D>();
            // The starting intensity of 2 is the level the fade works toward and the value saved.
            point.intensity = 2f;
            var lamp = Add<PenguinLight>(light, ("_pointLight", point));
            light.transform.parent.gameObject.SetActive(true);

            lamp.ChangeLightIntensity(true);
            Loop.Seconds(0.5f);
            // Half a second into the fade-in, the intensity is near half of 2, within 0.8 to 1.2.
            Assert.InRange(point.intensity, 0.8f, 1.2f);
            Loop.Seconds(0.6f);
            SaveSystem.SaveGame();
            Assert.Equal(2f, SaveSystem.LoadData<float>("Igloo3_LightIntensity"));
            // After fading out, loading restores the saved intensity of 2.
            lamp.ChangeLightIntensity(false);
            Loop.Seconds(1.1f);
            SaveSystem.LoadGame();
            Assert.Equal(2f, point.intensity);
        }

        [Fact]
        public void EnteringAHouseFadesItsInteriorIn()
        {
            World();
            GameObject house = Build("House");
            var walls = Build("Walls", house).AddComponent<Tilemap>();
            var wallCollider = walls.gameObject.AddComponent<TilemapCollider2D>();
            SpriteRenderer outside = Build("Roof", house).AddComponent<SpriteRenderer>(), inside = Build("Room", house).AddComponent<SpriteRenderer>();
            // The Roof renderer goes to _insideHouseRenderer and the Room to
            // _outsideHouseRenderer; the assertions follow the objects as passed.
            Add<InteriorHouseFade>(house, ("_tileMaps", new[] { walls }), ("_insideHouseRenderer", new[] { outside }),
                ("_outsideHouseRenderer", new[] { inside }), ("_fadeTime", 0.5f));
            house.SetActive(true);
            Loop.Step();

            Enter(house.transform, _bread);
            Enter(house.transform, _fred);
            Loop.Seconds(0.6f);
            // With both penguins inside and the 0.5-second fade done, the walls and roof are
            // clear, the room is opaque and the wall collider is off.
            Assert.Equal((0f, 0f, 1f, false), (walls.color.a, outside.color.a, inside.color.a, wallCollider.enabled));
            // One penguin leaving undoes it all: walls and roof opaque, room clear, collider back
            // on.
            Exit(house.transform, _bread);
            Loop.Seconds(0.6f);
            Assert.Equal((1f, 1f, 0f, true), (walls.color.a, outside.color.a, inside.color.a, wallCollider.enabled));
        }
        #endregion

        #region Camera aids, Arrow, Tutorial signs, DLC object zone
        [Fact]
        public void AnOffScreenTargetGetsAMarkerAtTheScreenEdgeAndTheCameraXIsPinned()
        {
            World();
            GameObject go = Build("Indicator");
            go.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
            Transform target = Build("Jeff").transform;
            RectTransform marker = Build("Marker", go).AddComponent<RectTransform>();
            Add<OutsideCameraIndicator>(go, ("_indicatorPrefab", marker), ("_scale", 2f), ("_target", target), ("_edgeOffset", 10f), ("_maxDistance", 50f));
            go.SetActive(true);
            Loop.Step();
            // A target in view gets no marker.
            Assert.False(marker.gameObject.activeSelf);

            // 40 units below the camera is off screen but within the maximum distance of 50, so
            // the marker shows. Its y of 10 equals the edge offset from the bottom.
            target.position = new Vector3(0, -40, 0);
            Loop.Step();
            Assert.True(marker.gameObject.activeSelf);
            Assert.Equal(new Vector3(960, 10, 0), marker.position);

            GameObject vcam = Build("VirtualCamera");
            vcam.AddComponent<CinemachineVirtualCameraBase>();
            LockCameraX lockX = Add<LockCameraX>(vcam, ("m_XPosition", 3f));
            vcam.SetActive(true);
            var state = new CameraState { RawPosition = new Vector3(7, 1, -10) };
            // In the Body stage the x is replaced by 3 while y and z stay; in the Aim stage the
            // position is unchanged.
            Assert.Equal(new Vector3(3, 1, -10), CinemachineHost.PostPipelineStage(lockX, CinemachineCore.Stage.Body, state).RawPosition);
            Assert.Equal(state.RawPosition, CinemachineHost.PostPipelineStage(lockX, CinemachineCore.Stage.Aim, state).RawPosition);
        }

        [Fact]
        public void TheArrowSitsOnTheSelectedButton()
        {
            World();
            GameObject menu = Build("Menu"), play = Build("Play", menu), quit = Build("Quit", menu);
            EventSystem events = Build("Events", menu).AddComponent<EventSystem>();
            Transform playMark = Build("Mark", play).transform, quitMark = Build("Mark", quit).transform;
            playMark.position = new Vector3(1, 2, 0);
            quitMark.position = new Vector3(1, -2, 0);
            // The quit mark's x scale of 2 is copied by the arrow once that button is selected.
            quitMark.localScale = new Vector3(2, 1, 1);
            Add<UIController>(menu, ("_eventSystem", events), ("_firstSelected", play), ("_state", GameStates.MainMenu));
            Transform arrow = Add<ArrowController>(Build("Arrow", menu), ("_controller", menu.GetComponent<UIController>()), ("events", events)).transform;
            menu.SetActive(true);
            Loop.Step();
            // After one frame, the arrow sits on the first selected button's mark.
            Assert.Equal(playMark.position, arrow.position);

            events.SetSelectedGameObject(quit);
            Loop.Step();
            Assert.Equal((quitMark.position, 2f), (arrow.position, arrow.localScale.x));
        }

        [Fact]
        public void ATutorialSignFadesOutAndGoes()
        {
            World();
            SpriteRenderer sign = Build("Sign").AddComponent<SpriteRenderer>();
            sign.gameObject.SetActive(true);
            TutorialManager trigger = Add<TutorialManager>(Build("Trigger"), ("spriteRenderer", sign));
            trigger.gameObject.SetActive(true);

            // Bread alone starts the fade; half a second later the alpha is about halfway.
            Enter(trigger, _bread);
            Loop.Seconds(0.5f);
            Enter(trigger, _fred);
            Assert.InRange(sign.color.a, 0.45f, 0.55f);
            Loop.Seconds(0.6f);
            // After a further 0.6 seconds the sign and the trigger are both destroyed, which
            // Unity's == reports as null.
            Assert.True(sign == null && trigger == null);
        }

        [Fact]
        public void TheDlcZoneDropsAHeldObjectForGood()
        {
            World();
            GameObject zone = Build("Zone");
            zone.AddComponent<DLCObjectZone>();
            zone.SetActive(true);
            Grabbable jeff = Grab("Jeff");
            jeff.Grab(_bread.transform);

            // Entering the zone releases the held object and unparents it, and Fred can no longer
            // grab it.
            Enter(zone.transform, jeff);
            Assert.False(jeff.Grabbed);
            Assert.Null(jeff.transform.parent);
            Assert.False(jeff.Grab(_fred.transform));
        }
        #endregion
    }
}
