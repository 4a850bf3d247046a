using System;
using System.Collections.Generic;
using Rewired;
using UIControllers;
using UnityEngine;

/// <summary>
/// Turns the menu player's Rewired input into the UI delegates, and tells the screen of each game
/// state when the state begins and ends.
/// </summary>
public class UIManager : StaticInstance<UIManager>
{
    /// <summary>
    /// The Rewired player that owns the menus.
    /// </summary>
    private const int UI_PLAYER = 3;

    // Plain delegates: PlayerManager invokes the submit and cancel ones for the other peer.
    public Action<Vector2> UIMovement;
    public Action UISubmitDown;
    public Action UICancelDown;
    public Action UICancelUp;
    public Action UIPageLeftDown;
    public Action UIPageRightDown;

    public bool InputEnabled { get; set; } = true;

    private readonly Dictionary<GameStates, UIController> _screens = new Dictionary<GameStates, UIController>();
    private GameStates _previousState;
    private GameStates _currentState;

    private void Update()
    {
        if (!InputEnabled) return;

        Player player = ReInput.players.GetPlayer(UI_PLAYER);
        UIMovement?.Invoke(new Vector2(player.GetAxis("UIHorizontal"), player.GetAxis("UIVertical")));

        // Online, submit and cancel go through the host so that both peers' menus follow them.
        bool online = PlayerManager.Instance.IsOnline.Value;
        if (player.GetButtonDown("UISubmit"))
        {
            if (online) PlayerManager.Instance.InvokeUISubmitServerRPC();
            else UISubmitDown?.Invoke();
        }
        if (player.GetButtonDown("UICancel"))
        {
            if (online) PlayerManager.Instance.InvokeUICancelDownServerRPC();
            else UICancelDown?.Invoke();
        }
        if (player.GetButtonUp("UICancel"))
        {
            if (online) PlayerManager.Instance.InvokeUICancelUpServerRPC();
            else UICancelUp?.Invoke();
        }
        if (player.GetButtonDown("UIPageLeft")) UIPageLeftDown?.Invoke();
        if (player.GetButtonDown("UIPageRight")) UIPageRightDown?.Invoke();
    }

    public void AddScreen(GameStates state, UIController screen)
    {
        _screens[state] = screen;
        // A screen whose scene loads after its state began enters at once.
        if (state == _currentState) screen.Enter();
    }

    public void RemoveScreen(GameStates state, UIController screen)
    {
        if (_screens.TryGetValue(state, out UIController current) && current == screen)
            _screens.Remove(state);
    }

    public GameStates GetPreviousState()
    {
        return _previousState;
    }

    public void ChangeUIState(GameStates prev, GameStates cur)
    {
        _previousState = prev;
        _currentState = cur;
        if (_screens.TryGetValue(prev, out UIController previous) && previous != null) previous.Exit();
        if (_screens.TryGetValue(cur, out UIController current) && current != null) current.Enter();
    }

    /// <summary>
    /// Only the event system of the current state's screen takes input. The operation argument lets
    /// this handle AsyncOperation.completed.
    /// </summary>
    public void EnableCurrentEventManager(AsyncOperation operation = null)
    {
        foreach (KeyValuePair<GameStates, UIController> screen in _screens)
            if (screen.Value != null) screen.Value.EnableEventSystem(screen.Key == _currentState);
    }
}
