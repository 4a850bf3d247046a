/*
 * Tests the game's input layer through an engine host: the controls screen and its prompt rows,
 * the controller sprite lookup, the saving of Input System binding overrides, and the Rewired
 * actions for PlayMaker. Each test builds scene objects with Build and Add and runs frames with
 * Loop.Step or Loop.Seconds. It then reads results from component fields, Rewired player state or
 * Loop.Log. PlayMaker actions start through Enter, and each later OnUpdate call acts as one more
 * frame. The shared constants tie bindings to rows: every row shows action Jump, and BindKey
 * creates element map Map for that action by default.
 */
using System;
using System.Linq;
using ButtonsCodesConst;
using HutongGames.PlayMaker;
using Rewired;
using Rewired.Integration.PlayMaker;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Input and controls: the controls screen and its prompts, binding overrides, and the
    /// Rewired–PlayMaker actions, run as PlayMaker runs them (OnEnter, then OnUpdate each frame).</summary>
    public class InputTests : EngineTest
    {
        /// <summary>
        /// Jump is the action id that every row shows and every binding targets. Map is the default
        /// element map id. MissingPlayer is the id the last test expects to find no player or
        /// controller for; it has the same value as Map but fills a different kind of id.
        /// </summary>
        const int Jump = 4, Map = 7, MissingPlayer = 7;
        /// <summary>
        /// These are the only two keyboard codes that have sprites in _keyboard, so assertions can
        /// compare sprite names against "Space" and "J".
        /// </summary>
        const KeyboardKeyCode Space = (KeyboardKeyCode)32, KeyJ = (KeyboardKeyCode)106;

        /// <summary>
        /// Only two gamepad codes have sprites here. A joystick element outside them leaves the row
        /// without a sprite, and the prompt test then expects the element's name as text.
        /// </summary>
        readonly ControllerSprites _pad = new ControllerSprites
        {
            Buttons = new[] { Pad(GamepadButtonCode.ActionBottomRow1), Pad(GamepadButtonCode.LeftStickRight) }
        };
        readonly KeyboardSprites _keyboard = new KeyboardSprites
        {
            Keys = new[] { new KeyboardSprites.Key { code = Space, Sprite = new Sprite { name = "Space" } },
                new KeyboardSprites.Key { code = KeyJ, Sprite = new Sprite { name = "J" } } }
        };

        /// <summary>
        /// Names each sprite after its enum member, so a prompt's sprite name equals
        /// code.ToString(); the assertions compare against that.
        /// </summary>
        static ControllerSprites.Button Pad(GamepadButtonCode code) => new ControllerSprites.Button { code = code, Sprite = new Sprite { name = code.ToString() } };

        /// <summary>The player's Jump on the keyboard, bound to the key (the default as first given).</summary>
        static ActionElementMap BindKey(int player, KeyboardKeyCode key, int id = Map) =>
            RewiredHost.AddElementMap(player, id, ControllerType.Keyboard, Jump, m => m.keyboardKeyCode = key);

        /// <summary>A row of the controls screen that shows the Jump action.</summary>
        RebindKey Row(GameObject parent)
        {
            // The row's icon and label live on the row's own object. Add writes them, the action
            // id and both sprite sets into the private fields named here, so every row shares the
            // same two sprite sets.
            GameObject row = Build("Jump", parent);
            return Add<RebindKey>(row, ("_actionId", Jump), ("_icon", row.AddComponent<Image>()),
                ("_label", row.AddComponent<TextMeshProUGUI>()), ("_controllerSprites", _pad), ("_keyboardSprites", _keyboard));
        }

        /// <summary>
        /// Returns the icon sprite's name, or the label text when no sprite is set, so one string
        /// comparison covers both ways a row can draw its prompt.
        /// </summary>
        static string Shown(RebindKey row) => Get<Image>(row, "_icon").sprite?.name ?? Get<TMP_Text>(row, "_label").text;

        /// <summary>The controls screen, with one row on the players' page and one on the interface page.</summary>
        InputsController Controls(out RebindKey playerRow, out RebindKey uiRow)
        {
            GameObject screen = Build("Controls");
            // The player row goes under PlayerKeys and the interface row under UIKeys; the
            // controller is given both parents and one row list for each page.
            GameObject players = Build("PlayerKeys", screen), ui = Build("UIKeys", screen);
            playerRow = Row(players);
            uiRow = Row(ui);
            var controls = Add<InputsController>(screen, ("_playerKeysParent", players), ("_uiKeysParent", ui),
                ("_keys", new System.Collections.Generic.List<RebindKey> { playerRow }),
                ("_uiKeys", new System.Collections.Generic.List<RebindKey> { uiRow }));
            // The screen is activated and one frame is run before returning, so callers can read
            // the drawn rows at once.
            screen.SetActive(true);
            Loop.Step();
            return controls;
        }

        /// <summary>
        /// Makes the button object that ChangeController takes, carrying only the chosen controller
        /// type.
        /// </summary>
        static ControllerTypeInspector Type(ControllerType type)
        {
            var button = Build("ControllerButton").AddComponent<ControllerTypeInspector>();
            button.controllerType = type;
            return button;
        }

        /// <summary>Runs a one-shot action as PlayMaker does on entering its state.</summary>
        static T Enter<T>(T action) where T : FsmStateAction
        {
            // Awake runs before OnEnter, in PlayMaker's order. The action is returned so the test
            // can call OnUpdate on it later and read its stored values.
            action.Awake();
            action.OnEnter();
            return action;
        }

        [Fact]
        public void ControlsScreenOpensOnPlayerTwoInSingleModeAndRedrawsOnlyOnAChange()
        {
            Boot();
            // In the mode set by SetGameMode(1), player 0 is bound to Space and player 2 to J. The
            // first assertion shows "J", so the screen opens on player 2's bindings.
            GameManager.Instance.SetGameMode(1);
            BindKey(0, Space);
            ActionElementMap single = BindKey(2, KeyJ);
            // Player 2 also gets a joystick map (id 8) for Jump on the element whose sprite is
            // ActionBottomRow1.
            RewiredHost.AddElementMap(2, 8, ControllerType.Joystick, Jump, m => m.elementIdentifierId = (int)GamepadButtonCode.ActionBottomRow1);
            InputsController controls = Controls(out RebindKey row, out _);
            Assert.Equal("J", Shown(row));

            // The binding is changed under the screen without telling it. Choosing player 2 and
            // the keyboard again still shows "J", so choosing what is already open does not redraw
            // the row.
            single.keyboardKeyCode = Space;
            controls.ChangePlayer(2);
            controls.ChangeController(Type(ControllerType.Keyboard));
            Assert.Equal("J", Shown(row));

            // Switching to the joystick is a real change, so the row redraws from player 2's
            // joystick map.
            controls.ChangeController(Type(ControllerType.Joystick));
            Assert.Equal("ActionBottomRow1", Shown(row));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(3)]
        public void ResetShowsTheDefaultBindingsOnTheOpenPage(int page)
        {
            Boot();
            // Space is bound first as the default, then the PlayMaker action rebinds it to J
            // before the screen opens. Page 3 is shown by the interface row, and page 0 by the
            // player row.
            BindKey(page, Space);
            Enter(new RewiredActionElementMapSetKeyboardKeyCode { playerId = page, actionElementMapId = Map, value = new FsmEnum { Value = KeyJ } });
            InputsController controls = Controls(out RebindKey playerRow, out RebindKey uiRow);
            controls.ChangePlayer(page);
            RebindKey row = page == 3 ? uiRow : playerRow;
            Assert.Equal("J", Shown(row));

            // The reset must restore both what the open page shows and player's element map
            // itself, as the two assertions after it check.
            controls.ResetControls();

            Assert.Equal("Space", Shown(row));
            Assert.Equal(Space, ReInput.players.GetPlayer(page).controllers.maps.GetElementMap(Map).keyboardKeyCode);
        }

        [Fact]
        public void ButtonPromptShowsTheSpriteOfTheBoundStickDirectionOrTheElementName()
        {
            // Player 0 binds the positive range of element 0, which _pad draws as LeftStickRight.
            // Player 1 binds element 14, which has no sprite in _pad, so the row shows its name
            // "Start".
            RewiredHost.AddElementMap(0, Map, ControllerType.Joystick, Jump, m => { m.elementIdentifierId = 0; m.axisRange = AxisRange.Positive; });
            RewiredHost.AddElementMap(1, Map, ControllerType.Joystick, Jump, m => { m.elementIdentifierId = 14; m.elementIdentifierName = "Start"; });
            GameObject parent = Build("Row");
            RebindKey row = Row(parent);
            parent.SetActive(true);

            row.ChangeInputVisuals(0, ControllerType.Joystick);
            Assert.Equal("LeftStickRight", Shown(row));
            row.ChangeInputVisuals(1, ControllerType.Joystick);
            Assert.Equal("Start", Shown(row));
        }

        [Theory]
        [InlineData(0, AxisRange.Negative, GamepadButtonCode.LeftStickLeft)]
        [InlineData(1, AxisRange.Positive, GamepadButtonCode.LeftStickUp)]
        [InlineData(1, AxisRange.Negative, GamepadButtonCode.LeftStickDown)]
        [InlineData(2, AxisRange.Positive, GamepadButtonCode.RightStickRight)]
        [InlineData(3, AxisRange.Negative, GamepadButtonCode.RightStickDown)]
        [InlineData(19, AxisRange.Negative, GamepadButtonCode.DPadDown)]
        [InlineData(20, AxisRange.Negative, GamepadButtonCode.DPadLeft)]
        [InlineData(20, AxisRange.Positive, GamepadButtonCode.DPadRight)]
        [InlineData(1, AxisRange.Full, GamepadButtonCode.LeftStickY)]
        [InlineData(5, AxisRange.Negative, GamepadButtonCode.ActionBottomRow2)]
        public void AxisDirectionsMapToTheirPrompt(int id, AxisRange range, GamepadButtonCode code)
        {
            // Every code gets a sprite here, so each case tests only which code GetSpriteWithID
            // picks. For example, element 1 gives LeftStickUp, LeftStickDown or LeftStickY for the
            // Positive, Negative or Full range.
            var sprites = new ControllerSprites { Buttons = Enum.GetValues<GamepadButtonCode>().Select(Pad).ToArray() };
            Assert.Equal(code.ToString(), sprites.GetSpriteWithID(id, range).name);
        }

        [Fact]
        public void BindingOverridesAreSavedOnDestroyAndAppliedOnTheNextAwake()
        {
            Guid jump = Guid.NewGuid(), fire = Guid.NewGuid();
            // Every asset is built new with the same two binding ids, so only PlayerPrefs carries
            // an override from one RebindManager to the next.
            InputActionAsset Asset() => InputHost.NewActionAsset(new[] { new InputBinding { id = fire }, new InputBinding { id = jump } });
            InputActionAsset asset = Asset();
            GameObject go = Build("Rebind");
            Add<RebindManager>(go, ("inputActions", new[] { asset }));
            go.SetActive(true);
            // Overrides binding index 1, whose id is jump.
            asset.actionMaps[0].ApplyBindingOverride(1, new InputBinding { overridePath = "<Keyboard>/j" });
            // Destroying the object and running a frame saves the override under the binding id's
            // string.
            UnityEngine.Object.Destroy(go);
            Loop.Step();
            Assert.Equal("<Keyboard>/j", PlayerPrefs.GetString(jump.ToString()));
            // The prefs are saved before Loop.Quit, and the next manager is expected to read the
            // value back.
            PlayerPrefs.Save();
            Loop.Quit();

            asset = Asset();
            go = Build("Rebind");
            Add<RebindManager>(go, ("inputActions", new[] { asset }));
            go.SetActive(true);

            // On awake only the saved binding is overridden; fire's binding keeps no override.
            Assert.Equal("<Keyboard>/j", asset.actionMaps[0].bindings[1].overridePath);
            Assert.Null(asset.actionMaps[0].bindings[0].overridePath);

            // Clearing the override with an empty binding and destroying again replaces the saved
            // path, so the next awake leaves binding 1 without an override.
            asset.actionMaps[0].ApplyBindingOverride(1, new InputBinding());
            UnityEngine.Object.Destroy(go);
            Loop.Step();
            asset = Asset();
            go = Build("Rebind");
            Add<RebindManager>(go, ("inputActions", new[] { asset }));
            go.SetActive(true);
            Assert.Null(asset.actionMaps[0].bindings[1].overridePath);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ControllerTemplateStartsQuietlyWithOrWithoutAController(bool joystick)
        {
            // Both with and without a joystick connected, one frame must pass with nothing logged.
            if (joystick) RewiredHost.ConnectJoystick(0);
            Build("Template").AddComponent<PlayerControllerTemplate>().gameObject.SetActive(true);
            Loop.Step();
            Assert.Empty(Loop.Log);
        }

        [Fact]
        public void SwitchControllerAppletIsNotShownOffSwitch()
        {
            GameObject go = Build("Nintendo");
            var checker = go.AddComponent<NintendoControllerChecker>();
            go.SetActive(true);
            // After four seconds of frames, the private ShowControllerApplet is called through
            // reflection with 3. The test expects lastShownTime to stay 0 and nothing to be
            // logged.
            Loop.Seconds(4);
            typeof(NintendoControllerChecker).GetMethod("ShowControllerApplet", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(checker, new object[] { 3 });
            UnityEngine.Object.Destroy(go);
            Loop.Step();
            Assert.Equal(0f, Get<float>(checker, "lastShownTime"));
            Assert.Empty(Loop.Log);
        }

        [Fact]
        public void ControllerActionsReadButtonsOnceAndAxesEveryFrame()
        {
            Joystick pad = RewiredHost.ConnectJoystick(0);
            // Button 2 is held and axis 1 is set to .5 before a frame runs. On entering, the
            // button action stores true and finishes at once because everyFrame is false; the axis
            // action stores 0.
            RewiredHost.SetButton(pad, 2, true);
            RewiredHost.SetAxis(pad, 1, .5f);
            Loop.Step();
            var changed = Enter(new RewiredControllerGetButtonChanged { controllerId = pad.id, buttonIndex = 2, everyFrame = false });
            var axis = Enter(new RewiredControllerGetAxis { controllerId = pad.id, axisIndex = 1 });
            Assert.True(changed.storeValue.Value);
            Assert.True(PlayMakerHost.IsFinished(changed));
            Assert.Equal(0f, axis.storeValue.Value);

            // Next frame the axis moves to -1. The axis action picks that up on update and keeps
            // running, and the finished button action still holds true.
            Loop.Step();
            RewiredHost.SetAxis(pad, 1, -1f);
            changed.OnUpdate();
            axis.OnUpdate();

            Assert.True(changed.storeValue.Value);
            Assert.Equal(-1f, axis.storeValue.Value);
            Assert.False(PlayMakerHost.IsFinished(axis));
        }

        [Fact]
        public void ElementMapActionsRewriteTheBinding()
        {
            // Each action rewrites one field of player 1's map Map. The assertions read the same
            // object BindKey returned, so the actions change the existing map rather than replace
            // it.
            ActionElementMap aem = BindKey(1, Space);
            FsmEnum Value(Enum value) => new FsmEnum { Value = value };
            Enter(new RewiredActionElementMapSetAxisContribution { playerId = 1, actionElementMapId = Map, value = Value(Pole.Negative) });
            Enter(new RewiredActionElementMapSetAxisRange { playerId = 1, actionElementMapId = Map, value = Value(AxisRange.Negative) });
            Enter(new RewiredActionElementMapSetKeyCode { playerId = 1, actionElementMapId = Map, value = Value(KeyCode.Escape) });
            Enter(new RewiredActionElementMapSetKeyboardKeyCode { playerId = 1, actionElementMapId = Map, value = Value(KeyJ) });
            Enter(new RewiredActionElementMapSetModifierKey1 { playerId = 1, actionElementMapId = Map, value = Value(ModifierKey.Control) });
            Enter(new RewiredActionElementMapSetModifierKey2 { playerId = 1, actionElementMapId = Map, value = Value(ModifierKey.Alt) });
            Enter(new RewiredActionElementMapSetModifierKey3 { playerId = 1, actionElementMapId = Map, value = Value(ModifierKey.Shift) });

            Assert.Equal((Pole.Negative, AxisRange.Negative, KeyCode.Escape, KeyJ), (aem.axisContribution, aem.axisRange, aem.keyCode, aem.keyboardKeyCode));
            Assert.Equal((ModifierKey.Control, ModifierKey.Alt, ModifierKey.Shift), (aem.modifierKey1, aem.modifierKey2, aem.modifierKey3));
        }

        [Fact]
        public void InputBehaviorActionsSetTheirValueEveryFrameAndAMissingBehaviorIsLeftAlone()
        {
            // Player 2's "Default" behavior has a button dead zone of .5. It is still .5 after the
            // actions are entered, so the values are only written on update.
            InputBehavior behavior = ReInput.players.GetPlayer(2).controllers.maps.GetInputBehavior("Default");
            var deadZone = Enter(new RewiredPlayerInputBehaviorSetButtonDeadZone { playerId = 2, value = .2f });
            var longPress = Enter(new RewiredPlayerInputBehaviorSetButtonLongPressTime { playerId = 2, value = 2f });
            // There is no behavior named "Menus", so on update the short press time stays at .25
            // and an error naming it is logged.
            var missing = Enter(new RewiredPlayerInputBehaviorSetButtonShortPressTime { playerId = 2, behaviorName = "Menus", value = 9f });
            Assert.Equal(.5f, behavior.buttonDeadZone);

            foreach (FsmStateAction action in new FsmStateAction[] { deadZone, longPress, missing }) action.OnUpdate();

            Assert.Equal((.2f, 2f, .25f), (behavior.buttonDeadZone, behavior.buttonLongPressTime, behavior.buttonShortPressTime));
            Assert.Contains(Loop.Log, l => l.StartsWith("Error") && l.Contains("Menus"));
        }

        [Fact]
        public void RuleSetActionsApplyOnlyAChange()
        {
            // No playerId is set on these actions, and the test reads player 0's maps.
            Player.MapHelper maps = ReInput.players.GetPlayer(0).controllers.maps;
            maps.mapEnabler.ruleSets.Add(new ControllerMapEnabler.RuleSet { tag = "Menu" });
            maps.mapEnabler.ruleSets.Add(new ControllerMapEnabler.RuleSet { tag = "Game" });
            maps.layoutManager.ruleSets.Add(new ControllerMapLayoutManager.RuleSet { tag = "Keyboard" });
            maps.layoutManager.loadFromUserDataStore = true;

            // These first calls apply nothing (Applied stays null), which the test name ties to
            // setting a rule set to the state it already has.
            Enter(new RewiredPlayerMapEnablerRuleSetSetEnabled { ruleSetTag = "Menu", value = true, apply = true });
            Enter(new RewiredPlayerLayoutManagerRuleSetSetEnabled { ruleSetTag = "Keyboard", value = true, apply = true });
            Assert.Null(RewiredHost.Applied(maps.mapEnabler));
            Assert.Null(RewiredHost.Applied(maps.layoutManager));

            // Disabling "Menu" with apply set leaves only "Game" applied. Disabling "Keyboard"
            // with apply off applies nothing.
            Enter(new RewiredPlayerMapEnablerRuleSetSetEnabled { ruleSetTag = "Menu", value = false, apply = true });
            Enter(new RewiredPlayerLayoutManagerRuleSetSetEnabled { ruleSetTag = "Keyboard", value = false, apply = false });
            // Reads back loadFromUserDataStore, which was set to true above.
            var store = Enter(new RewiredPlayerLayoutManagerGetLoadFromUserDataStore());

            Assert.Equal(new[] { "Game" }, RewiredHost.Applied(maps.mapEnabler));
            Assert.Null(RewiredHost.Applied(maps.layoutManager));
            Enter(new RewiredPlayerMapEnablerApply());
            Assert.True(store.storeValue.Value);
        }

        [Fact]
        public void IdActionsListPlayersAndControllersAndSignalAssignments()
        {
            // The first joystick is connected before the event actions are entered. Each array
            // action needs an FsmArray to store into before OnEnter.
            Joystick first = RewiredHost.ConnectJoystick(5);
            var added = Enter(new RewiredPlayerControllerAddedEvent { playerId = 1, storeControllerType = new FsmEnum(), sendEvent = PlayMakerHost.Event("Added") });
            var removed = Enter(new RewiredPlayerControllerRemovedEvent { playerId = 1, storeControllerType = new FsmEnum(), sendEvent = PlayMakerHost.Event("Removed") });
            var ids = new GetIntArrayFsmStateAction[] { new RewiredGetPlayerIds(), new RewiredGetAllPlayerIds(), new RewiredGetJoystickIds(), new RewiredGetCustomControllerIds() };
            foreach (var action in ids) action.storeArray = new FsmArray();

            // The second joystick's connection raises Added on the next update. After it is
            // disconnected, Removed is raised and stores its id and type, and the later update
            // raises no second Added.
            Joystick second = RewiredHost.ConnectJoystick(1);
            added.OnUpdate();
            RewiredHost.DisconnectJoystick(second);
            removed.OnUpdate();
            added.OnUpdate();
            foreach (var action in ids) action.OnEnter();

            // Player ids are 0 to 3. The all-players list adds 9999999, the joystick list holds
            // only the still-connected first joystick, and there are no custom controllers.
            Assert.Equal(new object[] { 0, 1, 2, 3 }, ids[0].storeArray.Values);
            Assert.Equal(new object[] { 0, 1, 2, 3, 9999999 }, ids[1].storeArray.Values);
            Assert.Equal(new object[] { first.id }, ids[2].storeArray.Values);
            Assert.Empty(ids[3].storeArray.Values);
            Assert.Equal(new[] { "Added" }, PlayMakerHost.Raised(added));
            Assert.Equal(new[] { "Removed" }, PlayMakerHost.Raised(removed));
            Assert.Equal((second.id, (Enum)ControllerType.Joystick), (removed.storeControllerId.Value, removed.storeControllerType.Value));
        }

        [Fact]
        public void LastActiveControllerTypeIsStoredAndSignalledOnlyOnAChange()
        {
            // The first update, before any controller is used, already raises Changed. A joystick
            // button press raises it a second time, and the third update raises nothing because
            // the type did not change.
            var action = new RewiredGetLastActiveControllerType { storeValue = new FsmEnum(), valueChangedEvent = PlayMakerHost.Event("Changed") };
            action.OnUpdate();
            Joystick pad = RewiredHost.ConnectJoystick(0);
            RewiredHost.SetButton(pad, 0, true);
            action.OnUpdate();
            action.OnUpdate();

            Assert.Equal(ControllerType.Joystick, action.storeValue.Value);
            Assert.Equal(new[] { "Changed", "Changed" }, PlayMakerHost.Raised(action));
        }

        [Theory]
        [InlineData(typeof(RewiredActionElementMapSetAxisRange))]
        [InlineData(typeof(RewiredPlayerMapEnablerApply))]
        [InlineData(typeof(RewiredControllerGetHardwareTypeGuidString))]
        public void OneShotActionFinishesWithoutEffectOnAMissingPlayerOrController(Type type)
        {
            // The action is made from its type, and MissingPlayer is given as the player id or the
            // controller id, whichever base class the action derives from.
            var action = (BaseFsmStateAction)Activator.CreateInstance(type);
            if (action is RewiredPlayerFsmStateAction playerAction) playerAction.playerId = MissingPlayer;
            if (action is RewiredControllerFsmStateAction controllerAction) controllerAction.controllerId = MissingPlayer;

            Enter(action);

            // The action must finish on entering and log exactly one error that names the missing
            // id.
            Assert.True(PlayMakerHost.IsFinished(action));
            Assert.Single(Loop.Log, l => l.StartsWith("Error") && l.Contains(MissingPlayer.ToString()));
        }
    }
}
