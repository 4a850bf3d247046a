/*
 * Plays one particle system from an array by index, and refuses to restart a looping system that
 * it has already played once.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectPlayer : MonoBehaviour
{
    public ParticleSystem[] particles;
    [SerializeField] private LayerMask _groundlayer;

    private string _tag;

    public string Tag
    {
        get => _tag;
    }

    private List<int> _currentParticlesPlaying = new List<int>();

    public void PlayParticle(int ParticleID)
    {
        // An index at or past the array length is ignored; a negative index is not checked here.
        if (ParticleID < particles.Length)
        {
            // A looping system's index is added to _currentParticlesPlaying on its first play and
            // never removed, so later calls for it return without playing.
            if (particles[ParticleID].main.loop)
            {
                for (int i = 0; i < _currentParticlesPlaying.Count; i++)
                {
                    if (_currentParticlesPlaying[i] == ParticleID)
                    {
                        return;
                    }
                }
                _currentParticlesPlaying.Add(ParticleID);
            }
            particles[ParticleID].Play();
        }
    }
}
