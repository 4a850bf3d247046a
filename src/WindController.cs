/*
 * Runs a repeating wind cycle that alternates a calm phase of _windWaitTime seconds with a blowing
 * phase of _windActiveTime seconds. Only the offline game or the host runs the cycle; online
 * clients start calm and follow the host through client RPCs. Each phase change toggles the
 * particle object, the WindParticlesController and _windBlowing, and raises WindStarted or
 * WindStoped for listeners. The wind sound is started shortly before each blowing phase and is
 * paused and resumed with the game's Pause events.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using UnityEngine.U2D;
using Random = UnityEngine.Random;

public class WindController : NetworkBehaviour
{
    private bool _windVisual = true;
    [SerializeField] private bool _manualActivation;

    [SerializeField] private WindParticlesController _windParticlesController;

    /// <summary>
    /// Turns the wind's visible effects on or off; while _windVisual is false, the cycle leaves the
    /// _particleSystem object as it is.
    /// </summary>
    public void SetWindVisual(bool value)
    {
        _windVisual = value;
        _windParticlesController.SetDoAnimation(value);
    }

    [SerializeField] [Space(10)] private float _windForce;
    [SerializeField] private float _windAirForce;
    [SerializeField] private float _windIceForce;
    [SerializeField] private float _windAnchorForce;

    public float WindForce => _windForce;
    public float WindAirForce => _windAirForce;
    public float WindIceForce => _windIceForce;
    public float WindAnchorForce => _windAnchorForce;

    /// <summary>
    /// Holds either zero or _windForce, depending on whether the wind is currently blowing.
    /// </summary>
    private float _windForceAux;

    [SerializeField] [Tooltip("Time the wind is active")]
    private float _windActiveTime;

    [SerializeField] [Tooltip("Time the wind is off before returning to blow")]
    private float _windWaitTime;

    [SerializeField] private GameObject _particleSystem;

    [SerializeField] private StudioEventEmitter _windSound;

    public System.Action<WindController> WindStarted;
    public System.Action WindStoped;

    private bool _windBlowing = false;

    public bool WindBlowing => _windBlowing;

    private void Start()
    {
        _windForceAux = _windForce;
        _windBlowing = true;
        // These listeners are removed in OnDestroy, which checks first that the Pause instance
        // still exists.
        StaticInstance<Pause>.Instance.onGamePaused.AddListener(GamePaused);
        StaticInstance<Pause>.Instance.onGameResumed.AddListener(GameResumed);

        // Online clients do not run their own timer; they set the calm state here and then wait
        // for the host's RPCs.
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || NetworkManager.Singleton.IsHost)
            StartCoroutine(WindCicle());
        else
        {
            WindStoped?.Invoke();
            _windBlowing = false;

            if (_windVisual)
                _particleSystem.SetActive(false);

            _windParticlesController?.StopWindParticles();
        }
    }

    private void GameResumed()
    {
        _windSound.EventInstance.setPaused(false);
    }

    private void GamePaused()
    {
        _windSound.EventInstance.setPaused(true);
    }

    private void OnDestroy()
    {
        if (StaticInstance<Pause>.Instance != null)
        {
            StaticInstance<Pause>.Instance.onGamePaused.RemoveListener(GamePaused);
            StaticInstance<Pause>.Instance.onGameResumed.RemoveListener(GameResumed);
        }
    }

    private System.Collections.IEnumerator WindCicle()
    {
        while (true)
        {
            // In an online game, the stop RPC is sent before the host changes its own state.
            _windForceAux = 0;
            _startTime = GlobalTimer.Instance.GlobalDecimalTimer;

            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                StopWindClientRPC();
            
            WindStoped?.Invoke();
            _windBlowing = false;

            if (_windVisual)
                _particleSystem.SetActive(false);

            _windParticlesController?.StopWindParticles();

            
            // The sound starts once more than _windWaitTime - 1.2 seconds of the calm phase have
            // passed, so it leads the gust by about 1.2 seconds. If _windWaitTime is under 1.2, it
            // starts on the first frame.
            while (WithinTime(_windWaitTime))
            {
                if (!WithinTime(_windWaitTime - 1.2f) && !_windSound.IsPlaying())
                {
                    _windSound.Play();
                    if(NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                        PlayWindSoundClientRPC();
                }

                yield return null;
            }

            // An overshoot makes this term negative. For example, if a 3 s wait ends at 3.05 s,
            // _error drops by 0.05 and the next phase ends 0.05 s early. Because _error is never
            // reset, the phase boundaries stay tied to the original schedule instead of drifting.
            _error += _windWaitTime - (float)(GlobalTimer.Instance.GlobalDecimalTimer - _startTime);
            _startTime = GlobalTimer.Instance.GlobalDecimalTimer;

            if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                StartWindClientRPC();
            
            _windBlowing = true;

            if (_windVisual)
                _particleSystem.SetActive(true);

            _windForceAux = _windForce;

            _windParticlesController?.PlayWindParticles();
            WindStarted?.Invoke(this);

            while (WithinTime(_windActiveTime))
            {
                yield return null;
            }

            _error += _windActiveTime - (float)(GlobalTimer.Instance.GlobalDecimalTimer - _startTime);
        }
    }

    /// <summary>
    /// _startTime is when the current phase began on GlobalTimer; _error is the running sum of
    /// timing corrections that WithinTime applies.
    /// </summary>
    private decimal _startTime;
    private float _error;

    /// <summary>
    /// Elapsed time minus _error is compared in decimal against waitTime, so a negative _error
    /// shortens the phase.
    /// </summary>
    private bool WithinTime(float waitTime)
    {
        return (GlobalTimer.Instance.GlobalDecimalTimer - _startTime - (decimal)_error) <= (decimal)waitTime;
    }

    [ClientRpc]
    private void StartWindClientRPC()
    {
        // The host already started the wind locally in WindCicle.
        if (IsHost)
            return;

        _windBlowing = true;

        if (_windVisual)
            _particleSystem.SetActive(true);

        _windForceAux = _windForce;

        _windParticlesController?.PlayWindParticles();
        WindStarted?.Invoke(this);
    }

    [ClientRpc]
    private void StopWindClientRPC()
    {
        // The host already stopped the wind locally in WindCicle.
        if (IsHost)
            return;

        WindStoped?.Invoke();
        _windBlowing = false;

        if (_windVisual)
            _particleSystem.SetActive(false);

        _windParticlesController?.StopWindParticles();
    }

    [ClientRpc]
    private void PlayWindSoundClientRPC()
    {
        // The host has already played the sound locally in WindCicle.
        if (IsHost)
            return;
        
        if (!_windSound.IsPlaying())
            _windSound.Play();
    }
}
