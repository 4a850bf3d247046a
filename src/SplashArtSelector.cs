using UnityEngine;

/// <summary>
/// Controls the display of splash arts using UnityEvent.
/// </summary>
public class SplashArtSelector : MonoBehaviour
{
    /// <summary>
    /// Change splash arts.
    /// </summary>
    public void ChangeSplashArt(int value)
    {
        // Hides the previously shown art before activating the new one, so only one is visible;
        // value must be a valid index.
        _splashArts[_currentSelectedSplashArt].SetActive(false);
        _splashArts[value].SetActive(true);
        _currentSelectedSplashArt = value;
    }
    /// <summary>
    /// Splash arts.
    /// </summary>
    [SerializeField]
    private GameObject[] _splashArts;

    /// <summary>
    /// Cached value for current splash art.
    /// </summary>
    private int _currentSelectedSplashArt;
}
