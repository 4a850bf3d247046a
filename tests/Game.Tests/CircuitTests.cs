/*
 * Tests the circuit-powered puzzle pieces. Buttons fill a CircuitAnimator line and power
 * ElectricObjects such as trunks, bridges and lasers; the pieces also include sensor chains,
 * mills, timeline gates, the lab cover, colored sections and the boss arena. xUnit makes a new
 * instance for every test, and the constructor boots the engine, so each test starts fresh.
 * Helpers build each object with its private fields set. Penguins on layer 9 reach triggers
 * through SendMessage, and time passes through Loop. Results are read from the fill polyline's
 * drawn points, animator states, layers, timeline playback and save keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _Scripts.Circuits;
using _Scripts.Electric_Objects;
using Extentions;
using FMODUnity;
using Map.Circuits;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    public class CircuitTests : EngineTest
    {
        public CircuitTests() => Boot();

        // A penguin's collider as the host sends it to triggers: on the penguin layer (9).
        static Collider2D Body() => new GameObject("Penguin") { layer = 9 }.AddComponent<BoxCollider2D>();

        /// <summary>
        /// Trigger callbacks are sent directly with SendMessage, so no physics step is needed for a
        /// penguin to enter or leave.
        /// </summary>
        static void Enter(Component trigger, Collider2D body) => trigger.SendMessage("OnTriggerEnter2D", body);
        static void Exit(Component trigger, Collider2D body) => trigger.SendMessage("OnTriggerExit2D", body);

        // Bread or Fred as a level holds them: the handle and a penguin body with its idle action.
        static T Handle<T>(string name) where T : PenguinHandle
        {
            GameObject body = Build(name + "Body");
            body.layer = 9;
            body.AddComponent<BoxCollider2D>();
            body.AddComponent<Rigidbody2D>();
            body.AddComponent<PlayMakerFSM>();
            var idle = new PenguinAction();
            // The action's type is private, so it is set by reflection to Idle.
            typeof(PenguinAction).GetField("_type", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(idle, PenguinActions.Idle);
            var penguin = Add<PenguinActionsController>(body, ("_actions", new[] { idle }), ("_animator", body.AddComponent<Animator>()));
            var input = Add<PenguinInputController>(body, ("_penguin", penguin));
            // The handle sits on its own object and points at the body's controllers, so one test
            // can parent the penguin's transform without moving the handle.
            T handle = Add<T>(Build(name), ("_penguin", penguin), ("_input", input));
            body.SetActive(true);
            handle.gameObject.SetActive(true);
            return handle;
        }

        static bool InputOn(PenguinHandle handle) => Get<PenguinInputController>(handle, "_input").enabled;

        /// <summary>
        /// Reads the component's private _animator and checks the state on layer 0.
        /// </summary>
        static bool Plays(Component c, string state) => Get<Animator>(c, "_animator").GetCurrentAnimatorStateInfo(0).IsName(state);

        // A powered trunk: its animator shows "TurnOn"/"TurnOff".
        static Troncho Trunk(bool workOnAwake = false)
        {
            GameObject go = Build("Trunk");
            // The first child; the rider test parents Bread to it through GetChild(0).
            Build("Platform", go);
            Troncho trunk = Add<Troncho>(go, ("_animator", go.AddComponent<Animator>()), ("_workOnAwake", workOnAwake));
            go.SetActive(true);
            return trunk;
        }

        // A circuit line from (0,0) to (4,0) drawn with points 1 apart, under a button of kind T.
        static T Circuit<T>(float on, float off, ElectricObject powered, params (string, object)[] fields) where T : Button
        {
            GameObject go = Build(typeof(T).Name);
            CircuitCreator line = Line(go);
            // The on and off times are the fill and empty durations of the line; with 0 the line
            // fills or empties at once.
            Add<CircuitAnimator>(go, ("_circuit", line), ("_switchOnTime", on), ("_switchOffTime", off),
                ("_particles", go.AddComponent<ParticleSystem>()));
            // FindAll(o => o) uses Unity's bool conversion to drop a null powered object, so
            // passing null gives an empty list; the caller's extra fields come first.
            T button = Add<T>(go, fields.Append(("_electricObject", new List<ElectricObject> { powered }.FindAll(o => o))).Append(("_animator", go.AddComponent<Animator>())).ToArray());
            go.SetActive(true);
            return button;
        }

        static CircuitCreator Line(GameObject parent)
        {
            GameObject go = Build("Line", parent);
            var points = new List<Transform> { Build("A", go).transform, Build("B", go).transform };
            // From (0,0) to (4,0) with spacing 1, the full line has 5 points: x = 0, 1, 2, 3 and
            // 4.
            points[1].position = new Vector3(4, 0, 0);
            return Add<CircuitCreator>(go, ("CircuitPoints", points), ("_spacing", 1f), ("_audioPoint", Build("Audio", go).transform),
                ("_polyline", go.AddComponent<Polyline>()), ("_cablePolyline", go.AddComponent<Polyline>()), ("_outlinePolyline", go.AddComponent<Polyline>()));
        }

        /// <summary>
        /// The fill is the line's _polyline, reached through the animator's private _circuit field.
        /// </summary>
        static Polyline Fill(Button button) => Get<CircuitCreator>(button.GetComponent<CircuitAnimator>(), "_circuit")._polyline;

        // Drawn points of the fill, 0 when the line is hidden (5 when full).
        static int Drawn(Button button) => Fill(button).enabled ? Fill(button).points.Count : 0;

        [Fact]
        public void PoweredObjectDropsItsRiderWhenDisabledAndRestartsWhenEnabled()
        {
            Bread bread = Handle<Bread>("Bread");
            Troncho trunk = Trunk(workOnAwake: true);
            bread.PenguinTransform.parent = trunk.transform.GetChild(0);

            // Disabling the trunk is expected to unparent Bread. TurnOff while inactive does not
            // stop workOnAwake from turning it back on when re-enabled.
            trunk.gameObject.SetActive(false);
            Assert.Null(bread.PenguinTransform.parent);
            trunk.TurnOff();
            trunk.gameObject.SetActive(true);
            Assert.True(Plays(trunk, "TurnOn"));
        }

        [Fact]
        public void PressureButtonSendsEnergyWhileAPenguinStaysOnIt()
        {
            Troncho door = Trunk();
            var button = Circuit<PressureButton>(0, 0, door);
            Loop.Step();
            Collider2D bread = Body(), fred = Body();

            // Bread leaving while Fred stays keeps the line full and the door on; only the last
            // penguin leaving empties the line, turns the door off and shows Unpressed.
            Enter(button, bread);
            Enter(button, fred);
            Exit(button, bread);
            Assert.Equal(5, Drawn(button));
            Assert.True(Plays(door, "TurnOn"));
            Exit(button, fred);
            Assert.Equal(0, Drawn(button));
            Assert.True(Plays(door, "TurnOff") && Plays(button, "Unpressed"));
        }

        [Fact]
        public void SwitchButtonTogglesOnEachPressOutsideItsCooldown()
        {
            var button = Circuit<SwitchButton>(0, 0, null);
            Loop.Step();
            Collider2D bread = Body();

            // Entering toggles the switch on and leaving changes nothing. An immediate second
            // entry is ignored, while one 0.9 s later toggles it off.
            Enter(button, bread);
            Exit(button, bread);
            Assert.Equal(5, Drawn(button));
            Enter(button, bread);
            Assert.Equal(5, Drawn(button));
            Loop.Seconds(0.9f);
            Enter(button, bread);
            Assert.Equal(0, Drawn(button));
        }

        [Fact]
        public void TimedButtonPowersOnceUntilItsCircuitRunsOut()
        {
            // The bridge collides with both penguins when powered and with neither when not; the
            // line fills in 0.5 s and empties in 1 s.
            ColoredSections bridge = Section(CollideWith.Both, CollideWith.None);
            var button = Circuit<TimedButton>(0.5f, 1f, bridge);
            Loop.Step();
            Collider2D bread = Body();

            Enter(button, bread);
            Loop.Seconds(0.6f);
            // Layer 10 once the line has filled and powered the bridge.
            Assert.Equal(10, bridge.gameObject.layer);
            Exit(button, bread);
            // Pressing again while powered does not restart the timer: 1.2 s after the first press
            // the line is part-way through emptying.
            Enter(button, bread);
            Loop.Seconds(0.6f);
            Assert.InRange(Drawn(button), 1, 4);
            Loop.Seconds(0.5f);
            Assert.Equal(0, Drawn(button));
            // Once empty, the bridge has lost power (layer 0), and a new press powers it again.
            Assert.Equal(0, bridge.gameObject.layer);
            Enter(button, bread);
            Loop.Seconds(0.6f);
            Assert.Equal(10, bridge.gameObject.layer);
        }

        [Fact]
        public void LaserFiresWhenAPenguinCutsItsBeam()
        {
            var beam = new GameObject("Beam");
            var disabled = new Sprite();
            var laser = Circuit<Laser>(0, 0, null, ("_laser", beam), ("_laserHitParticles", new GameObject("Hit")),
                ("_laserLeft", new GameObject("Left").transform), ("_laserRight", new GameObject("Right").transform), ("_maxDistance", 10f),
                ("_laserRenderer", beam.AddComponent<SpriteRenderer>()), ("_disabledSprite", disabled), ("_light", beam.AddComponent<Light2D>()));
            Collider2D bread = Body();
            bool inBeam = false;
            // The stub reports a hit on Bread 3 units along the beam while inBeam is set, and a
            // miss otherwise.
            PhysicsHost.Raycast = (origin, direction, distance, mask) => inBeam ? (bread, origin + direction * 3, 3f) : null;
            Loop.Frames(2);
            // With no hit, the beam is stretched to its _maxDistance of 10.
            Assert.Equal(10, beam.transform.localScale.y);
            inBeam = true;
            Loop.Step();
            // Cut by Bread, the beam shortens to the 3-unit hit distance, the circuit fills, and
            // the beam sprite switches to the disabled sprite.
            Assert.Equal(3, beam.transform.localScale.y);
            Assert.Equal(5, Drawn(laser));
            Assert.Same(disabled, beam.GetComponent<SpriteRenderer>().sprite);
        }

        // Two sensors in a chain: the first is active and leads to the next.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SensorEnablesTheNextAndStaysLitOnlyWhileTheNextIsReached(bool reached)
        {
            Sensor next = NewSensor(false, null), first = NewSensor(true, next);
            Loop.Step();
            Collider2D bread = Body(), fred = Body();

            // Fred reaches the next sensor before it is active. With reached false, the first line
            // ends empty, so this early entry does not count.
            Enter(next, fred);
            Enter(first, bread);
            Loop.Seconds(0.6f);
            // 0.6 s after Bread reaches the first sensor, its 0.5 s on time has passed. The next
            // sensor is lit, but its own line stays empty.
            Assert.Equal(0, Drawn(next));
            Assert.True(Get<Light2D>(next, "_light").enabled);
            if (reached) Enter(next, fred);
            Loop.Seconds(1.2f);
            // After another 1.2 s, longer than the 1 s off time, the first line is full only if
            // Fred reached the active next sensor; otherwise it has emptied and the next light is
            // off.
            Assert.Equal(reached ? 5 : 0, Drawn(first));
            Assert.Equal(reached, Get<Light2D>(next, "_light").enabled);
        }

        /// <summary>
        /// The sprite renderer and light sit on a separate "Light" object, so the sensor's own
        /// sprite is untouched.
        /// </summary>
        Sensor NewSensor(bool active, Sensor next)
        {
            var light = new GameObject("Light");
            return Circuit<Sensor>(0.5f, 1f, null, ("_active", active), ("_nextSensor", next),
                ("_renderer", light.AddComponent<SpriteRenderer>()), ("_light", light.AddComponent<Light2D>()));
        }

        [Fact]
        public void CircuitLineFillsOverItsTimeAndEmptiesBackFromTheStart()
        {
            // A one-second fill and a one-second empty, so the halfway checks fall at 0.5 s.
            var button = Circuit<PressureButton>(1f, 1f, null);
            var events = new List<string>();
            button.GetComponent<CircuitAnimator>().OnCircuitFinished.AddListener(() => events.Add("finished"));
            button.GetComponent<CircuitAnimator>().OnCircuitRestarted.AddListener(() => events.Add("restarted"));
            Loop.Step();
            Collider2D bread = Body();

            Enter(button, bread);
            Loop.Seconds(0.5f);
            // Halfway through filling, 3 of the 5 points are drawn and the fill starts at the
            // origin.
            Assert.Equal(3, Drawn(button));
            Assert.Equal(Vector3.zero, Fill(button).points[0].point);
            Assert.Empty(events);
            Loop.Seconds(0.6f);
            Assert.Equal(5, Drawn(button));
            Assert.Equal(new[] { "finished" }, events);
            Exit(button, bread);
            Loop.Seconds(0.5f);
            Assert.Equal(3, Drawn(button));
            // While emptying, the remaining 3 points are the far end of the line, ending at
            // (4,0,0), so it empties from the start.
            Assert.Equal(new Vector3(4, 0, 0), Fill(button).points[2].point);
            Loop.Seconds(0.6f);
            Assert.Equal(0, Drawn(button));
            Assert.Equal(new[] { "finished", "restarted" }, events);

            // Let go halfway: the fill turns back at once and never finishes.
            Enter(button, bread);
            // Leaving after 0.5 s reverses the fill at once: the line empties within 1.2 s,
            // "restarted" fires again and "finished" does not.
            Loop.Seconds(0.5f);
            Exit(button, bread);
            Loop.Seconds(1.2f);
            Assert.Equal(0, Drawn(button));
            Assert.Equal(new[] { "finished", "restarted", "restarted" }, events);
        }

        // A mill of 90 degrees a turn: 1 s turning, 2 s charging with a 0.5 s swing before the next turn.
        static Mill NewMill(bool seen)
        {
            GameObject go = Build("Mill");
            var sprite = go.AddComponent<SpriteRenderer>();
            var sound = go.AddComponent<StudioEventEmitter>();
            // An anticipation event is set so the test can check whether the swing sound is
            // playing or paused.
            sound.EventReference = FmodHost.Event("event:/Mill/Anticipation");
            Mill mill = Add<Mill>(go, ("_rotationCD", 2f), ("_timeToRotate", 1f), ("_anticipationSwings", 2), ("_anticipationTime", 0.5f),
                ("_anticipationRotation", 5f), ("_circuit", Line(go)), ("_particles", go.AddComponent<ParticleSystem>()),
                ("_millTileMap", go.AddComponent<Tilemap>()), ("visible", go.AddComponent<RotatorioVisible>()), ("_anticipationSound", sound));
            go.SetActive(true);
            Loop.Step();
            // One step runs first so the mill starts while visible; an unseen mill is then hidden
            // through RenderingHost.
            if (!seen) RenderingHost.SetVisible(sprite, false);
            return mill;
        }

        /// <summary>
        /// Normalises the z angle into [0, 360), so -90 reads as 270.
        /// </summary>
        static float Angle(Component c) => (c.transform.rotation.eulerAngles.z % 360 + 360) % 360;

        [Fact]
        public void MillTurnsEachCycleWhilePoweredPausesWithTheGameAndStopsAfterTheTurn()
        {
            Mill mill = NewMill(seen: true);
            var events = new List<string>();
            mill.ElectricObjectStartedMovement.AddListener(() => events.Add("started"));
            mill.ElectricObjectFinishedMovement.AddListener(() => events.Add("finished"));
            // Consecutive moving callbacks are collapsed into one "moving" entry.
            mill.ElectricObjectIsMoving.AddListener(() => { if (events.LastOrDefault() != "moving") events.Add("moving"); });

            mill.TurnOn();
            Loop.Seconds(1.1f);
            // The first turn takes 1 s, so by 1.1 s the mill sits at 90 degrees.
            Assert.Equal(90, Angle(mill), 0.5);
            // At 2.8 s the mill is in the last 0.5 s of its 2 s charge, from 2.5 s to 3 s, so the
            // swing sound plays and follows the game's pause.
            Loop.Seconds(1.7f);
            var swing = Get<StudioEventEmitter>(mill, "_anticipationSound");
            Assert.True(swing.IsPlaying());
            Pause.Instance.SetPause(true);
            Assert.True(FmodHost.IsPaused(swing.EventInstance));
            Pause.Instance.SetPause(false);
            Assert.False(FmodHost.IsPaused(swing.EventInstance));
            Loop.Seconds(0.7f);
            // Turned off at 3.5 s, during the second turn: the turn still completes to 180 and
            // then the mill stops.
            mill.TurnOff();
            Loop.Seconds(3f);
            Assert.Equal(180, Angle(mill), 0.5);
            // The asserted order is the first turn (moving, finished), then the second turn
            // (started, moving, finished).
            Assert.Equal(new[] { "moving", "finished", "started", "moving", "finished" }, events);

            mill.TurnOn();
            // A fresh TurnOn replays the cycle, with the swing at 2.8 s; turning off then stops
            // the swing sound within 1 s.
            Loop.Seconds(2.8f);
            Assert.True(swing.IsPlaying());
            mill.TurnOff();
            Loop.Seconds(1f);
            Assert.False(swing.IsPlaying());
        }

        [Fact]
        public void MillKeepsTurningWhileOffScreen()
        {
            Mill mill = NewMill(seen: false);

            mill.TurnOn();
            // 4.2 s covers turn, charge, turn (0-1 s, 1-3 s, 3-4 s), so the hidden mill reaches
            // 180 like a visible one.
            Loop.Seconds(4.2f);

            Assert.Equal(180, Angle(mill), 0.5);
        }

        [Fact]
        public void AGuestsMillSeenAgainTurnsOnFromItsLastTurn()
        {
            // Runs as an online client, and the mill is hidden when turned on.
            PlayerManager.Instance.IsOnline.Value = true;
            Unity.Netcode.NetworkManager.Singleton.StartClient();
            Mill mill = NewMill(seen: false);

            mill.TurnOn();
            Loop.Seconds(3.2f);
            // Made visible at 3.2 s, during the second turn; 1 s later the mill is expected at
            // 180.
            RenderingHost.SetVisible(mill.GetComponent<SpriteRenderer>(), true);
            Loop.Seconds(1f);

            Assert.Equal(180, Angle(mill), 0.5);
        }

        static (ElectricTimelinePlayer, PlayableDirector) TimelinePlayer()
        {
            // The gate's name is part of the save key the player writes, as "Gate_TimelinePlayed"
            // below.
            GameObject gate = Build("Gate");
            var timeline = gate.AddComponent<PlayableDirector>();
            PlayablesHost.SetDuration(timeline, 2);
            var player = Add<ElectricTimelinePlayer>(Build("Player", gate), ("_timeline", timeline));
            gate.SetActive(true);
            return (player, timeline);
        }

        [Fact]
        public void PoweredTimelinePlaysOnceWithInputOffAndIsSavedAndRestored()
        {
            Bread bread = Handle<Bread>("Bread");
            Fred fred = Handle<Fred>("Fred");
            (ElectricTimelinePlayer player, PlayableDirector timeline) = TimelinePlayer();

            player.TurnOn();
            Assert.True(PlayablesHost.IsPlaying(timeline));
            Assert.False(InputOn(bread) || InputOn(fred));
            // The 2 s timeline ends within 2.1 s, and both penguins get their input back.
            Loop.Seconds(2.1f);
            Assert.True(InputOn(bread) && InputOn(fred));
            // A second TurnOn does not replay a timeline that has already played.
            player.TurnOn();
            Assert.False(PlayablesHost.IsPlaying(timeline));
            SaveSystem.SaveGame();

            // Quitting and booting again rebuilds the gate. The saved flag survives, and loading
            // the game plays the timeline again.
            Loop.Quit();
            Boot();
            (player, timeline) = TimelinePlayer();
            Assert.True(SaveSystem.LoadData<bool>("Gate_TimelinePlayed"));
            SaveSystem.LoadGame();
            Assert.True(PlayablesHost.IsPlaying(timeline));
        }

        [Theory]
        [InlineData(true, false, false, false)]
        [InlineData(false, true, false, false)]
        [InlineData(false, false, false, true)]
        [InlineData(false, true, true, false)]
        [InlineData(false, false, true, true)]
        public void LabCoverHidesOnceTheBellLabIsCompleted(bool justCompleted, bool saved, bool guest, bool shown)
        {
            SaveSystem.SaveData("BellLabCompleted", saved);
            GameManager.Instance.BellHouseJustCompleted = justCompleted;
            GameObject cover = Add<LabCover>(Build("LabCover")).gameObject;
            cover.SetActive(true);
            // A guest joins as an online client and loads through LoadClientGame; the host path
            // uses LoadGame.
            if (guest)
            {
                PlayerManager.Instance.IsOnline.Value = true;
                Unity.Netcode.NetworkManager.Singleton.StartClient();
                SaveSystem.LoadClientGame();
            }
            else SaveSystem.LoadGame();

            Assert.Equal(shown, cover.activeSelf);
        }

        // A section between Bread and Fred.
        static ColoredSections Section(CollideWith on, CollideWith off)
        {
            // Creates the penguin handles whose Bread.Instance and Fred.Instance colliders the
            // section test checks.
            Handle<Bread>("Bread");
            Handle<Fred>("Fred");
            GameObject go = Build("Section");
            GameObject solid = Build("Solid", go);
            Build("Platform", go);
            var section = Add<ColoredSections>(go, ("_collideWhenOn", on), ("_collideWhenOff", off),
                ("_collider", solid.AddComponent<BoxCollider2D>()), ("_sprite", go.AddComponent<SpriteRenderer>()));
            go.SetActive(true);
            return section;
        }

        /// <summary>
        /// Rows give the powered layer of the solid and the sprite colour: 22 with red for Bread,
        /// 23 with green for Fred, and 0 with white at alpha 125 for None.
        /// </summary>
        [Theory]
        [InlineData(CollideWith.Bread, 22, 255, 0, 0, 255)]
        [InlineData(CollideWith.Fred, 23, 0, 255, 0, 255)]
        [InlineData(CollideWith.None, 0, 255, 255, 255, 125)]
        public void ColoredSectionLetsTheOtherPenguinPassWhilePowered(CollideWith on, int layer, byte red, byte green, byte blue, byte alpha)
        {
            ColoredSections section = Section(on, CollideWith.Both);
            var solid = Get<Collider2D>(section, "_collider");
            Collider2D bread = Bread.Instance.Penguin.BoxCollider2D, fred = Fred.Instance.Penguin.BoxCollider2D;
            int finished = 0;
            section.ElectricObjectFinishedMovement.AddListener(() => finished++);

            section.TurnOn();
            Assert.Equal(layer, solid.gameObject.layer);
            // Color32 converts to Color by dividing each channel by 255, so 125 becomes about 0.49
            // alpha.
            Assert.Equal((Color)new Color32(red, green, blue, alpha), Get<SpriteRenderer>(section, "_sprite").color);
            // While powered, collisions are ignored for every penguin except the one named by on.
            Assert.Equal(on != CollideWith.Bread, PhysicsHost.IsIgnored(bread, solid));
            Assert.Equal(on != CollideWith.Fred, PhysicsHost.IsIgnored(fred, solid));
            Assert.Equal(1, finished);
            section.TurnOff();
            // Turning off with Both puts the section on layer 10 and ignores no collision.
            Assert.Equal(10, section.gameObject.layer);
            Assert.False(PhysicsHost.IsIgnored(bread, solid) || PhysicsHost.IsIgnored(fred, solid));
        }

        /// <summary>
        /// Chain-break timeline fields in the order the maps are cleared; Chains[i] should play
        /// when the i-th map in play is cleared.
        /// </summary>
        static readonly string[] Chains = { "_leftArmChainBreak", "_rightArmChainBreak", "_leftLegChainBreak", "_rightLegChainBreak" };

        /// <summary>
        /// Takes a double duration; the boss helpers pass whole seconds.
        /// </summary>
        static PlayableDirector Timeline(GameObject scene, double seconds)
        {
            var director = Build("Timeline", scene).AddComponent<PlayableDirector>();
            PlayablesHost.SetDuration(director, seconds);
            return director;
        }

        // The boss scene: four maps to beat in 2 s each, the arena and its animator (2 s a chain break), the HUD,
        // and the boss button (3 s the first cutscene, then 1 s), pressed here.
        static BossArea Arena(bool randomize = false, int maxMaps = 4)
        {
            Handle<Bread>("Bread");
            Handle<Fred>("Fred");
            GameObject scene = Build("Boss"), countDown = Build("CountDown", scene), arena = Build("Arena", scene);
            Add<HUDManager>(Build("HUD", scene), ("_countDown", countDown), ("_countDownText", countDown.AddComponent<TextMeshProUGUI>()));
            Build("Countdowns", scene).AddComponent<TwoWayCountdown>();
            // Each MapChanger sits on a "Changer" child of its own "Map" object, and Shown reads
            // that parent's active state.
            var maps = Enumerable.Range(0, 4).Select(i => Add<MapChanger>(Build("Changer", Build("Map", scene)), ("_timeToBeat", 2f))).ToList();
            Transform spawn = Build("Spawn", scene).transform;
            // Both penguins share this spawn, so Fred is expected at (90, 2) once the fight
            // starts.
            spawn.position = new Vector3(90, 2, 0);
            BossArea area = Add<BossArea>(arena, ("_maps", maps), ("_randomizeOrder", randomize), ("_maxMaps", maxMaps), ("_door", Trunk()), ("_failTroncho", Trunk()),
                ("_intro", Build("Intro", scene)), ("_ending", Build("Ending", scene)), ("_finalCinematic", Timeline(scene, 5)),
                ("_breadSpawn", spawn), ("_fredSpawn", spawn));
            Add<BossAnimator>(arena, Chains.Select(c => (c, (object)Timeline(scene, 2))).Append(("_resetTimeline", Timeline(scene, 1)))
                .Append(("_bachichaAnimator", arena.AddComponent<Animator>())).ToArray());
            Add<BossButton>(Build("BossButton", scene), ("_bossArea", area), ("_firstTimetimeline", Timeline(scene, 3)), ("_secondTimeline", Timeline(scene, 1)));
            scene.SetActive(true);
            Loop.Step();
            // One step runs first so the arena's components have started before the boss button is
            // pressed.
            Object.FindObjectOfType<BossButton>().TurnOn();
            return area;
        }

        /// <summary>
        /// The maps in play order, as the arena holds them in its private _shuffledList.
        /// </summary>
        static List<MapChanger> Maps(BossArea area) => Get<List<MapChanger>>(area, "_shuffledList");
        static bool Shown(MapChanger map) => map.transform.parent.gameObject.activeSelf;
        static bool Shown(BossArea area, string field) => Get<GameObject>(area, field).activeSelf;
        static bool Plays(BossArea area, string timeline) => PlayablesHost.IsPlaying(Get<PlayableDirector>(area.GetComponent<BossAnimator>(), timeline));
        /// <summary>
        /// Returns the countdown text only while the countdown object is shown, and null otherwise.
        /// </summary>
        static string CountDown() => Get<GameObject>(HUDManager.Instance, "_countDown").activeSelf ? Get<TMP_Text>(HUDManager.Instance, "_countDownText").text : null;

        [Fact]
        public void BossFightRunsItsMapsInTurnUpToTheEnding()
        {
            BossArea area = Arena();
            var events = new List<string>();
            area.BossStarted.AddListener(() => events.Add("started"));
            area.LevelCleared.AddListener(() => events.Add("cleared"));
            var animator = area.GetComponent<BossAnimator>();
            // Input stays off through the 3 s first cutscene; at 3.1 s the boss has started, the
            // intro is hidden and the door is on.
            Assert.False(InputOn(Bread.Instance));
            Loop.Seconds(3.1f);
            Assert.Equal(new[] { "started" }, events);
            Assert.False(Shown(area, "_intro"));
            Assert.True(Plays(Get<Troncho>(area, "_door"), "TurnOn"));
            Assert.Equal(new Vector3(90, 2, 0), Fred.Instance.PenguinTransform.position);

            // Each clear plays a chain break, whose timeline signals swap the maps.
            for (int map = 0; map < 4; map++)
            {
                Assert.Equal(map, Maps(area).FindIndex(Shown));
                Maps(area)[map].TurnOn();
                Assert.True(Plays(area, Chains[map]));
                animator.DeactivateMap();
                if (map < 3) animator.ActivateNextMap();
            }
            Assert.DoesNotContain(Maps(area), Shown);
            Assert.False(Shown(area, "_ending"));
            // 2.1 s covers the last 2 s chain break, after which the ending and final cinematic
            // show and the countdown is gone.
            Loop.Seconds(2.1f);
            Assert.True(Shown(area, "_ending"));
            Assert.True(PlayablesHost.IsPlaying(Get<PlayableDirector>(area, "_finalCinematic")));
            Assert.Null(CountDown());
            // One "started" and four "cleared" events.
            Assert.Equal(5, events.Count);
        }

        [Fact]
        public void BossPlaysNoMapPastItsMaximum()
        {
            // With at most 2 maps, no map is shown after the second clear.
            BossArea area = Arena(maxMaps: 2);
            var animator = area.GetComponent<BossAnimator>();
            Loop.Seconds(3.1f);
            for (int map = 0; map < 2; map++)
            {
                Maps(area)[map].TurnOn();
                animator.DeactivateMap();
                animator.ActivateNextMap();
            }
            Assert.DoesNotContain(Maps(area), Shown);
        }

        [Fact]
        public void MapCountdownRunningOutFailsTheBossWhichResetsForTheNextPress()
        {
            BossArea area = Arena(randomize: true);
            int failed = 0;
            area.BossFailed.AddListener(() => failed++);
            Loop.Seconds(3.1f);
            Maps(area)[0].TurnOn();
            area.GetComponent<BossAnimator>().DeactivateMap();
            area.GetComponent<BossAnimator>().ActivateNextMap();
            // The next map's countdown starts at its 2 s time to beat, reads "1" 1.2 s later, and
            // runs out after 2.2 s in total.
            Assert.Equal("2", CountDown());
            Loop.Seconds(1.2f);
            Assert.Equal("1", CountDown());
            Loop.Seconds(1f);
            Assert.DoesNotContain(Maps(area), Shown);
            Assert.Null(CountDown());
            // Running out hides every map and the countdown and turns the fail trunk on;
            // BossFailed fires only 5 s later.
            Assert.True(Plays(Get<Troncho>(area, "_failTroncho"), "TurnOn"));

            Assert.Equal(0, failed);
            Loop.Seconds(5f);
            Assert.Equal(1, failed);
            Assert.True(Shown(area, "_intro"));
            Assert.True(Plays(Get<Troncho>(area, "_door"), "TurnOff") && Plays(Get<Troncho>(area, "_failTroncho"), "TurnOff"));
            // After the reset the shuffled list still holds exactly the four maps, and the intro
            // is shown again with both trunks off.
            Assert.Equal(4, Maps(area).Intersect(Get<List<MapChanger>>(area, "_maps")).Count());
            Assert.Equal(4, Maps(area).Count);
            Object.FindObjectOfType<BossButton>().TurnOn();
            // The second press uses the 1 s timeline, so 1.1 s later the first map is shown and
            // its 2 s countdown is running.
            Loop.Seconds(1.1f);
            Assert.Equal(0, Maps(area).FindIndex(Shown));
            Assert.Equal("2", CountDown());
            Maps(area)[0].TurnOn();
            Assert.True(Plays(area, Chains[0]));
        }

        [Fact]
        public void BossFaceAppearsAndFollowsThePenguins()
        {
            Transform bread = Handle<Bread>("Bread").PenguinTransform, fred = Handle<Fred>("Fred").PenguinTransform;
            GameObject go = Build("Face");
            Transform pivot = Build("Pivot", go).transform;
            pivot.position = new Vector3(100, 5, 0);
            var face = Add<BossFaceFollow>(go, ("_animator", go.AddComponent<Animator>()), ("_maxMovement", 2f), ("_rotationSpeed", 90f), ("_pivotFace", pivot));
            go.SetActive(true);
            bread.position = new Vector3(100, 0, 0);
            fred.position = new Vector3(110, 0, 0);
            Loop.Seconds(1f);
            // Until a body enters, the pivot stays at x = 100 although the penguins are at 100 and
            // 110.
            Assert.Equal(100, pivot.position.x);

            Enter(face, Body());
            Loop.Seconds(1f);
            Assert.True(Plays(face, "Appear"));
            // After the entry, the face plays Appear and its pivot moves to 102; once both
            // penguins stand at 80 it settles at 97.
            Assert.Equal(102, pivot.position.x, 0.01);
            bread.position = fred.position = new Vector3(80, 0, 0);
            Loop.Seconds(5f);
            Assert.Equal(97, pivot.position.x, 0.01);
        }
    }
}
