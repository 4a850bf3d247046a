using UnityEngine;
using UnityEngine.InputSystem;


// this script saves and loads the binding overrides of the input assets
public class RebindManager : MonoBehaviour
{
    [SerializeField]
    private InputActionAsset[] inputActions;

    /// <summary>
    /// Overrides are applied on Awake and written back on OnDestroy.
    /// </summary>
    private void Awake()
    {
        LoadInputs();
    }

    private void OnDestroy()
    {
        SaveInputs();
    }

    // =-=-=-=-=-=-=-=-=-=-=
    // ==== SAVE INPUTS ====
    // =-=-=-=-=-=-=-=-=-=-=
    public void SaveInputs()
    {
        for (int j = 0; j < inputActions.Length; j++) // loops through inputsasset
        {
            foreach (var actionMap in inputActions[j].actionMaps) // loops through all action maps of one inputasset
            {
                foreach (var binding in actionMap.bindings) // loops through all bindings of one action map
                {
                    // A binding with no override (e.g. reset to its default) clears any earlier
                    // value under the same key, which LoadInputs then skips.
                    if (!string.IsNullOrEmpty(binding.overridePath))
                    {
                        // Keys are binding GUIDs, which are unique across assets, so all the
                        // assets share PlayerPrefs without clashing.
                        string key = binding.id.ToString();
                        string value = binding.overridePath;
                        PlayerPrefs.SetString(key, value);
                    }
                    else
                    {
                        PlayerPrefs.SetString(binding.id.ToString(), string.Empty);
                    }
                }
            }
        }
    }

    // =-=-=-=-=-=-=-=-=-=-
    // ==== LOAD INPUTS ====
    // =-=-=-=-=-=-=-=-=-=-
    public void LoadInputs()
    {
        for (int j = 0; j < inputActions.Length; j++) // loops through inputsasset
        {
            foreach (var actionMap in inputActions[j].actionMaps) // loops through all action maps of one inputasset
            {
                for (int i = 0; i < actionMap.bindings.Count; i++) // loops through all bindings of one action map
                {
                    var binding = actionMap.bindings[i];
                    string key = binding.id.ToString();
                    // GetString returns an empty string for a missing key, so bindings that were
                    // never saved are skipped.
                    string overridePath = PlayerPrefs.GetString(key);

                    if (!string.IsNullOrEmpty(overridePath))
                    {
                        // i is the binding's position within this map, which is what this overload
                        // of ApplyBindingOverride expects.
                        actionMap.ApplyBindingOverride(i, new InputBinding { overridePath = overridePath });
                    }
                }
            }
        }
    }
}
