/// <summary>
/// Fades a 2D point light between dark and the intensity set on it in the editor, and stores its
/// state through the save system under a key built from the parent object's name. Online clients
/// instead ask the player manager over an RPC and receive the value through SetClientLight.
/// </summary>
public class PenguinLight : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.Rendering.Universal.Light2D _pointLight;

    private float _intensity;

    private UnityEngine.Coroutine _changingLights;

    private void Awake()
    {
        // The editor intensity becomes the "on" level, and the light starts dark.
        _intensity = _pointLight.intensity;
        _pointLight.intensity = 0f;

        SaveSystem.OnLoad.AddListener(LoadLight);
        SaveSystem.OnSave.AddListener(SaveLight);
        SaveSystem.OnLoadClient.AddListener(LoadClientLight);
    }

    private void SaveLight()
    {
        // Saves the full on level whenever the light is lit at all, so a save taken mid-fade
        // stores on rather than the partial value.
        SaveSystem.SaveData(transform.parent.name + "_LightIntensity", _pointLight.intensity > 0 ? _intensity : 0);
    }

    private void LoadLight()
    {
        _pointLight.intensity = SaveSystem.LoadData<float>(transform.parent.name + "_LightIntensity");
    }

    private void LoadClientLight()
    {
        NetworkSingleton<PlayerManager>.Instance.LoadClientLightsServerRPC(transform.parent.name);
    }

    public void SetClientLight(float intensity)
    {
        _pointLight.intensity = intensity;
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoad?.RemoveListener(LoadLight);
        SaveSystem.OnSave?.RemoveListener(SaveLight);
        SaveSystem.OnLoadClient?.RemoveListener(LoadClientLight);
    }

    public void ChangeLightIntensity(bool turnOn)
    {
        if (_changingLights != null)
        {
            StopCoroutine(_changingLights);
        }
        _changingLights = StartCoroutine(TurnOnOffLights(turnOn));
    }

    public bool IsLightOn()
    {
        if (_pointLight.intensity == 0)
        {
            return false;
        }
        return true;
    }

    private System.Collections.IEnumerator TurnOnOffLights(bool on)
    {
        float intensityGoal = on ? _intensity : 0;
        float startIntensity = _pointLight.intensity;

        float t = 0;
        while (true)
        {
            _pointLight.intensity = UnityEngine.Mathf.Lerp(startIntensity, intensityGoal, t);
            // t advances by elapsed seconds, so every fade takes about one second starting from
            // the current intensity, e.g. reversing a half-finished fade still takes a full
            // second.
            t += UnityEngine.Time.deltaTime;
            
            if (t >= 1f)
            {
                _pointLight.intensity = UnityEngine.Mathf.Lerp(startIntensity, intensityGoal, 1f);
                break;
            }

            yield return null;
        }
    }
}
