using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This enables the right button, which is either a locked button, or the 'go to manual' button.
/// </summary>
public class ManualButtonEnabler : MonoBehaviour
{
  #pragma warning disable CS0649
  [SerializeField] private GameObject _unlockedButton;
  #pragma warning restore CS0649

  // Start is called before the first frame update
  void Start()
  {
    StartCoroutine(LoadManualEnabledWithDelay());
  }

  private IEnumerator LoadManualEnabledWithDelay()
  {
    // Skips one frame before checking manual ownership.
    yield return null;
    _unlockedButton.SetActive(StaticInstance<CollectablesManager>.Instance.HasManual());
    // This object is hidden when the manual is owned, so only one of the two buttons shows.
    gameObject.SetActive(!StaticInstance<CollectablesManager>.Instance.HasManual());
  }
}
