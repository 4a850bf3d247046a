using UnityEngine;

/// <summary>
/// The wind's particles, played while the wind blows; with the animation off they stay stopped.
/// </summary>
public class WindParticlesController : MonoBehaviour
{
    [SerializeField] private ParticleSystem[] _particles;

    private bool _doAnimation = true;

    public void SetDoAnimation(bool value)
    {
        _doAnimation = value;
        if (!value)
            StopWindParticles();
    }

    public void PlayWindParticles()
    {
        if (!_doAnimation)
            return;
        foreach (ParticleSystem particles in _particles)
            particles.Play();
    }

    public void StopWindParticles()
    {
        foreach (ParticleSystem particles in _particles)
            particles.Stop();
    }
}
