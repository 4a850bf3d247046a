using AlleNex.Utilities;
using UnityEngine;

public class BossFaceFollow : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private float _maxMovement;
    [SerializeField] private float _rotationSpeed;
    [SerializeField] private Transform _pivotFace;
    [SerializeField] private float _penguinsMaxLeft;
    [SerializeField] private float _penguinsMaxRight;

    private bool _following;

    private void Update()
    {
        if (!_following)
            return;

        // Get the desidered position based on both penguin's position.
        Vector3 desiredPosition = _pivotFace.position;
        // Target X is the midpoint of both penguins; e.g. 90 and 110 give 100.
        float desiredXPosition = (Bread.Instance.PenguinTransform.position.x + Fred.Instance.PenguinTransform.position.x) / 2;
        
        // The target never goes left of x = 97; a midpoint of 92 becomes 97.
        if (desiredXPosition < 97)
        {
            desiredXPosition = 97;
        }
        
        desiredPosition = new Vector3(desiredXPosition, desiredPosition.y, desiredPosition.z);

        // Move towards the desired position, the movement need to be clamped so it can't move more than _maxMovement.
        float direction = Mathf.Sign(_pivotFace.position.x - desiredXPosition);
        
        // Moves at most _maxMovement units per second.
        _pivotFace.position = Vector3.MoveTowards(_pivotFace.position, desiredPosition, _maxMovement * Time.deltaTime);
        // Tilts toward the target, at most 10 degrees to the offset's side, turning at most
        // _rotationSpeed degrees per second.
        _pivotFace.transform.rotation = Quaternion.RotateTowards(_pivotFace.transform.rotation, Quaternion.Euler(0, 0, Mathf.Lerp(0, -10 * direction, Mathp.Remap((_pivotFace.position.x - desiredXPosition) * direction, 0f, 5f))), _rotationSpeed * Time.deltaTime);
    }

    // If the bread enter it will start following it.
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only layer 9 starts it, and only once; later entries are ignored.
        if (other.gameObject.layer != 9 || _following)
            return;

        _animator.Play("Appear");
        _following = true;
    }

    public void Disappear()
    {
        _animator.Play("Disappear");
    }

    public void DestroyFace()
    {
        Destroy(gameObject);
    }
}
