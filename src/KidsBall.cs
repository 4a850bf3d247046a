/*
 * Watches a ball's parent every frame. When the ball is moved under another parent, it makes the
 * ball's Rigidbody2D dynamic, plays "StopPlaying" and removes itself, so this happens once.
 */
using UnityEngine;

public class KidsBall : MonoBehaviour
{
    [SerializeField] private Transform _ball;
  
    private Rigidbody2D _ballRigidbody;
    private Animator _animator;
    /// <summary>
    /// Recorded in Awake. Any later change of _ball.parent counts as a steal.
    /// </summary>
    private Transform _ballParent;

    private void Awake()
    {
        _ballParent = _ball.parent;
        _ballRigidbody = _ball.GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
    }

    void Start()
    {
     
    }

    void Update()
    {
        if(_ball.parent != _ballParent)
        {
            StealBall();
        }
    }

    private void StealBall()
    {
        if (_ballRigidbody != null)
        {
            _ballRigidbody.bodyType = RigidbodyType2D.Dynamic;
        }

        _animator.Play("StopPlaying");

        Destroy(this);
    }
}
