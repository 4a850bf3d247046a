/*
 * Turns a set of snow particle objects on or off to follow the LessSnowFlakes option, both at
 * start and each time the game resumes from pause.
 */
using BF;
using UnityEngine;

public class SnowParticleReducer : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _particles;

    private float _defaultParticleEmision;
    private bool _snowParticlesActivated;

    private void Start()
    {
        // This runs before _snowParticlesActivated is read from the option, while it still holds
        // false, so it only acts when the option is on; the lines after it then apply the option
        // again either way.
        SetSnowParticles();
        Pause.Instance.onGameResumed.AddListener(SetSnowParticles);
        _snowParticlesActivated = OptionsManager.Instance.OptionData.LessSnowFlakes;
        foreach(GameObject p in _particles)
        {
            // The objects are active exactly when LessSnowFlakes is true.
            p.SetActive(_snowParticlesActivated);
        }

    }

    private void OnDestroy()
    {
        Pause.Instance?.onGameResumed.RemoveListener(SetSnowParticles);
    }

    private void SetSnowParticles()
    {
        // Skips the loop when the option has not changed since the last time the objects were set.
        if (OptionsManager.Instance.OptionData.LessSnowFlakes == _snowParticlesActivated)
        {
            return;
        }

        _snowParticlesActivated = OptionsManager.Instance.OptionData.LessSnowFlakes;
        foreach (GameObject p in _particles)
        {
            p.SetActive(_snowParticlesActivated);
        }
    }
}
