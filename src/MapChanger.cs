/*
 * Ties a timed map challenge to a countdown and a boss area. StartMap reuses or creates a
 * TwoWayCountdown timer of _timeToBeat seconds, shows it on the HUD and hooks Fail to its end, and
 * Update refreshes the HUD while it runs. Powering the object reports the level completed, while
 * the timer running out resets it and reports failure. Disabling stops the timer and destroying
 * deletes it.
 */
using UnityEngine;
using Extentions;

public class MapChanger : ElectricObject
{
    [SerializeField] GameObject _currentMap;
    [SerializeField] GameObject _nextMap;
    [SerializeField] ParticleSystem _particles;
    [SerializeField] float _timeToBeat;
    Countdown _countdown;
    public GameObject CurrentMap { set { _currentMap = value; } }
    public GameObject NextMap { set { _nextMap = value; } }

    public BossArea BossArea { get; set; }

    public override void Start()
    {
        base.Start();
    }

    public void StartMap()
    {
        // A new timer is made only when none exists or its total differs from _timeToBeat, for
        // example after _timeToBeat changes from 30 to 45; otherwise the same countdown is started
        // again.
        if (_countdown == null || _countdown.TotalTime != _timeToBeat)
            _countdown = TwoWayCountdown.Instance.StartNewTimer(_timeToBeat);
        HUDManager.Instance.EnableAndDisableCountDown(true);
        HUDManager.Instance.SetCountDown(_countdown);
        TwoWayCountdown.Instance.StartTimer(_countdown);
        // Fail removes this listener once it runs, so a StartMap after a failure registers it
        // again.
        _countdown.Ended?.AddListener(Fail);
    }

    // Update is called once per frame
    void Update()
    {
        if (_countdown != null && _countdown.IsRunning)
        {
            HUDManager.Instance.SetCountDown(_countdown);
        }
    }

    public void OnDestroy()
    {
        TwoWayCountdown.Instance?.DeleteCountdown(_countdown);
    }

    public override void TurnOn()
    {
        if (_particles != null)
            _particles.Play();
        
        // In an online session only the host reports completion; clients still play the particles.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !Unity.Netcode.NetworkManager.Singleton.IsHost)
        {
            return;
        }
        
        if (BossArea != null)
            BossArea.LevelCompleted();
    }

    private void Fail()
    {
        TwoWayCountdown.Instance.StopTimer(_countdown);
        TwoWayCountdown.Instance.RestartTimer(_countdown);
        if (_countdown != null)
        {
            _countdown.Ended?.RemoveListener(Fail);
        }
        
        if (BossArea != null)
            BossArea.Fail();
    }
    /// <summary>
    /// Performs the same timer cleanup as Fail, but does not notify the boss area.
    /// </summary>
    private void OnDisable()
    {
        TwoWayCountdown.Instance?.StopTimer(_countdown);
        TwoWayCountdown.Instance?.RestartTimer(_countdown);
        if (_countdown != null)
        {
            _countdown.Ended?.RemoveListener(Fail);
        }
    }
}
