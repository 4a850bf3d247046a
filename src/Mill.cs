/*
 * Drives a powered mill through a repeating cycle. During a cooldown the circuit fills and
 * particle emission rises, and while visible the mill wobbles back and forth near its end. It then
 * turns by _angle degrees over _timeToRotate seconds and the cooldown starts again. Update runs
 * the cycle through UpdateTimers, TurnOn seeds the turn from the current rotation, and TurnOff
 * only requests a stop that takes effect later. FMOD emitters follow the game's pause state, and
 * in an online session only the host writes the transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extentions;
using AlleNex.Utilities;
using UnityEngine.Rendering;
using _Scripts.Circuits;
using FMODUnity;
using TMPro;
using UnityEngine.Tilemaps;

public class Mill : ElectricObject
{
    [SerializeField] int _angle = 90;
    [Header("Rotation Values")]
    [SerializeField] private float _rotationCD;
    [SerializeField] private float _timeToRotate;
    [SerializeField] private float _offset;
    
    [Header("Circuit")] 
    [SerializeField] private CircuitCreator _circuit;
    [SerializeField] private ParticleSystem _particles;
    [SerializeField] private float _maxParticlesEmission = 3000;

    [Header("Tilemap")] 
    [SerializeField] private Tilemap _millTileMap;
    
    [Header("Anticipation Animation")]
    [SerializeField] int _anticipationSwings;
    [SerializeField] private float _anticipationTime;
    [SerializeField] private float _anticipationRotation;
    [SerializeField] private float _stopTime;
    
    [Header("Audio")]
    [SerializeField] StudioEventEmitter _anticipationSound;
    [SerializeField] private StudioEventEmitter _eChunkStart;
    [SerializeField] private StudioEventEmitter _eChunkStop;
    [SerializeField] private StudioEventEmitter _rotationChunkLoop;
    
    
    bool _onCD;
    private bool _wasRotating;
    bool _hasToStop;
    float _cdTimer;
    float _rotationTimer = 0f;
    float _initialRotation;
    private float finalRotation;
    Quaternion _originalRotation;
    bool _anticipating;
    Coroutine _anticipationCoroutine;

    [SerializeField] private RotatorioVisible visible;

    /// <summary>
    /// Replaces the base Start rather than calling it, so it registers the pause listeners itself
    /// and applies the _offset delay before the first TurnOn.
    /// </summary>
    public override void Start()
    {
        _originalRotation = transform.rotation;
        _millTileMap.animationFrameRate = 0;
        Pause.Instance.onGamePaused.AddListener(GamePaused);
        Pause.Instance.onGameResumed.AddListener(GameResumed);
        
        if (!_workOnAwake) return;
            
        if (_offset > 0)
        {
            StartCoroutine(TurnOnWithDelay());
        }
        else
        {
            TurnOn();
        }
    }

    /// <summary>
    /// Suspends each assigned FMOD event instance so sounds hold mid-play; GameResumed releases the
    /// same four.
    /// </summary>
    protected override void GamePaused()
    {
        base.GamePaused();
        if (_anticipationSound != null)
            _anticipationSound.EventInstance.setPaused(true);
        if (_eChunkStart != null)
            _eChunkStart.EventInstance.setPaused(true);
        if (_eChunkStop != null) 
            _eChunkStop.EventInstance.setPaused(true);
        if (_rotationChunkLoop != null) 
            _rotationChunkLoop.EventInstance.setPaused(true);
    }

    protected override void GameResumed()
    {
        base.GameResumed();
        if (_anticipationSound != null)
            _anticipationSound.EventInstance.setPaused(false);
        if (_eChunkStart != null)
            _eChunkStart.EventInstance.setPaused(false);
        if (_eChunkStop != null) 
            _eChunkStop.EventInstance.setPaused(false);
        if (_rotationChunkLoop != null) 
            _rotationChunkLoop.EventInstance.setPaused(false);
    }

    private IEnumerator TurnOnWithDelay()
    {
        yield return new WaitForSeconds(_offset);
        TurnOn();
    }

    private void Update()
    {
        UpdateTimers();
    }

    private void UpdateTimers()
    {
        if (!_hasElectricity) return;
        if (_onCD)
        {
            _cdTimer += Time.deltaTime;
            // The turn begins _stopTime before the full cooldown. With _rotationCD 5, _stopTime
            // 0.5 and _anticipationTime 1, the wobble starts at 3.5 s and the turn at 4.5 s.
            if (_cdTimer >= _rotationCD - _stopTime) _onCD = false;
            // A pending TurnOff cuts power at once during the cooldown, but during a turn only
            // after it completes.
            if (_hasToStop) _hasElectricity = false;
            // Off-screen the cooldown still counts and _onCD is already cleared above, but the
            // wobble, particles and circuit fill are not updated.
            if (!visible.IsVisible) return;
            if (_cdTimer >= _rotationCD - ( _anticipationTime + _stopTime) && !_anticipating)
            {
                _anticipating = true;
                _anticipationCoroutine = StartCoroutine(AnticipationAnimation());
            }
            
            // Reached when the cooldown ends while a wobble is running: the wobble and its sound
            // stop and ElectricObjectStartedMovement fires, so that event is skipped if no wobble
            // had started.
            if (_anticipating && _cdTimer >= _rotationCD - _stopTime)
            {
                if (_anticipationCoroutine != null)
                {
                    StopCoroutine(_anticipationCoroutine);
                }

                if (_anticipationSound != null)
                {
                    _anticipationSound.Stop();
                }

                _anticipating = false;
                ElectricObjectStartedMovement?.Invoke();
            }
            
            var emission = _particles.emission;
            // Emission and circuit fill both follow _cdTimer remapped over the cooldown, so they
            // rise together as the next turn nears.
            emission.rateOverTime = _cdTimer.Remap(0, _rotationCD) * _maxParticlesEmission;
            _circuit.UpdateFill(_cdTimer.Remap(0, _rotationCD));
        }
        else
        {
            _rotationTimer += Time.deltaTime;
            // Mathf.Lerp clamps its factor, so once _rotationTimer passes _timeToRotate the angle
            // holds at finalRotation.
            var zRotation = Mathf.Lerp(_initialRotation, finalRotation, _rotationTimer.Remap(0, _timeToRotate));

            // A turn begins moving only on-screen, but _wasRotating keeps it animating to the end
            // once it has started.
            if (visible.IsVisible || _wasRotating)
            {
                transform.rotation = Quaternion.Euler(0, 0, zRotation);
                _wasRotating = true;
            }

            _circuit.UpdateFill(1 - _rotationTimer.Remap(0, _timeToRotate));
            ElectricObjectIsMoving?.Invoke();
            
            // On completion the cycle returns to a cooldown counted from zero, and the host or
            // offline game snaps to the exact final angle.
            if (_rotationTimer >= _timeToRotate)
            {
                _cdTimer = 0;
                _rotationTimer = 0;
                _onCD = true;
                ElectricObjectFinishedMovement?.Invoke();
                
                if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || Unity.Netcode.NetworkManager.Singleton.IsHost)
                    transform.rotation = Quaternion.Euler(0, 0, zRotation);
                // Next turn starts from this turn's final angle, not the transform, which a client
                // leaves to the host and does not move off-screen; kept within 0–360, so the
                // target may exceed 360 and Lerp still moves by exactly _angle.
                _initialRotation = finalRotation % 360;
                finalRotation = _initialRotation + _angle;

                _wasRotating = false;
                if (_hasToStop) _hasElectricity = false;
            }
        }
    }

    public override void Reset()
    {
        base.Reset();
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || Unity.Netcode.NetworkManager.Singleton.IsHost)
            transform.rotation = _originalRotation;
        _onCD = false;
        _rotationTimer = 0;
        _hasElectricity = false;
        _hasToStop = false;

        // base.Reset may have called TurnOn, so clearing _hasElectricity above and setting
        // _hasToStop through TurnOff leaves the mill unpowered after a Reset.
        TurnOff();
    }

    /// <summary>
    /// Repeats Start's power-on logic, including the _offset delay, each time the object is
    /// enabled.
    /// </summary>
    void OnEnable()
    {
        if (!_workOnAwake) return;
        
        if (_offset > 0)
        {
            StartCoroutine(TurnOnWithDelay());
        }
        else
        {
            TurnOn();
        }
    }

    public override void TurnOn()
    {
        // Turning on an already powered mill only cancels a pending stop, so TurnOff followed by
        // TurnOn before the stop applies keeps the cycle unbroken.
        if (_hasElectricity)
        {
            _hasToStop = false;
            return;
        }
        
        _initialRotation = transform.rotation.eulerAngles.z;
        finalRotation = transform.rotation.eulerAngles.z + _angle;
        // With _onCD false, the next Update goes straight into a turn, so powering up rotates at
        // once instead of waiting out a cooldown.
        _cdTimer = _rotationCD;
        _onCD = false;
        _rotationTimer = 0;
        _hasElectricity = true;
        _hasToStop = false;
    }
    
    private IEnumerator AnticipationAnimation()
    {
        // With _anticipationTime 1 and _anticipationSwings 4, rotationTime is 0.25 and pauseTime
        // is 0.0625. i starts at 2, so the first half-swing lasts 0.375 s.
        float rotationTime = _anticipationTime / _anticipationSwings;
        float pauseTime = rotationTime / _anticipationSwings;
        float t = 0;
        float angle = transform.rotation.eulerAngles.z + _anticipationRotation;
        float direction = 1;
        // i shrinks each swing, so the extra pause time shortens and later swings finish sooner;
        // the loop ends only when stopped from outside, off-screen or without power.
        int i = _anticipationSwings / 2;
        var speed = _anticipationRotation / (rotationTime + pauseTime * i);
        Quaternion targetRotation = Quaternion.Euler(0.0f, 0.0f, angle);
        
        if (_anticipationSound != null)
        {
            _anticipationSound.Play();
        }
        
        while (true)
        {
            t += Time.deltaTime;

            if (t >= rotationTime + pauseTime * i)
            {
                i--;
                
                if(!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || Unity.Netcode.NetworkManager.Singleton.IsHost)
                    transform.rotation = Quaternion.Euler(0,0, angle);
                // Each segment snaps to its target and then reverses, moving twice
                // _anticipationRotation the other way, so the mill swings between start minus and
                // start plus _anticipationRotation.
                direction *= -1;
                angle += _anticipationRotation * 2 * direction;
                speed = _anticipationRotation * 2/ (rotationTime + pauseTime * i);
                targetRotation = Quaternion.Euler(0.0f, 0.0f, angle);
                t = 0;
            }

            if (visible.IsVisible && _hasElectricity)
            {
                if(!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || Unity.Netcode.NetworkManager.Singleton.IsHost)
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, speed * Time.deltaTime);
            }
            else
            { 
                // Leaving the screen or losing power (TurnOff, Reset) ends the anticipation and
                // clears the flag so it can start again.
                _anticipating = false;
                if (_anticipationSound != null)
                {
                    _anticipationSound.Stop();
                }

                yield break;
            }
            yield return null;
        }
    }
    
    /// <summary>
    /// Only requests a stop: UpdateTimers clears _hasElectricity on the next cooldown frame, or
    /// when the current turn finishes.
    /// </summary>
    public override void TurnOff()
    {
        _hasToStop = true;
    }
}
