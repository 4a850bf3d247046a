using UnityEngine;

/// <summary>
/// A hanging platform that the wind swings: while a wind blows, its force pushes the platform's
/// body along the wind's direction.
/// </summary>
public class SwingPlatformController : MonoBehaviour
{
    [SerializeField] private Rigidbody2D _rigidbody;

    private WindController _wind;

    private void FixedUpdate()
    {
        if (_wind != null)
            _rigidbody.AddForce(_wind.transform.right * _wind.WindForce);
    }

    public void WindStarted(WindController wind)
    {
        _wind = wind;
    }

    public void WindStopped()
    {
        _wind = null;
    }
}
