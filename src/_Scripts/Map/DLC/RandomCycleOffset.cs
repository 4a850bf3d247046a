/*
 * Sets a float animator parameter to a random value between _minValue and _maxValue once in Awake,
 * then turns the Animator off while the object's renderer is off screen and back on when it is
 * visible again.
 */
using UnityEngine;

namespace _Scripts.Map.DLC
{
    public class RandomCycleOffset : MonoBehaviour
    {
        [SerializeField] private string _parameterName;
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue;

        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();

            _animator.SetFloat(_parameterName, Random.Range(_minValue, _maxValue));
        }

        private void OnBecameVisible()
        {
            if (_animator != null)
                _animator.enabled = true;
        }

        private void OnBecameInvisible()
        {
            if (_animator != null)
                _animator.enabled = false;
        }
    }
}
