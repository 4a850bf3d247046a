/*
 * Tracks three achievements for the penguin pair by watching their average height, their state
 * changes and the NPCs they have talked to. Height is always the rounded mean of both penguins' y
 * positions. Hard landings and shared falls reset the baselines that Update compares against each
 * frame. Save and load events store the talked-NPC flags, and Charlie checkpoint events hold back
 * the height checks while Charlie is being called. Update does nothing until the coroutine started
 * in Start has waited half a second.
 */
using AlleNex.Utilities;
using System.Collections;
using UnityEngine;

public class ComplexAchievementChecker : MonoBehaviour
{
	/// <summary>
	/// Both penguins are fetched in Start from their singletons, and every height reading uses
	/// both, so they must be set before any height check runs.
	/// </summary>
	private PenguinActionsController _bread;
	private PenguinActionsController _fred;
	private MultiplayerNPCs _npcTalked;
	private SingleplayerNPCs _npcSingle;
	/// <summary>
	/// True from the moment both penguins are falling until one walks, anchors or jumps, or until a
	/// qualifying drop happens during a Charlie call.
	/// </summary>
	private bool _falling;
	private int _metersFalling;
	/// <summary>
	/// Rounded mean height when the shared fall began. Fall100Meters measures the drop from this
	/// value.
	/// </summary>
	private int _startFallingMeterCount;
	/// <summary>
	/// Baseline for the climb without falling. It is reset on hard landings, when Charlie lands,
	/// and whenever the pair drops below it.
	/// </summary>
	private int _startMeterCount;
	private int _metersWithoutFalling;
	private bool _startDelayOver;
	private bool _callingCharlie;

	private void Awake()
	{
		SaveSystem.OnSave?.AddListener(SaveNPCTalked);
		SaveSystem.OnLoad?.AddListener(LoadNPCTalked);
		var charlieCheckpoint = FindObjectOfType<CheckpointAnimation>();
		if (charlieCheckpoint != null)
		{
			charlieCheckpoint.OnCharlieCalled.AddListener(CharlieCalled);
			charlieCheckpoint.OnCharlieLanded.AddListener(CharlieLanded);
		}
	}

	private void CharlieCalled()
	{
		_callingCharlie = true;
	}

	private void CharlieLanded()
	{
		_callingCharlie = false;
		_metersWithoutFalling = 0;
		// The climb restarts from where Charlie set the pair down, so the carried distance is not
		// counted.
		_startMeterCount = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2);
	}

	private void Start()
	{
		_bread = Bread.Instance.Penguin;
		_fred = Fred.Instance.Penguin;
		_metersWithoutFalling = 0;
		_startMeterCount = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2);
		_bread.OnStateChanged?.AddListener(StateChanged);
		_fred.OnStateChanged?.AddListener(StateChanged);
		Dialoger.NPCTalked?.AddListener(NPCTalked);
		StartCoroutine(WaitStartDelay());
	}

	private IEnumerator WaitStartDelay()
    {
		yield return new WaitForSeconds(0.5f);
		_startDelayOver = true;
		// Flags loaded before the delay may already be complete, so they are checked once here as
		// well as in Update.
		if (_npcTalked.HasAllFlags() && _npcSingle.HasAllFlags())
		{
			StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.TalkAllNPC, true);
		}
	}


    private void LoadNPCTalked()
    {
		if(SaveSystem.KeyExist("NPCsMultiTalked"))
        {
			_npcTalked = SaveSystem.LoadData<MultiplayerNPCs>("NPCsMultiTalked");
		}
		if(SaveSystem.KeyExist("NPCsSingleTalked"))
        {
			_npcSingle = SaveSystem.LoadData<SingleplayerNPCs>("NPCsSingleTalked");
		}
	}

	private void SaveNPCTalked()
	{
		if(StaticInstance<GameManager>.Instance.GameMode == GameModes.Cooperative)
        {
			SaveSystem.SaveData("NPCsMultiTalked", _npcTalked);
		}
		if (StaticInstance<GameManager>.Instance.GameMode == 1)
		{
			SaveSystem.SaveData("NPCsSingleTalked", _npcSingle);
		}
		// The save slots show the pair's height in each mode: "Height0" co-op, "Height1" single player.
		if (_bread != null)
			SaveSystem.SaveData("Height" + StaticInstance<GameManager>.Instance.GameMode, Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2).ToString());
	}

	public void NPCTalked(MultiplayerNPCs npc, SingleplayerNPCs npcSingpleplayer)
	{
		// A flag that is already recorded ends the call early. When the multiplayer flag is
		// already set, the singleplayer argument is not recorded in this call.
		if (_npcTalked.HasFlag(npc) && npc != MultiplayerNPCs.None) return;
		if(_npcSingle.HasFlag(npcSingpleplayer) && npcSingpleplayer != SingleplayerNPCs.None) return;

		if (npc != MultiplayerNPCs.None)
			_npcTalked |= npc;
		if (npcSingpleplayer != SingleplayerNPCs.None)
			_npcSingle |= npcSingpleplayer;
	}

	private void OnDestroy()
	{
		_bread.OnStateChanged?.RemoveListener(StateChanged);
		_fred.OnStateChanged?.RemoveListener(StateChanged);
		Dialoger.NPCTalked?.RemoveListener(NPCTalked);
		SaveSystem.OnSave.RemoveListener(SaveNPCTalked);
		SaveSystem.OnLoad.RemoveListener(LoadNPCTalked);
		// The checkpoint is looked up again because Awake keeps no reference to it.
		var charlieCheckpoint = FindObjectOfType<CheckpointAnimation>();
		if (charlieCheckpoint != null)
		{
			charlieCheckpoint.OnCharlieLanded.RemoveListener(CharlieLanded);
			charlieCheckpoint.OnCharlieCalled.RemoveListener(CharlieCalled);
		}
	}

	private void Update()
	{
		// Penguin state events can arrive before this, but no achievement is checked until the
		// half-second delay is over.
		if(!_startDelayOver) return;

		if (!StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.NoFall100))
		{
			NoFall100Meters();
		}

		if (!StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.Fall100M) && _falling)
		{
			Fall100Meters();
		}

		if (!StaticInstance<CollectablesManager>.Instance.HasAchievement(Achievements.TalkAllNPC) && _npcTalked.HasAllFlags() && _npcSingle.HasAllFlags())
		{
			StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.TalkAllNPC, true);
		}
	}

	private void Fall100Meters()
	{
		// Example: the fall starts at 250 and the pair is now at 149, giving -101, which reaches
		// the -100 threshold.
		_metersFalling = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2) - _startFallingMeterCount;
		if (_metersFalling <= -100)
		{
			if (!_callingCharlie)
			{
				StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.Fall100M, true);
			}
			else
			{
				// A drop during a Charlie call does not count. The fall is ended, so only a new
				// shared fall can start the measurement again.
				_metersFalling = 0;
				_falling = false;
			}
		}
	}

	private void NoFall100Meters()
	{
		// Example: baseline 20 and current height 121 give 101, which completes the achievement
		// unless Charlie is being called.
		_metersWithoutFalling = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2) - _startMeterCount;
		if (_metersWithoutFalling >= 100)
		{
			if (!_callingCharlie)
			{
				StaticInstance<CollectablesManager>.Instance.AchievementCompleted(Achievements.NoFall100, true);
			}
		}
		// The sum equals the current rounded height, so this fires when the pair is below the
		// baseline. Example: baseline 20 and height 15 move the baseline to 15.
		if(_metersWithoutFalling + _startMeterCount < _startMeterCount)
        {
			_metersWithoutFalling = 0;
			_startMeterCount = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2);
		}
	}

	private void StateChanged(PenguinActions action, PenguinActionsController penguin)
	{
		// A hard landing breaks the streak unless the companion is pulling the rope. The baseline
		// is moved in the later check for the same condition.
		if (action == PenguinActions.LandHard && penguin.Companion.CurrentState.Type != PenguinActions.PullRope)
		{
			_metersWithoutFalling = 0;
		}
		// A fall starts being measured only when the companion is also falling.
		if (action == PenguinActions.Fall && penguin.Companion.CurrentState.Type == PenguinActions.Fall)
		{
			_falling = true;
			_startFallingMeterCount = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2);
		}
		if (action == PenguinActions.LandHard && penguin.Companion.CurrentState.Type != PenguinActions.PullRope)
		{
			_startMeterCount = Mathf.RoundToInt((_bread.transform.position.y + _fred.transform.position.y) / 2);
		}
		// Walking, anchoring or jumping ends a fall in progress, so the drop must be made in one
		// shared fall.
		if (action == PenguinActions.Walk || action == PenguinActions.Anchor || action == PenguinActions.Jump)
		{
			if (_falling)
			{
				_metersFalling = 0;
				_falling = false;
			}
		}
	}
}
