/*
 * Links a swing platform to every wind zone it enters, passing each wind's start and stop events
 * on to the SwingPlatformController. All of its logic runs only offline or on the host. Each
 * frame, it also turns the platform's network transform and rigidbody syncing on or off, depending
 * on how close the platform is to the Bread instance.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class WindPlatformController : MonoBehaviour
{
    [SerializeField] private SwingPlatformController _swingPlatformController;
    private NetworkTransform _networkTransform;
    private NetworkRigidbody2D _networkRigidbody2D;
    /// <summary>
    /// Each wind this platform has subscribed to appears here once, so its handlers can be removed
    /// in OnDestroy.
    /// </summary>
    private readonly List<WindController> _windControllers = new List<WindController>();

    private void Start()
    {
        _networkTransform = GetComponent<NetworkTransform>();
        _networkRigidbody2D = GetComponent<NetworkRigidbody2D>();
    }

    private void Update()
    {
        // In an online game, non-host clients return early, so they never toggle syncing or
        // subscribe to winds.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            return;

        // Network syncing stays on only while the platform is within 30 units of Bread; beyond
        // that, both network components are disabled.
        if (Vector3.Distance(transform.position, Bread.Instance.transform.position) < 30)
        {
            _networkTransform.enabled = true;
            _networkRigidbody2D.enabled = true;
        }
        else
        {
            _networkTransform.enabled = false;
            _networkRigidbody2D.enabled = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            return;

        // Layer 16 is expected to carry a WindController; the first entry into each wind subscribes
        // the swing platform to its start and stop events, until the platform is destroyed.
        if (collision.gameObject.layer == 16)
        {
            WindController windController = collision.GetComponent<WindController>();
            if (_windControllers.Contains(windController))
                return;
            _windControllers.Add(windController);
            windController.WindStarted += WindStarted;
            windController.WindStoped += WindStopped;
        }
    }

    private void OnDestroy()
    {
        foreach (WindController windController in _windControllers)
        {
            windController.WindStarted -= WindStarted;
            windController.WindStoped -= WindStopped;
        }
    }

    private void WindStopped()
    {
        _swingPlatformController.WindStopped();
    }

    private void WindStarted(WindController wind)
    {
        _swingPlatformController.WindStarted(wind);
    }
}
