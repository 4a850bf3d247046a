/*
 * Keeps the player's settings in one OptionsData object and pushes each one into the engine:
 * color-blind and snow material values, the localization locale, FMOD global volumes, screen
 * resolution, fullscreen mode and vsync. On Awake it loads saved options or builds defaults,
 * applies them all through the same public setters the options menu calls, and saves at once. Each
 * setter writes its value into _data, so SaveOptions persists what was last set. Locale selection
 * and volume triggering run as coroutines, so they finish after Awake returns.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Localization.Settings;
using System.Collections;
using System.Collections.Generic;

public class OptionsManager : Singleton<OptionsManager>
{
    [Header("ColorBlind")]
    [SerializeField] private Material[] _colorBlindMaterials;

    [SerializeField] [Header("SnowParticles")] private Material[] _snowParticles;

    [SerializeField][Header("Audio")] private StudioGlobalParameterTrigger _musicVolume;
    [Header("Audio")][SerializeField] private StudioGlobalParameterTrigger _sfxVolume;

    [SerializeField] [Header("Resolution")] private List<Vector2Int> _resolutionValues;

    public List<Vector2Int> ResolutionValues => _resolutionValues;

    public OptionsData OptionData => _data;

    private OptionsData _data;

    private Coroutine _changeLocale;


    /// <summary>
    /// Options are loaded and applied before base.Awake, so Instance is assigned only after every
    /// setter has run.
    /// </summary>
    protected override void Awake()
    {
        _data = LoadOptions();
        SetAllOptions(_data);
        base.Awake();
    }

    #region OPTIONS_SYSTEM
    public void SaveOptions()
    {
        SaveSystem.SaveOptionsData("OptionsData", _data);
    }

    /// <summary>
    /// Falls back to a fresh OptionsData with its constructor defaults whenever
    /// SaveSystem.FileExist(-2) is false, such as on a first launch.
    /// </summary>
    public OptionsData LoadOptions()
    {
        if (SaveSystem.FileExist(-2))
        {
            return SaveSystem.LoadOptionData<OptionsData>("OptionsData");
        }
        else
        {
            return new OptionsData();
        }
    }

    /// <summary>
    /// SaveOptions comes last, so on a first launch the file is written only after SetResolution
    /// has seen that no file exists and recorded the monitor's resolution index.
    /// </summary>
    private void SetAllOptions(OptionsData data)
    {
        SetColorBlindMode(data.ColorBlindMode);

        SetSnowParticles(data.LessSnowFlakes);

        StartCoroutine(SetInitialLocale(data.Locale));

        SetMusicVolume(data.MusicVolume);

        SetSFXVolume(data.SFXVolume);

        SetResolution(data.Resolution);

        SetFullscreen(data.Fullscreen);

        SetVsync(data.Vsync);

        StartCoroutine(SetParametersWithDelay());

        SaveOptions();
    }

    /// <summary>
    /// Lowercases the code before matching, so "EN-GB" becomes "en-gb" and maps to "en-US"; both
    /// Chinese variants map to "zh-CN", and any unlisted code falls back to "en-US".
    /// </summary>
    private string GetSystemLanguage(string lang) //this maps a language code to a locale identifier
    {
        lang = lang.ToLower();
        switch (lang)
        {
            case "en-us":
            case "en-gb":
                return "en-US";

            case "de":
                return "de-DE";

            case "es":
                return "es-ES";

            case "fr":
                return "fr-FR";

            case "it":
                return "it-IT";

            case "ja":
                return "ja-JP";

            case "ko":
                return "ko-KR";

            case "zh-hans":
            case "zh-hant":
                return "zh-CN";

            default:
                return "en-US";
        }
    }

    /// <summary>
    /// Waits for the localization system to finish initializing before touching locales. A stored
    /// index is applied directly; -1, the OptionsData default, instead keeps the locale the system
    /// already selected and records its index, or 0 if it is not in the list.
    /// </summary>
    private IEnumerator SetInitialLocale(int value)
    {
        yield return LocalizationSettings.InitializationOperation;

        if(value != -1)
        {
            _data.Locale = value;
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[value];
        }
        else
        {
            int index = 0;

            for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
            {
                if (LocalizationSettings.AvailableLocales.Locales[i] == LocalizationSettings.SelectedLocale)
                {
                    index = i;
                    break;
                }
            }


            _data.Locale = index;
        }
    }
    #endregion

    #region GraphicsOptions
    public void SetColorBlindMode(bool value)
    {
        _data.ColorBlindMode = value;
        // Shaders take the flag as a float, 1 for on and 0 for off.
        float colorBlindMode = value ? 1 : 0;

        // Updates all the material with the string "ColorBlindMode" with its correct value
        foreach(Material material in _colorBlindMaterials)
            material.SetFloat("_ColorBlindMode", colorBlindMode);
    }

    /// <summary>
    /// When LessSnowFlakes is true the snow materials become white with alpha 0, hiding those
    /// particles; when false they become opaque white.
    /// </summary>
    public void SetSnowParticles(bool value)
    {
        _data.LessSnowFlakes = value;

        if(!value)
        {
            // Updates all the material with the string "SnowParticles" with its correct value
            foreach(var material in _snowParticles)
            {
                material.color = Color.white;
            }
        }
        else
        {
            // Updates all the material with the string "SnowParticles" with its correct value
            foreach (var material in _snowParticles)
            {
                Color startColor = Color.white;

                startColor.a = 0;

                material.color = startColor;
            }

        }
    }

    /// <summary>
    /// value indexes AvailableLocales.Locales directly, so it must lie within that list.
    /// </summary>
    public void SetLocale(int value)
    {
        _data.Locale = value;
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[value];
    }
    #endregion

    #region AudioOptions
    /// <summary>
    /// Sets the FMOD global parameter trigger's value, then fires both volume parameters a frame
    /// later.
    /// </summary>
    public void SetMusicVolume(float value)
    {
        _data.MusicVolume = value;
        _musicVolume.Value = value;
        StartCoroutine(SetParametersWithDelay());
    }

    public void SetSFXVolume(float value)
    {
        _data.SFXVolume = value;
        _sfxVolume.Value = value;
        StartCoroutine(SetParametersWithDelay());
    }

    private IEnumerator SetParametersWithDelay() // this is because we need to wait a frame for the global parameters to be layed back to its correct place
    {
        yield return null;

        _sfxVolume.TriggerParameters();

        _musicVolume.TriggerParameters();
    }
    #endregion

    #region VideoOptions
    /// <summary>
    /// Without a save file the value is only recorded, not applied: the index of the monitor's
    /// current resolution in _resolutionValues is stored, e.g. 1920x1080 at index 2 stores 2, and
    /// the given value is stored only if no entry matches. With a save file the entry at value is
    /// applied with the current fullscreen flag, so value must be a valid index.
    /// </summary>
    public void SetResolution(int value)
    {
        //if there is no file we want to store the current monitor resolution
        if (!SaveSystem.FileExist(-2))
        {
            var screenRes = new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);

            for (int i = 0; i < _resolutionValues.Count; i++)
            {
                if (_resolutionValues[i] == screenRes)
                {
                    _data.Resolution = i;
                    return;
                }
            }

            _data.Resolution = value;
        }
        else // else we want to set the selected resolutions (when the player changes it on the options)
        {
            _data.Resolution = value;

            var resolution = _resolutionValues[value];

            Screen.SetResolution(resolution.x, resolution.y, _data.Fullscreen);
        }
    }
    /// <summary>
    /// true uses a borderless window sized to the monitor rather than exclusive fullscreen.
    /// </summary>
    public void SetFullscreen(bool value)
    {
        _data.Fullscreen = value;

        //fullscreenmode.exclusive fullscreen only one application can use the monitor
        // fullscreenmode.fullscreenwindow the window is the same size as the monitor
        // fullscreenmode.windowed

        if (value)
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        else
            Screen.fullScreenMode = FullScreenMode.Windowed;
    }
    /// <summary>
    /// The value goes straight to QualitySettings.vSyncCount, so 0 turns vsync off and 1 waits for
    /// every vertical blank.
    /// </summary>
    public void SetVsync(int value)
    {
        _data.Vsync = value;
        // 0 == no vsync
        // 1 == vsync
        QualitySettings.vSyncCount = value;
    }
    #endregion

    /// <summary>
    /// Persisted settings record; Locale -1 means no locale chosen yet, and Resolution is an index
    /// into _resolutionValues.
    /// </summary>
    public class OptionsData
    {
        public bool ColorBlindMode;

        public bool LessSnowFlakes;

        public int Locale;

        public float MusicVolume;
        public float SFXVolume;

        public int Resolution;
        public bool Fullscreen;
        public int Vsync;

        public OptionsData()
        {
            ColorBlindMode = false;
            LessSnowFlakes = true;
            Locale = -1;
            MusicVolume = 100;
            SFXVolume = 100;
            Resolution = 0;
            Fullscreen = true;
            Vsync = 0;
        }
    }
}
