/*
 * Exposes a serialized slider's value as the shared loading-bar progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : StaticInstance<LoadingBar>
{
    [SerializeField]
    private Slider _loadingBar;
    public float Value { get => _loadingBar.value; set => _loadingBar.value = value; }
}
