/*
 * Holds the global game state and drives a PlayMaker state machine that controls menus and scenes.
 * Callers either name an FSM state through SetFSMState, which is also translated into a GameStates
 * value, or send an FSM event. ChangeGameState records the previous state, saves the playable
 * scene, raises OnGameStateChange and tells the UI manager. Scene loads go through the transition
 * system and re-enable the UI event manager when done. Online clients that are not host never load
 * scenes themselves and follow the host instead.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Enum for the game states
/// </summary>
public enum GameStates
{
	Game,
	MainMenu,
	Exit,
	PlayMenu,
	OptionsMenu,
	Controls,
	AudioMenu,
	CharacterSelect,
	Pause,
	Album,
	SaveFiles,
	Manual,
	Achievements,
	Credits,
	Intro,
	AssistOptions,
	Laboratory,
	BellHouse,
	PauseTimeTrial,
	TimeTrial,
	TimeTrial1,
	TimeTrial2,
	TimeTrial3,
	TimeTrial4,
	TimeTrial5,
	TimeTrial6,
	VictorGame,
	SinglePlayer,
	Loading,
	ActionScreen
}
/// <summary>
/// Class to manage the game states
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Fetched from the same GameObject in Awake. Every FSM call here needs it.
	/// </summary>
	private PlayMakerFSM _stateMachine;
	private GameStates _currentState;
	private GameStates _prevState;
	public UnityEvent<GameStates> OnGameStateChange = new();
	/// <summary>
	/// -1 is the value Awake and ResetValues restore.
	/// </summary>
	private int _saveFileSelected = -1;

	/// <summary>
	/// GetGameMode picks the single-player scene when this is 1 and VictorGame for any other value.
	/// </summary>
	private int _gameMode;
	/// <summary>
	/// Appended to "TimeTrial" to form the scene name in GetTimeTrialScene.
	/// </summary>
	private int _timeTrial;
	private bool _speedRunMode;
	private bool _isLoggedIn;
	public bool MultiPlayerCompleted;
	public bool SinglePlayerCompleted;
	public bool CompletedUnder2Hours;
	public bool CompletedUnder30min;
	public bool BellHouseJustCompleted;
	public bool DLCTimeLineShown;
	[HideInInspector]
	public bool IsInTimeTrial;
	#region Getters and Setters

	public int SaveFileSelected
    {
		get { return _saveFileSelected; }
		set { _saveFileSelected = value; }
    }
	/// <summary>
	/// Getter for the current state
	/// </summary>
	public GameStates CurrentState { get => _currentState; }

	public GameStates PrevState { get => _prevState; }
	public int GameMode { get => _gameMode; }
	public bool SpeedRunMode { get => _speedRunMode; }
    public bool IsLoggedIn { get => _isLoggedIn; set => _isLoggedIn = value; }
    public bool GameJustCompleted { get; set; }
	public bool GameJustReseted { get; set; }
	#endregion

	protected override void Awake()
	{
		_saveFileSelected = -1;
		_stateMachine = GetComponent<PlayMakerFSM>();
		IsInTimeTrial = false;
		// Caps rendering at 150 frames per second for the whole application.
		Application.targetFrameRate = 150;
		base.Awake();
	}

    private void OnDestroy()
    {
		OnGameStateChange.RemoveAllListeners();
    }

    public void ResetValues()
    {
		_saveFileSelected = -1;
		_speedRunMode = false;
	}

	public void SetInitialScene()
	{
		// Lets the FSM start in the state that matches whichever scene is already active.
		var currentActiveScene = TransitionSystem.Instance.GetActiveScene();
		var fsmState = GetFSMStateName(currentActiveScene);
		_stateMachine.SetState(fsmState);
	}

	public string GetFSMStateName(string sceneName)
	{
		// The Game scene maps to an empty state name.
		if (sceneName == "Game") return "";
		if (sceneName == Scenes.Options.ToString()) return "Options MainMenu";
		if (sceneName == Scenes.Controls.ToString()) return "Controls OptionsMainMenu";
		if (sceneName == Scenes.AssistModeMenu.ToString()) return "Assist OptionsMainMenu";
		if (sceneName == Scenes.VictorGame.ToString()) return "Game";
		// This also has a side effect: seeing the SinglePlayer scene switches the mode to 1.
		if (sceneName == Scenes.SinglePlayer.ToString()) { _gameMode = 1; return "Game"; }
		if (sceneName == Scenes.Album.ToString()) return sceneName;
		if (sceneName == Scenes.Manual.ToString()) return sceneName;

		// Any other scene name, including Album and Manual above, is used unchanged as the state
		// name.
		return sceneName;
	}

	public string GetCurrentFSMStateName()
	{
		return _stateMachine.ActiveStateName;
	}

	public void SendEvent(UIStateMachineEvents newEvent)
	{
		_stateMachine.SendEvent(newEvent.ToString());
	}

	/// <summary>
	/// Method to change the state of the game
	/// </summary>
	/// <param name="eventName"> Event that will cause the change </param>
	public void SetFSMState(string eventName)
	{
		// The enum state changes first, so listeners and the UI manager react before the FSM
		// enters the named state.
		ChangeGameState(GetGameStateFromString(eventName));
		_stateMachine.SetState(eventName);
	}

	private GameStates GetGameStateFromString(string stateName)
	{
		// Names not listed, including the empty name used for the Game scene, fall back to
		// GameStates.Game.
		var state = GameStates.Game;
		switch (stateName)
		{
			case "MainMenu": state = GameStates.MainMenu; break;
			case "Exit": state = GameStates.Exit; break;
			case "PlayMenu": state = GameStates.PlayMenu; break;
			case "Options MainMenu": state = GameStates.OptionsMenu; break;
			case "Controls OptionsMainMenu": state = GameStates.Controls; break;
			case "CharacterSelect": state = GameStates.CharacterSelect; break;
			case "Pause": state = GameStates.Pause; break;
			case "Assist OptionsMainMenu": state = GameStates.AssistOptions; break;
			case "AssistMode Pause TimeTrial": state = GameStates.AssistOptions; break;
			case "Controls": state = GameStates.Controls; break;
			case "Album": state = GameStates.Album; break;
			case "SaveFiles": state = GameStates.SaveFiles; break;
			case "Manual": state = GameStates.Manual; break;
			case "Achievements": state = GameStates.Achievements; break;
			case "Credits": state = GameStates.Credits; break;
			case "PauseTimeTrial": state = GameStates.PauseTimeTrial; break;
			// All six numbered trials map to the single TimeTrial state, so the trial number is
			// not kept here.
			case "TimeTrial1": case "TimeTrial2": case "TimeTrial3":
			case "TimeTrial4": case "TimeTrial5": case "TimeTrial6": state = GameStates.TimeTrial; break;
			case "BellHouse": state = GameStates.BellHouse; break;
			case "Laboratory": state = GameStates.Laboratory; break;
		}

		return state;
	}

	/// <summary>
	/// Method to get the last state of the game
	/// </summary>
	public GameStates GetLastState()
	{
		// This comes from the UI manager, not from _prevState.
		return UIManager.Instance.GetPreviousState();
	}

	/// <summary>
	/// Method to change the state of the game (to be called from other scripts)
	/// </summary>
	/// <param name="newState"> New state to change to </param>
    public void ChangeGameState(GameStates newState)
	{
		// Repeating the current state is ignored, so after any change PrevState differs from
		// CurrentState.
		if (_currentState == newState) return;
		_prevState = _currentState;
		_currentState = newState;
		// The scene being played is kept in the save, so that resuming (LoadSavedScene) returns to it.
		if (newState == GameStates.Game || newState == GameStates.BellHouse || newState == GameStates.Laboratory)
			SaveSystem.SaveData("SavedScene", newState);
		// Listeners run before the UI manager switches screens from the previous state to the new
		// one.
		OnGameStateChange?.Invoke(newState);
        UIManager.Instance.ChangeUIState(_prevState, _currentState);
	}
    internal void SetBlur(bool value)
    {
    }

	/// <summary>
	/// Method to set the speedrun mode
	/// </summary>
	/// <param name="value"> Mode for the speedrun </param>
	public void SetSpeedrunMode(bool value)
	{
		_speedRunMode = value;
	}
	public void ToggleSpeedrunMode()
	{
		_speedRunMode = !_speedRunMode;
        // When online, the toggled value is also pushed through a server RPC.
        if (PlayerManager.Instance.IsOnline.Value)
        {
			PlayerManager.Instance.SetSpeedRunModeServerRPC(_speedRunMode);
        }
	}

	public void LoadScene(Scenes name, LoadSceneMode mode, TransitionType transition, bool loadingScreen = false)
	{
		// Online clients that are not host never load scenes here. In the main menu they do
		// nothing. Otherwise they may only play the transition, and never when coming from pause
		// or gameplay. DoingTransition makes it start once.
		if(PlayerManager.Instance.IsOnline.Value && !Unity.Netcode.NetworkManager.Singleton.IsHost)
        {
            if (_currentState == GameStates.MainMenu)
            {
                return;
            }
            if (transition != TransitionType.None && !PlayerManager.Instance.DoingTransition)
            {
				if(_prevState != GameStates.Pause && _prevState != GameStates.PauseTimeTrial && _prevState != GameStates.Game)
				{
					PlayerManager.Instance.DoingTransition = true;
					TransitionSystem.Instance.DoTransition(transition, 1f, true, loadingScreen);
				}
            }
            return;
        }
		// An already loaded scene is not loaded twice. Only input handling is re-enabled.
		if(TransitionSystem.Instance.IsSceneLoaded(name))
        {
			UIManager.Instance.EnableCurrentEventManager();
			return;
        }
		// Input handling is re-enabled when the asynchronous load completes.
		TransitionSystem.Instance.LoadSceneAsync(name, mode, transition, loadingScreen).completed += StaticInstance<UIManager>.Instance.EnableCurrentEventManager;
	}

	public void LoadSceneByName(string name, LoadSceneMode mode, TransitionType transition, bool loadingScreen = false)
	{
		// Uses the same client guard as LoadScene, so only the host or an offline game loads by
		// name.
		if(PlayerManager.Instance.IsOnline.Value && !Unity.Netcode.NetworkManager.Singleton.IsHost)
        {
            if (_currentState == GameStates.MainMenu)
            {
                return;
            }
            if (transition != TransitionType.None && !PlayerManager.Instance.DoingTransition)
            {
				if(_prevState != GameStates.Pause && _prevState != GameStates.PauseTimeTrial && _prevState != GameStates.Game)
				{
					PlayerManager.Instance.DoingTransition = true;
					TransitionSystem.Instance.DoTransition(transition, 1f, true, loadingScreen);
				}
            }
            return;
        }
		// An already loaded scene only gets its event manager re-enabled.
		if (TransitionSystem.Instance.IsSceneLoaded(name))
		{
			UIManager.Instance.EnableCurrentEventManager();
			return;
		}
		TransitionSystem
			.Instance
			.LoadSceneByNameAsync(name, mode, transition, loadingScreen, Scenes.VictorGame)
			.completed += StaticInstance<UIManager>.Instance.EnableCurrentEventManager;
	}

	public void SetGameMode(int value)
    {
		_gameMode = value;
    }

	public void SetTimeTrial(int value)
	{
		_timeTrial = value;
	}

	public Scenes GetGameMode()
	{
		// 1 is the single-player mode, matching what GetFSMStateName sets for the SinglePlayer
		// scene.
		if (_gameMode == 1)
		{
			return Scenes.SinglePlayer;
		}
		return Scenes.VictorGame;
	}

	public string GetTimeTrialScene()
	{
		// Example: _timeTrial 3 gives "TimeTrial3".
		return GameStates.TimeTrial.ToString() + _timeTrial.ToString();
	}

	public void LoadSavedScene()
	{
		// Only the host or an offline game chooses the resumed scene. Clients follow the host's
		// RPCs.
		if(PlayerManager.Instance.IsOnline.Value && !Unity.Netcode.NetworkManager.Singleton.IsHost)
        {
			return;
        }
		if (SaveSystem.KeyExist("SavedScene"))
		{
			// The stored value is whichever of Game, BellHouse or Laboratory ChangeGameState saved
			// last.
			switch (SaveSystem.LoadData<GameStates>("SavedScene"))
			{
				case GameStates.Game:
					// When online, the host tells the clients first and then moves its own state
					// machine.
					if(PlayerManager.Instance.IsOnline.Value)
					{
						PlayerManager.Instance.SendEventClientRPC(UIStateMachineEvents.Game);
					}
					SendEvent(UIStateMachineEvents.Game);
					break;
				case GameStates.BellHouse: 
					if (PlayerManager.Instance.IsOnline.Value)
					{
						PlayerManager.Instance.SendEventClientRPC(UIStateMachineEvents.BellHouse);
					}
					SendEvent(UIStateMachineEvents.BellHouse);
					break;
				case GameStates.Laboratory: 
					if (PlayerManager.Instance.IsOnline.Value)
					{
						PlayerManager.Instance.SendEventClientRPC(UIStateMachineEvents.Laboratory);
					}
					SendEvent(UIStateMachineEvents.Laboratory);
					break;
				// Any other stored value resumes normal play.
				default:
					if (PlayerManager.Instance.IsOnline.Value)
					{
						PlayerManager.Instance.SendEventClientRPC(UIStateMachineEvents.Game);
					}
					SendEvent(UIStateMachineEvents.Game);
					break;
			}
		}
		else
		{
			// With no saved scene, play starts in Game. Here the client RPC is sent without the
			// online check used above.
			PlayerManager.Instance.SendEventClientRPC(UIStateMachineEvents.Game);
			SendEvent(UIStateMachineEvents.Game);
		}
	}

	public void Exit()
	{
		// Application.Quit closes the built player.
		Application.Quit();
	}
}
