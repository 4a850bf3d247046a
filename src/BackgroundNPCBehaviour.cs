/*
 * Makes a background character wander left and right around the point where it stood at scene
 * start, forever. Start records that point and launches a coroutine that repeatedly picks a random
 * target, walks there frame by frame with the Walk animation, then idles for a random pause.
 * Gizmos show the wander band in the editor.
 */
using System.Collections;
using UnityEngine;

public class BackgroundNPCBehaviour : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _sprite;
    [SerializeField] private float _walkRange;
    [SerializeField] private float _walkSpeed;
    [Range(0, 10)] [SerializeField] private float _walkFrequencyTime;
    /// <summary>
    /// Captured once in Start, so every target is measured from the spawn point and the wandering
    /// never drifts.
    /// </summary>
    private Vector3 _startPosition;
    private Vector3 _targetPosition;
    private Animator _animator;
    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    void Start()
    {
        _startPosition = transform.position;

        StartCoroutine(WalkBehaviour());
    }

    private IEnumerator WalkBehaviour()
    {
        while (true)
        {
            // With a range of 4 and a start x of 10, the target x falls between 8 and 12.
            var xPos = Random.Range(_startPosition.x - (_walkRange / 2), _startPosition.x + (_walkRange / 2));
            // Building from a Vector2 sets z to 0, so the walk also pulls a nonzero z to 0.
            _targetPosition = new Vector2(xPos, _startPosition.y);
            _animator.Play("Walk");
            if (_targetPosition.x < transform.position.x)
            {
                _sprite.flipX = true;
            }
            else
            {
                _sprite.flipX = false;
            }
            // MoveTowards returns the target exactly once it is within one step, so this equality
            // test ends the loop.
            while (transform.position != _targetPosition)
            {
                transform.position = Vector3.MoveTowards(transform.position, _targetPosition, _walkSpeed * Time.deltaTime);

                yield return null;
            }
            _animator.Play("Idle");
            // The pause lasts from zero up to the inspector value, which is limited to 0–10
            // seconds.
            yield return new WaitForSeconds(Random.Range(0f, _walkFrequencyTime));
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // In edit mode Start has not run, so the box follows the object's current position
        // instead.
        if (Application.isPlaying)
        {
          Gizmos.DrawWireCube(_startPosition, new Vector3(_walkRange, 1f, 0f));
        }
        else
        {
          Gizmos.DrawWireCube(transform.position, new Vector3(_walkRange, 1f, 0f));
        }
    }
}
