/*
 * Switches a rebinding menu between the player key list and the UI key list, and refreshes each
 * RebindKey's visuals for the chosen player and controller type. Player 3 selects the UI list and
 * its parent object; any other player number selects the player list. Start shows the player keys.
 * ChangePlayer and ChangeController do nothing when the value has not changed.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputsController : MonoBehaviour
{
    [SerializeField] private GameObject _playerKeysParent;
    [SerializeField] private GameObject _uiKeysParent;
    [SerializeField] private List<RebindKey> _keys = new List<RebindKey>();
    [SerializeField] private List<RebindKey> _uiKeys = new List<RebindKey>();
    private int _currentPlayer;
    private ControllerType _controllerType;

    private void Start()
    {
        // In any other game mode, _currentPlayer keeps its default of 0.
        if (StaticInstance<GameManager>.Instance.GameMode == 1)
            _currentPlayer = 2;

        _playerKeysParent.SetActive(true);
        _uiKeysParent.SetActive(false);
        SetPlayer(_currentPlayer, _controllerType, _keys);
    }
    public void ChangeController(ControllerTypeInspector newType)
    {
        // Because of this early return, passing the current type does not redraw the visuals.
        if (newType.controllerType == _controllerType)
            return;

        _controllerType = newType.controllerType;

        if (_currentPlayer == 3)
        {
            _playerKeysParent.SetActive(false);
            _uiKeysParent.SetActive(true);
            SetPlayer(_currentPlayer, _controllerType, _uiKeys);
        }
        else
        {
            _playerKeysParent.SetActive(true);
            _uiKeysParent.SetActive(false);
            SetPlayer(_currentPlayer, _controllerType, _keys);
        }
    }
    public void ChangePlayer(int newPlayer)
    {
        if (newPlayer == _currentPlayer)
            return;

        _currentPlayer = newPlayer;

        if (_currentPlayer == 3)
        {
            _playerKeysParent.SetActive(false);
            _uiKeysParent.SetActive(true);
            SetPlayer(_currentPlayer, _controllerType, _uiKeys);
        }
        else
        {
            _playerKeysParent.SetActive(true);
            _uiKeysParent.SetActive(false);
            SetPlayer(_currentPlayer, _controllerType, _keys);
        }
    }
    void SetPlayer(int newPlayer, ControllerType newType, List<RebindKey> keys)
    {
        // The fields are written from the arguments, so the stored player and type always match
        // what was last drawn.
        _currentPlayer = newPlayer;
        _controllerType = newType;

        foreach (var item in keys)
        {
            item.ChangeInputVisuals(_currentPlayer, _controllerType);
        }
    }

    public void ResetControls()
    {
        Debug.Log("ResetControls");
        StaticInstance<ControllerManager>.Instance.ResetControls();
        // After the manager resets the bindings, the list on screen is redrawn: player 3 redraws
        // _uiKeys and any other player redraws _keys.
        SetPlayer(_currentPlayer, _controllerType, _currentPlayer == 3 ? _uiKeys : _keys);
    }
}
