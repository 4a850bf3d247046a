/*
 * Checks penguin actions and level mechanics on an engine harness. Helpers build scene objects by
 * name, inject private fields through reflection and stub ray casts. Each test then drives the
 * frame loop with Loop and reads the results back from the PlayMaker, rendering, FMOD and Rewired
 * hosts. Penguins() must run before any test touches _bread or _fred, because it boots the engine
 * and makes the two controllers each other's companion. World() supplies the camera,
 * notifications, missions and collectables data that the mission and achievement checks read.
 * Every builder sets fields before it activates an object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _Scripts.Enums;
using Assets._Scripts.InteractiveRope;
using EVVONEX.Effects;
using EVVONEX.Effects.Audio;
using FMODUnity;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityHost;
using Xunit;

namespace Game.Tests;

/// <summary>Penguins and world mechanics. A penguin's FSM graph is scene data: a test plays its part,
/// reading the events the actions send it and moving the controller to the state the graph would.</summary>
public class MechanicsTests : EngineTest
{
    /// <summary>
    /// Layer index of the ground. Floor's ray cast stub answers only masks that contain bit 8, that
    /// is 1 &lt;&lt; 8 = 256. The penguins' and step detector's masks are built from the same
    /// constant, so they match.
    /// </summary>
    const int GROUND = 8;
    /// <summary>
    /// Filled by Penguins(). Tests that never call it must not touch these fields.
    /// </summary>
    PenguinActionsController _bread, _fred;

    /// <summary>
    /// Walks from the runtime type up through every base type. DeclaredOnly makes each level search
    /// only its own fields, so a private field declared on a base class is still found. The first
    /// match wins, which means a derived field with the same name shadows the base one. If no level
    /// has the field, it throws MissingFieldException, so a renamed field fails the test rather
    /// than being skipped.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } f)
            {
                f.SetValue(target, value);
                return;
            }
        throw new MissingFieldException(field);
    }

    /// <summary>
    /// Creates the action, sets _type to the given enum value, then applies the extra pairs in
    /// order. A later pair naming the same field overwrites an earlier one.
    /// </summary>
    static PenguinAction Asset<T>(PenguinActions type, params (string field, object value)[] fields) where T : PenguinAction, new()
    {
        var action = new T();
        Set(action, "_type", type);
        foreach (var (field, value) in fields) Set(action, field, value);
        return action;
    }

    /// <summary>
    /// Variation defaults to None. Only the step-sound test passes Terrain.
    /// </summary>
    static AudioObject Sound(string path, SoundVariations variation = SoundVariations.None) =>
        new AudioObject { EventReference = FmodHost.Event(path), Variation = variation };

    /// <summary>Both penguins as a level holds them (Fred 10 to the right): body, rope joint, FSM, animator,
    /// audio, input, handle and each its own action assets; each the other's companion.</summary>
    void Penguins()
    {
        Boot();
        _bread = Penguin<Bread>(0);
        _fred = Penguin<Fred>(1);
        // Bread stays at the origin. Fred sits 10 units to the right, so a position check at x ==
        // 0 tells Bread's objects from Fred's.
        At(_fred, 10f, 0f);
        // Companions are set only after both controllers exist, because each needs the other.
        Set(_bread, "_companion", _fred);
        Set(_fred, "_companion", _bread);
        _bread.gameObject.SetActive(true);
        _fred.gameObject.SetActive(true);
        // One step after activation gives the new components a frame before any test acts.
        Loop.Step();
    }

    /// <summary>
    /// Builds one penguin, left inactive for Penguins() to activate. The rope joint starts at
    /// distance 4, and tests assert that actions restore this length. The Fall slot is filled with
    /// a FallHardAction. The id goes to the input controller: 0 for Bread and 1 for Fred, the same
    /// player indices that Press and RewiredHost.SetAction use. The handle T receives the
    /// controller, the input controller and an AudioPlayer on a child object. The return value is
    /// the controller, not the handle.
    /// </summary>
    static PenguinActionsController Penguin<T>(int id) where T : PenguinHandle
    {
        // The confetti object is built under a "Prefabs" parent and handed to IdleAction as
        // _confettiParticles.
        GameObject go = Build(typeof(T).Name), confetti = Build("Confetti", Build("Prefabs"));
        go.layer = 9;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        Add<DistanceJoint2D>(go, ("_distance", 4f));
        go.AddComponent<PlayMakerFSM>();
        confetti.AddComponent<ParticleSystem>();
        PenguinAction[] actions =
        {
            Asset<IdleAction>(PenguinActions.Idle, ("_confettiParticles", confetti), ("_jankenpon", Sound("event:/Jankenpon"))),
            Asset<JumpAction>(PenguinActions.Jump, ("_jumpForce", 10f)), Asset<FallHardAction>(PenguinActions.Fall),
            Asset<LandHardAction>(PenguinActions.LandHard), Asset<AnchorAction>(PenguinActions.Anchor),
            Asset<PullingRopeJeffAction>(PenguinActions.PullRope), Asset<GrabbedAction>(PenguinActions.Grabbed),
        };
        // The ground mask comes from GROUND, so the controller's ground checks are answered by the
        // Floor stub.
        var penguin = Add<PenguinActionsController>(go, ("_actions", actions), ("_animator", go.AddComponent<Animator>()), ("_groundLayer", (LayerMask)(1 << GROUND)));
        Add<T>(go, ("_penguin", penguin), ("_input", Add<PenguinInputController>(go, ("_penguinID", id), ("_penguin", penguin))),
            ("_audioPlayer", Build("Audio", go).AddComponent<AudioPlayer>()));
        return penguin;
    }

    /// <summary>The ground as the physics world answers a ray cast down on its layer: flat at y = 0.</summary>
    static void Floor(string tag = "Untagged")
    {
        GameObject go = Build("Floor");
        go.tag = tag;
        var box = go.AddComponent<BoxCollider2D>();
        // Returns a hit only when four things hold: the mask includes the ground bit, the cast
        // points down, the origin is at or above y = 0, and the origin is within length of it. The
        // hit carries this collider, the point straight below at y = 0 and distance o.y. Example:
        // origin (3, 0.5) with length 1 gives ((3, 0), 0.5); origin y = 2 with length 1 gives
        // null. Each call replaces the previous stub, so the latest Floor's collider and tag
        // answer every later cast.
        PhysicsHost.Raycast = (o, d, length, mask) => (mask & 1 << GROUND) != 0 && d.y < 0 && o.y >= 0 && o.y <= length ? (box, new Vector2(o.x, 0f), o.y) : null;
    }

    /// <summary>
    /// Events the PlayMaker host recorded for this penguin's FSM, in order. Tests compare whole
    /// lists, so order and repeats both matter.
    /// </summary>
    static IReadOnlyList<string> Sent(Component penguin) => PlayMakerHost.Received(penguin.GetComponent<PlayMakerFSM>());
    /// <summary>
    /// Returns the animator parameter boxed. The rope test expects null for a parameter that was
    /// never set.
    /// </summary>
    static object Param(Component c, string name) => RenderingHost.GetParameter(c.GetComponent<Animator>(), name);
    /// <summary>
    /// Layer 1 carries the emote hands and the timer. Layer 0 carries the body states.
    /// </summary>
    static bool Plays(GameObject go, string state, int layer = 0) => go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(layer).IsName(state);
    static bool Plays(Component c, string state, int layer = 0) => Plays(c.gameObject, state, layer);
    static bool InputOn(Component penguin) => penguin.GetComponent<PenguinInputController>().enabled;
    static bool Has(Achievements achievement) => CollectablesManager.Instance.HasAchievement(achievement);
    static void At(Component c, float x, float y) => c.transform.position = new Vector3(x, y, 0f);
    /// <summary>
    /// Calls OnTriggerEnter2D directly through SendMessage instead of relying on physics contacts.
    /// The other object needs a Collider2D, or GetComponent hands null to the handler.
    /// </summary>
    static void Enter(Component trigger, GameObject other) => trigger.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());

    /// <summary>
    /// Holds the action for exactly one step, then releases it for one more. A press check
    /// therefore sees a single press, and the action is back at 0 when the helper returns.
    /// </summary>
    static void Press(int player, string action)
    {
        RewiredHost.SetAction(player, action, 1f);
        Loop.Step();
        RewiredHost.SetAction(player, action, 0f);
        Loop.Step();
    }

    /// <summary>
    /// Gives the object the GRABS layer plus a collider, body and Grabbable. The caller picks the
    /// tag; the zones in these tests receive objects tagged Jeff, Ball and Seal.
    /// </summary>
    static GameObject Grab(string name, string tag, GameObject parent = null)
    {
        GameObject go = Build(name, parent);
        go.layer = LayerUtils.GRABS;
        go.tag = tag;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<Grabbable>();
        return go;
    }

    /// <summary>The level's camera, notifications and missions, with notification data for every
    /// achievement and skin, as the scene sets them.</summary>
    static DialogMisionController World(params (string field, object value)[] missionFields)
    {
        GameObject camera = Build("Camera"), note = Build("Notification", Build("Prefabs"));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        Add<Notification>(note, ("_title", note.AddComponent<LocalizeStringEvent>()), ("_subTitle", note.AddComponent<LocalizeStringEvent>()),
            ("_sprite", note.AddComponent<SpriteRenderer>()), ("_spritebg", note.AddComponent<SpriteRenderer>()), ("_emitter", note.AddComponent<StudioEventEmitter>()));
        GameObject notifications = Add<NotificationManager>(Build("Notifications"), ("_notificationPrefab", note.GetComponent<Notification>())).gameObject;
        var missions = Add<DialogMisionController>(Build("Missions"), missionFields);
        // Camera, notifications and missions are activated only after all their fields are
        // injected.
        foreach (GameObject go in new[] { camera, notifications, missions.gameObject }) go.SetActive(true);
        CollectablesManager collectables = CollectablesManager.Instance;
        // One entry per enum value, each with empty NotificationData. This covers every
        // achievement the tests award: PlayRPS, Mision3, Mision4 and Ball5Times.
        collectables._achievementsNotifications = Enum.GetValues<Achievements>().Select(a => new AchievementNotification { Achievement = a, Data = new NotificationData() }).ToList();
        // Same for skins: one SkinNotification per Skins value.
        collectables._skinsNotifications = Enum.GetValues<Skins>().Select(s => new SkinNotification { Skin = s, Data = new NotificationData() }).ToList();
        return missions;
    }

    [Fact]
    public void AnchorSnapsToTheGroundAndHoldsThePenguinUntilItLeaves()
    {
        Penguins();
        Floor();
        // Starts Bread 0.3 above the stubbed floor. The joint is shortened to 2 so the test can
        // show that anchoring restores it to 4.
        At(_bread, 0f, 0.3f);
        _bread.DistanceJoint2D.distance = 2f;
        // Move is held right the whole time. Zero x velocity while anchored shows the anchor
        // overrides input, and 5 after returning to Idle shows input works again.
        RewiredHost.SetAction(0, "Move", 1f);
        _bread.ChangeState(PenguinActions.Anchor);
        Loop.Step();
        Assert.True(Plays(_bread, "Anchor"));
        Assert.Equal(0.576237f, _bread.transform.position.y, 4);
        Assert.Equal(4f, _bread.DistanceJoint2D.distance);
        Assert.Equal(0f, _bread.Rb.velocity.x);
        // While anchored, a jump press only sends Jump. The test owns FSM transitions and leaves
        // Bread in Anchor here.
        Press(0, "Jump");
        Assert.Equal(new[] { "Jump" }, Sent(_bread));

        _bread.ChangeState(PenguinActions.Idle);
        Loop.Step();
        Assert.Equal(5f, _bread.Rb.velocity.x);
    }

    [Fact]
    public void JumpLaunchesOnceAndSendsFallPastThePeak()
    {
        Penguins();
        // The press itself only sends Jump. The launch to (0, 10) comes from _jumpForce 10 when
        // the test moves the FSM into Jump.
        Press(0, "Jump");
        Assert.Equal(new[] { "Jump" }, Sent(_bread));
        _bread.ChangeState(PenguinActions.Jump);
        Assert.Equal(new Vector2(0f, 10f), _bread.Rb.velocity);
        // A second Jump() call and a step at y = 2 add no event, so the launch happens once.
        _bread.Jump();
        At(_bread, 0f, 2f);
        Loop.Step();
        Assert.Equal(new[] { "Jump" }, Sent(_bread));

        // Moving from y = 2 down to 1.9 is the first downward step, and that is what sends Fall.
        At(_bread, 0f, 1.9f);
        Loop.Step();
        Assert.Equal(new[] { "Jump", "Fall" }, Sent(_bread));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HardFallLandsOnTheGroundAndJumpsOnlyWithInfiniteJumps(bool infiniteJumps)
    {
        Penguins();
        // Toggles InfiniteJumps before the fall. A Jump() call during the hard fall sends Jump
        // only when the flag is on.
        AssistModeManager.Instance.InfiniteJumps = infiniteJumps;
        At(_bread, 0f, 5f);
        _bread.ChangeState(PenguinActions.Fall);
        Loop.Step();
        _bread.Jump();
        Assert.Equal(infiniteJumps ? new[] { "Jump" } : new string[0], Sent(_bread));

        // Installs the floor only now, so the fall starts with nothing below. At y = 0 the stub
        // hits at distance 0, and the last event becomes LandHard.
        Floor();
        At(_bread, 0f, 0f);
        Loop.Step();
        Assert.Equal("LandHard", Sent(_bread).Last());
        _bread.ChangeState(PenguinActions.LandHard);
        Assert.True(Plays(_bread, "LandHard"));
    }

    [Fact]
    public void GrabbedHoldsThePenguinAndShowsTheCompanionCarrying()
    {
        Penguins();
        // Move is held right, yet Bread's x velocity stays 0 while grabbed.
        RewiredHost.SetAction(0, "Move", 1f);
        _bread.ChangeState(PenguinActions.Grabbed);
        Loop.Step();
        Assert.Equal(0f, _bread.Rb.velocity.x);
        // While Bread is grabbed, Fred's IdleState and WalkState both read 4. Leaving Grabbed
        // resets them to 0.
        Assert.Equal((4, 4), (Param(_fred, "IdleState"), Param(_fred, "WalkState")));

        // A mirrored scale is set while grabbed; leaving the state restores Vector3.one.
        _bread.transform.localScale = new Vector3(-1f, 1f, 1f);
        _bread.ChangeState(PenguinActions.Idle);
        Assert.Equal(Vector3.one, _bread.transform.localScale);
        Assert.Equal((0, 0), (Param(_fred, "IdleState"), Param(_fred, "WalkState")));
        Loop.Step();
        Assert.Equal(5f, _bread.Rb.velocity.x);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void JeffPullsTheRopeOnlyWhileTheCompanionHangs(bool companionGrounded)
    {
        Penguins();
        Floor();
        // Fred at y = 0 is grounded on the stub; Fred at y = 5 hangs.
        At(_fred, 10f, companionGrounded ? 0f : 5f);
        RewiredHost.SetAction(0, "Move", 1f);
        _bread.ChangeState(PenguinActions.PullRope);
        Loop.Seconds(0.5f);
        // Grounded companion: UnPullRope is sent, ClimbRope is never set (null), the joint stays
        // at 4 and Bread walks at 5. Hanging companion: ClimbRope is true, the joint shrinks to
        // about 3 within half a second and Bread is held at 0.
        Assert.Equal(companionGrounded, Sent(_bread).Contains("UnPullRope"));
        Assert.Equal(companionGrounded ? null : true, Param(_fred, "ClimbRope"));
        Assert.Equal(companionGrounded ? 4f : 3f, _bread.DistanceJoint2D.distance, 1);
        Assert.Equal(companionGrounded ? 5f : 0f, _bread.Rb.velocity.x);

        // Whichever way it went, Idle sets ClimbRope false and puts the joint back at 4.
        _bread.ChangeState(PenguinActions.Idle);
        Assert.Equal(false, Param(_fred, "ClimbRope"));
        Assert.Equal(4f, _bread.DistanceJoint2D.distance);
    }

    [Fact]
    public void JeffSecurerResendsGrabbedUntilJeffIsGrabbed()
    {
        Penguins();
        var securer = Add<GrabbedJeffSecurer>(Build("Securer"), ("_jeffController", _fred));
        securer.gameObject.SetActive(true);
        // Over two frames after JeffGrabbed, Fred receives Grabbed three times in total.
        securer.SendMessage("JeffGrabbed");
        Loop.Frames(2);
        Assert.Equal(3, Sent(_fred).Count(e => e == "Grabbed"));
        // Once Fred is in Grabbed, the count stays at 3 for two more frames, so the resending
        // stops.
        _fred.ChangeState(PenguinActions.Grabbed);
        Loop.Frames(2);
        Assert.Equal(3, Sent(_fred).Count(e => e == "Grabbed"));
    }

    [Fact]
    public void EmoteButtonsPlayEmotesOnlyWhileIdle()
    {
        Penguins();
        // Emote2 sets Emote 2 on Bread only and starts the Jankenpon sound exactly once.
        Press(0, "Emote2");
        Assert.Equal((2, 0), (Param(_bread, "Emote"), Param(_fred, "Emote")));
        Assert.Equal("event:/Jankenpon", Assert.Single(FmodHost.Started).Path);
        Press(0, "Emote4");
        Assert.True(Plays(_bread, "Timer", 1));

        // Outside Idle, Emote1 leaves Emote at 2.
        _bread.ChangeState(PenguinActions.Jump);
        Press(0, "Emote1");
        Assert.Equal(2, Param(_bread, "Emote"));
    }

    /// <summary>
    /// Counts particle systems standing at x = 0, where Bread is. Fred is at x = 10 and is not
    /// counted. FindObjectsOfType skips inactive objects.
    /// </summary>
    static int BreadsConfetti => UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Count(c => c.transform.position.x == 0f);

    /// <summary>Bread throws with the rock-paper-scissors emote; Fred then shows the hand that many steps
    /// after Bread's (2: Bread wins, 0: draw, 1: Fred wins).</summary>
    int Round(int fredOffset)
    {
        // Fred's hand is reset to -1 first, so his previous hand cannot decide the new round.
        _fred.SetRockPapersScissors(-1);
        Press(0, "Emote3");
        // Waits 1.1 seconds for Bread's hand to be chosen.
        Loop.Seconds(1.1f);
        int hand = _bread.GetRockPaperScissors();
        // Fred's hand is (hand + offset) % 3. Example: Bread shows 1 and offset 2 gives Fred 0,
        // which the table test below counts as a Bread win.
        _fred.SetRockPapersScissors((hand + fredOffset) % 3);
        Loop.Step();
        return hand;
    }

    [Fact]
    public void ThreeRockPaperScissorsWinsInARowGiveTheAchievement()
    {
        Penguins();
        World();
        // Round(2) is a win, and its returned hand indexes the hand name that layer 1 should be
        // playing.
        Assert.True(Plays(_bread, new[] { "Rock", "Paper", "Scissors" }[Round(2)], 1));
        Assert.Equal(1, BreadsConfetti);
        // Offsets 2, 1, 2, 2 mean win, loss, win, win. With the first round that makes four wins
        // and four confetti, but only two wins in a row since the loss. The last Round(2) makes
        // three in a row and grants PlayRPS.
        foreach (int offset in new[] { 2, 1, 2, 2 }) Round(offset);
        Assert.Equal(4, BreadsConfetti);
        Assert.False(Has(Achievements.PlayRPS));
        Round(2);
        Assert.True(Has(Achievements.PlayRPS));
    }

    /// <summary>
    /// Bread wins exactly when Fred's hand is (bread + 2) % 3. So 0 beats 2, 1 beats 0 and 2 beats
    /// 1; draws and reversed pairs do not win.
    /// </summary>
    [Theory]
    [InlineData(0, 2, true)]
    [InlineData(1, 0, true)]
    [InlineData(2, 1, true)]
    [InlineData(0, 0, false)]
    [InlineData(2, 0, false)]
    [InlineData(1, 2, false)]
    public void RockPaperScissorsWinsOnlyOverTheBeatenHand(int bread, int fred, bool win)
    {
        Penguins();
        _bread.SetRockPapersScissors(bread);
        _fred.SetRockPapersScissors(fred);
        Loop.Step();
        Assert.Equal(win, BreadsConfetti == 1);
        // Any round that is not a draw leaves exactly one active particle system, the winner's
        // confetti. A draw leaves none.
        Assert.Equal(bread != fred, UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Length == 1);
    }

    [Fact]
    public void JeffDeliveredLocksThePenguinsAndCompletesTheMissionAfterTheDialog()
    {
        Penguins();
        DialogMisionController missions = World();
        GameObject greg = Build("Greg"), point = Build("CameraPoint"), jeff = Grab("Jeff", "Jeff"), ball = Grab("Ball", "Ball");
        var dialoger = Add<Dialoger>(greg, ("_interactIcon", Build("Icon", greg)), ("_dialogBox", Build("Box", greg)),
            ("_nameText", Build("Name", greg).AddComponent<TextMeshProUGUI>()), ("_dialogText", Build("Text", greg).AddComponent<TextMeshProUGUI>()),
            ("_portraits", new[] { Build("Portrait", greg).AddComponent<Animator>() }));
        // A one-line dialog whose text entry is Thanks. Its Name is an empty LocalizedString.
        var thanks = new NPCDialog { Dialogs = { new Dialog { Text = new LocalizedString { TableEntryReference = "Thanks" }, Name = new LocalizedString() } } };
        var zone = Add<JeffMultiZone>(greg, ("_gregAnimator", greg.AddComponent<Animator>()), ("_misionDialog", thanks), ("_dialoger", dialoger),
            ("_dialogManager", Add<DialogManager>(greg, ("_dialoger", dialoger), ("_dialogCollider", greg.AddComponent<DialogCollider>()))),
            ("_pointToFollowCamera", point.transform), ("_achievement", Achievements.Mision4));
        // The camera point sits at x = 10. The test later expects the camera centred there after
        // rounding.
        At(point.transform, 10f, 3f);
        foreach (GameObject go in new[] { greg, point, jeff, ball }) go.SetActive(true);
        Loop.Step();
        // Bread carries Jeff into the zone. The ball enters first.
        jeff.GetComponent<Grabbable>().Grab(_bread.transform);
        Enter(zone, ball);
        Enter(zone, jeff);
        Loop.Seconds(1f);
        // One second later, both inputs are off, pausing is disabled and Jeff has been destroyed.
        // Unity's null check turns a destroyed object into false.
        Assert.False(InputOn(_bread) || InputOn(_fred) || Pause.Instance.PauseEnabled || jeff);
        Assert.True(Plays(greg, "OldMan_GettingJeff"));
        // The camera zooms to orthographic size 3.5 and moves to the camera point.
        Assert.Equal((3.5f, 10f), (Camera.main.orthographicSize, MathF.Round(Camera.main.transform.position.x)));

        greg.SendMessage("StartDialogs");
        Loop.Step();
        Assert.Equal("Thanks", Get<TMP_Text>(dialoger, "_dialogText").text);
        // Showing the dialog is not enough: the mission completes only after the submit press.
        Assert.False(missions.IsMisionCompleted(DialogMision.Jeff_Delivered));
        Press(3, "UISubmit");
        // Submitting completes Jeff_Delivered, grants Mision4, gives Bread input back and destroys
        // the zone.
        Assert.True(missions.IsMisionCompleted(DialogMision.Jeff_Delivered) && Has(Achievements.Mision4) && InputOn(_bread));
        Assert.False(zone);
    }

    [Fact]
    public void BallStolenFromTheKidsAndThrownInTheBasketCompletesTheMission()
    {
        Penguins();
        // The ball is a child of the kids object, and World receives its Grabbable as the
        // mission's _ball.
        GameObject kids = Build("Kids"), ball = Grab("Ball", "Ball", kids), basket = Build("Basket"), spawn = Build("Spawn", basket);
        Add<KidsBall>(kids, ("_ball", ball.transform), ("_animator", kids.AddComponent<Animator>()));
        Add<Basket>(basket, ("_confettiSpawnPoint", spawn.transform), ("_confettiParticlePrefab", Build("Confetti", Build("Prefabs"))),
            ("_achievement", Achievements.Ball5Times));
        var grabbable = ball.GetComponent<Grabbable>();
        DialogMisionController missions = World(("_ball", grabbable));
        kids.SetActive(true);
        basket.SetActive(true);
        Loop.Step();
        grabbable.Grab(_bread.transform);
        Loop.Step();
        // Grabbing the ball makes the kids play StopPlaying and completes Ball_Grabbed.
        Assert.True(Plays(kids, "StopPlaying") && missions.IsMisionCompleted(DialogMision.Ball_Grabbed));

        // Releasing without force lets the trigger call decide delivery on its own.
        grabbable.ReleaseObjectNoForce();
        Enter(basket.transform, ball);
        Assert.True(missions.IsMisionCompleted(DialogMision.Ball_Delivered));
        // Exactly one confetti instance appears under the spawn point. The achievement arrives
        // between 0 and 0.9 seconds later, not at once.
        Assert.Single(spawn.transform.Cast<Transform>());
        Assert.False(Has(Achievements.Ball5Times));
        Loop.Seconds(0.9f);
        Assert.True(Has(Achievements.Ball5Times));
    }

    /// <summary>The carried seal, and the miner's zone with the seal it shows and the minecart, as the mines hold them.</summary>
    static (GameObject seal, GameObject shown, MinecartMinerAnimations cart, SealZone zone) Mines()
    {
        GameObject seal = Grab("Seal", "Seal"), miner = Build("Miner"), shown = Build("ShownSeal", miner);
        Add<Seal>(seal, ("_grabbable", seal.GetComponent<Grabbable>()), ("_animator", seal.AddComponent<Animator>()));
        // The shown seal starts hidden; a successful delivery activates it.
        shown.SetActive(false);
        var cart = Add<MinecartMinerAnimations>(Build("Minecart"));
        var zone = Add<SealZone>(miner, ("_npcAnimator", miner.AddComponent<Animator>()), ("_seal", shown), ("_minecartMinerAnimations", cart),
            ("_achievement", Achievements.Mision3));
        foreach (GameObject go in new[] { seal, miner, cart.gameObject }) go.SetActive(true);
        return (seal, shown, cart, zone);
    }

    [Fact]
    public void SealDeliveredToTheMinerIsAnnouncedAndRestoredOnLoad()
    {
        Penguins();
        World();
        var (seal, shown, cart, zone) = Mines();
        Loop.Step();
        var grabbable = seal.GetComponent<Grabbable>();
        grabbable.Grab(_bread.transform);
        // Grabbing switches the seal to Seal_Grabbed, and releasing switches it back to Seal_Idle.
        Assert.True(Plays(seal, "Seal_Grabbed"));
        grabbable.ReleaseObjectNoForce();
        Assert.True(Plays(seal, "Seal_Idle"));

        grabbable.Grab(_bread.transform);
        Enter(zone, seal);
        Loop.Step();
        // Delivery plays ObtainSeal on the miner, shows the seal, sets the cart's Seal flag and
        // destroys the carried seal.
        Assert.True(Plays(zone, "ObtainSeal") && shown.activeSelf && cart.Seal && !seal);
        Assert.True(DialogMisionController.Instance.IsMisionCompleted(DialogMision.Seal_Delivered));
        Assert.False(Has(Achievements.Mision3));
        Loop.Seconds(1f);
        Assert.True(Has(Achievements.Mision3));
        // The save happens after the delayed achievement, so the save also records Mision3.
        SaveSystem.SaveGame();

        // After quitting and booting again, Mines() builds fresh objects. Shown active, Seal set
        // and the carried seal gone can therefore come only from LoadGame.
        Loop.Quit();
        Boot();
        World();
        (seal, shown, cart, _) = Mines();
        SaveSystem.LoadGame();
        Loop.Step();
        Assert.True(shown.activeSelf && cart.Seal && !seal);
    }

    /// <summary>A wind zone (layer 16) with its particles and warning sound, and the level's global timer;
    /// the phases it raises are listed.</summary>
    static WindController Wind(float wait, float active, out List<string> phases)
    {
        // Activates the global timer before the wind, which is built on it.
        Build("GlobalTimer").AddComponent<GlobalTimer>().gameObject.SetActive(true);
        GameObject go = Build("Wind");
        go.layer = 16;
        go.AddComponent<BoxCollider2D>().gameObject.AddComponent<StudioEventEmitter>().EventReference = FmodHost.Event("event:/Wind");
        var wind = Add<WindController>(go, ("_windForce", 3f), ("_windWaitTime", wait), ("_windActiveTime", active), ("_particleSystem", Build("Particles", go)),
            ("_windSound", go.GetComponent<StudioEventEmitter>()),
            ("_windParticlesController", Add<WindParticlesController>(go, ("_particles", new[] { go.AddComponent<ParticleSystem>() }))));
        // phases is assigned through a local, because C# lambdas cannot capture an out parameter.
        var list = phases = new List<string>();
        wind.WindStarted += _ => list.Add("start");
        wind.WindStoped += () => list.Add("stop");
        go.SetActive(true);
        return wind;
    }

    static int WindSounds => FmodHost.Started.Count(s => s.Path == "event:/Wind");

    [Fact]
    public void WindBlowsInTimedPhasesWithAWarningBeforeEach()
    {
        Boot();
        // Waits 3 seconds, then blows for 2. The first stop is raised at once.
        WindController wind = Wind(3f, 2f, out List<string> phases);
        var particles = Get<GameObject>(wind, "_particleSystem");
        // At 1.7 seconds there is no warning yet. By 1.9 the wind sound has started while the wind
        // is still calm.
        Loop.Seconds(1.7f);
        Assert.Equal(new[] { "stop" }, phases);
        Assert.Equal(0, WindSounds);
        Loop.Seconds(0.2f);
        Assert.Equal(1, WindSounds);
        Assert.False(wind.WindBlowing);

        // At 3.1 seconds start has been raised, and the wind, its particle object and its particle
        // system are all active. Two seconds later stop is raised and the particles are hidden.
        Loop.Seconds(1.2f);
        Assert.Equal(new[] { "stop", "start" }, phases);
        Assert.True(wind.WindBlowing && particles.activeSelf && RenderingHost.IsPlaying(wind.GetComponent<ParticleSystem>()));
        Loop.Seconds(2f);
        Assert.Equal(new[] { "stop", "start", "stop" }, phases);
        Assert.False(wind.WindBlowing || particles.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OnlineTheHostRaisesEachWindPhaseOnceAndTheGuestMirrorsIt(bool host)
    {
        Boot();
        if (host)
        {
            // The host gets a remote client so it has a guest to send phases to.
            NetworkManager.Singleton.StartHost();
            NetcodeHost.ConnectRemoteClient();
        }
        else
        {
            NetworkManager.Singleton.StartClient();
            PlayerManager.Instance.IsOnline.Value = true;
        }
        WindController wind = Wind(1f, 1f, out List<string> phases);
        // After 1.5 seconds, a guest has raised no phase and played no sound of its own. The test
        // then calls its client RPC handlers by hand, as the host would, and a host raises them
        // itself.
        Loop.Seconds(1.5f);
        if (!host)
        {
            Assert.Equal(("stop", 0), (string.Join(",", phases), WindSounds));
            wind.SendMessage("PlayWindSoundClientRPC");
            wind.SendMessage("StartWindClientRPC");
        }
        Assert.Equal(new[] { "stop", "start" }, phases);
        Assert.True(wind.WindBlowing && WindSounds == 1);
    }

    [Fact]
    public void WindSwingsThePlatformsItReaches()
    {
        Penguins();
        WindController wind = Wind(0.5f, 1f, out _);
        GameObject platform = Build("Platform");
        var body = platform.AddComponent<Rigidbody2D>();
        platform.AddComponent<NetworkTransform>().gameObject.AddComponent<NetworkRigidbody2D>();
        Add<WindPlatformController>(platform, ("_swingPlatformController", Add<SwingPlatformController>(platform, ("_rigidbody", body))));
        platform.SetActive(true);
        Loop.Step();
        // The same wind enters twice. The later 30 shows the force is not applied twice.
        Enter(body, wind.gameObject);
        Enter(body, wind.gameObject);
        Assert.True(Loop.Until(() => wind.WindBlowing));
        // Velocity is still zero on the frame the wind starts. After ten frames, with _windForce
        // 3, x velocity is 30.
        Assert.Equal(Vector2.zero, body.velocity);
        Loop.Frames(10);
        Assert.Equal(30f, body.velocity.x, 3);
        Assert.True(Loop.Until(() => !wind.WindBlowing));
        // After the wind stops, the swing velocity is left unchanged for ten frames.
        Vector2 swing = body.velocity;
        Loop.Frames(10);
        Assert.Equal(swing, body.velocity);

        // Once the platform is destroyed, each wind event keeps a single handler: the one the Wind
        // helper added for phases.
        UnityEngine.Object.Destroy(platform);
        Loop.Step();
        Assert.Single(wind.WindStarted.GetInvocationList());
        Assert.Single(wind.WindStoped.GetInvocationList());
    }

    [Theory]
    [InlineData(Platform.STANDALONE, true)]
    [InlineData(Platform.XBOX | Platform.STANDALONE, true)]
    [InlineData(Platform.NINTENDO, false)]
    [InlineData(Platform.PLAYSTATION | Platform.XBOX, false)]
    public void PlatformGatedObjectIsActiveOnlyOnItsPlatforms(Platform platforms, bool active)
    {
        GameObject go = Build("Gated");
        // The cases show that only masks containing STANDALONE keep the object active in this run.
        Add<ActivateOnPlatform>(go, ("platforms", platforms));
        go.SetActive(true);
        Assert.Equal(active, go.activeSelf);
    }

    [Fact]
    public void RopeSegmentSwingsAwayFromAPenguinWithAChainSound()
    {
        GameObject top = Build("Top"), segment = Build("Segment"), rock = Build("Rock"), penguin = Build("Penguin");
        // The segment is at x = 5 and the penguin at x = 2 on layer 9, the layer the penguins use.
        At(segment.transform, 5f, 0f);
        At(penguin.transform, 2f, 0f);
        penguin.layer = 9;
        var body = segment.AddComponent<Rigidbody2D>();
        segment.AddComponent<StudioEventEmitter>().EventReference = FmodHost.Event("event:/Chain");
        var rope = Add<RopeCollision>(segment, ("_topPoint", top.transform), ("_chainMovement", segment.GetComponent<StudioEventEmitter>()));
        foreach (GameObject go in new[] { top, segment, rock, penguin }) go.AddComponent<BoxCollider2D>().gameObject.SetActive(true);
        Loop.Step();
        Enter(rope, rock);
        // The rock does not move the segment. The penguin, coming from the left, pushes it to
        // (100, 0) and starts one Chain sound.
        Assert.Equal(Vector2.zero, body.velocity);
        Enter(rope, penguin);
        Assert.Equal(new Vector2(100f, 0f), body.velocity);
        Assert.Equal("event:/Chain", Assert.Single(FmodHost.Started).Path);
    }

    [Theory]
    [InlineData("Ice", TerrainType.ICE)]
    [InlineData("DestructableBlocks", TerrainType.DIRT)]
    [InlineData("Rock", TerrainType.SNOW)]
    public void StepSoundCarriesTheGroundBelowUnlessMutedOrRepeated(string ground, TerrainType terrain)
    {
        GameObject walker = Build("Walker");
        At(walker.transform, 0f, 1f);
        var player = Add<AudioPlayer>(walker, ("_goundLayerDetector", Add<GroundLayerDetector>(walker, ("_groundlayer", (LayerMask)(1 << GROUND)))));
        walker.SetActive(true);
        // Each Floor replaces the ray cast stub, so the detector first sees a LabPlatform ground
        // and then the ground under test.
        Floor("LabPlatform");
        Loop.Step();
        Floor(ground);
        Loop.Step();
        AudioObject step = Sound("event:/Step", SoundVariations.Terrain);
        // The same step sent twice in a row plays once. The played event's Terrain parameter is
        // the TerrainType for that ground tag.
        walker.SendMessage("PlaySound", step);
        walker.SendMessage("PlaySound", step);
        var played = Assert.Single(FmodHost.Started);
        Assert.Equal(("event:/Step", (float)terrain), (played.Path, played.Parameters["Terrain"]));

        // After 0.2 seconds, AudioEnabled false mutes both the step and a plain jump sound.
        Loop.Seconds(0.2f);
        player.AudioEnabled = false;
        walker.SendMessage("PlaySound", step);
        walker.SendMessage("PlaySound", Sound("event:/Jump"));
        Assert.Single(FmodHost.Started);
    }

    [Fact]
    public void EffectPlayerStartsALoopingParticleOnlyOnce()
    {
        GameObject go = Build("Effects");
        ParticleSystem dust = Build("Dust", go).AddComponent<ParticleSystem>(), snow = Build("Snow", go).AddComponent<ParticleSystem>();
        var main = dust.main;
        // Dust is made non-looping; snow keeps ParticleSystem's default looping.
        main.loop = false;
        Add<EffectPlayer>(go, ("particles", new[] { dust, snow })).gameObject.SetActive(true);
        // Each id is played, both systems are stopped, and the id is played again. Looping snow
        // (id 1) stays stopped after its second play, while one-shot dust (id 0) restarts. Id 2 is
        // one past the array and has no assertion of its own.
        foreach (int id in new[] { 1, 2, 0 })
        {
            go.SendMessage("PlayParticle", id);
            snow.Stop();
            dust.Stop();
            go.SendMessage("PlayParticle", id);
        }
        Assert.True(RenderingHost.IsPlaying(dust));
        Assert.False(RenderingHost.IsPlaying(snow));
    }

    [Fact]
    public void InertPiecesChangeNothingAndVectorsRotateCounterclockwise()
    {
        GameObject go = Build("Editor");
        var blocks = go.AddComponent<BuildingBlocks>();
        go.AddComponent<RotatingPlatform>();
        go.SetActive(true);
        Loop.Step();
        // The building blocks start with one Cube of size one. The rotating platform is only
        // activated and stepped.
        Assert.Equal(Vector3.one, Assert.IsType<Cube>(Assert.Single(blocks.inventory)).size);
        Vector2 turned = new Vector2(1f, 0f).Rotate(90f);
        // Rounding to four digits absorbs float error, so (1, 0) turned 90 degrees compares equal
        // to (0, 1).
        Assert.Equal((0f, 1f), ((float)Math.Round(turned.x, 4), (float)Math.Round(turned.y, 4)));
    }
}
