/*
 * Wraps ES3 file storage behind a static API keyed by save-slot numbers. Slot n maps to
 * "save{n}.scs", and the fixed slots -2 and -3 map to separate options and controls files.
 * SaveGame and LoadGame only raise events; subscribed components do the actual writing and reading
 * by calling SaveData and LoadData while those events run. Game-data writes are skipped for online
 * clients and when no slot is selected. Reads log an error and return default(T) when the file or
 * key is absent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class SaveSystem
{
    /// <summary>
    /// Set on the first CheckInitialized call; Initialize does nothing else.
    /// </summary>
    private static bool isInitialized = false;
    private const string SAVEPATH = "save";
    private const string EXTENSION = ".scs";

    /// <summary>
    /// JSON files in the persistent data path, passed to the save, load and key-delete calls; the
    /// existence checks pass only the path.
    /// </summary>
    private static ES3Settings _es3Settings =
        new ES3Settings(new System.Enum[] { ES3.Format.JSON, ES3.Location.File, ES3.Directory.PersistentDataPath });

    /// <summary>
    /// Static, so listeners stay subscribed across scenes until they remove themselves.
    /// </summary>
    public static UnityEvent OnSave = new UnityEvent();
    public static UnityEvent OnLoad = new UnityEvent();
    public static UnityEvent OnLoadClient = new UnityEvent();

    public static void SaveGame()
    {
        OnSave?.Invoke();
    }

    public static void LoadGame()
    {
        OnLoad?.Invoke();
    }

    static private void Initialize()
    {
        isInitialized = true;
    }

    static private void CheckInitialized()
    {
        if (!isInitialized) Initialize();
    }

    static private void Destroy()
    {
    }

    public static void LoadClientGame()
    {
        OnLoadClient?.Invoke();
    }

    /// <summary>
    /// Reads the currently selected slot and checks only the key, not the file first.
    /// </summary>
    public static bool KeyExist(string key)
    {
        CheckInitialized();
        return ES3.KeyExists(key, GetSavePath(StaticInstance<GameManager>.Instance.SaveFileSelected));
    }

    /// <summary>
    /// The file check runs first, so a missing slot file gives false.
    /// </summary>
    public static bool KeyExist(string key, int file)
    {
        CheckInitialized();
        var savePath = GetSavePath(file);
        return FileExist(file) && ES3.KeyExists(key, savePath);
    }

    public static bool FileExist(int file)
    {
        CheckInitialized();
        return ES3.FileExists(GetSavePath(file));
    }

    /// <summary>
    /// Writes to the selected slot, so slot 2 writes to "save2.scs".
    /// </summary>
    public static void SaveData<T>(string keyName, T value)
    {
        // if client, do not save
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !Unity.Netcode.NetworkManager.Singleton.IsHost)
            return;
        // -1 means no slot is selected, so nothing is written.
        if (StaticInstance<GameManager>.Instance.SaveFileSelected == -1)
            return;
        CheckInitialized();
        var savePath = GetSavePath(StaticInstance<GameManager>.Instance.SaveFileSelected);
        ES3.Save(keyName, value, savePath, _es3Settings);
    }

    /// <summary>
    /// Options go to -2, "saveOptions.scs", regardless of network role or selected slot.
    /// </summary>
    public static void SaveOptionsData<T>(string keyName, T value)
    {
        CheckInitialized();
        var savePath = GetSavePath(-2);
        ES3.Save(keyName, value, savePath, _es3Settings);
    }

    public static void SaveInternal(int file)
    {
    }

    /// <summary>
    /// Controls go to -3, "saveControls.scs", with the same lack of gating as options.
    /// </summary>
    public static void SaveControlsData<T>(string keyName, T value)
    {
        CheckInitialized();
        var savePath = GetSavePath(-3);
        ES3.Save(keyName, value, savePath, _es3Settings);
    }

    /// <summary>
    /// Each overload resolves a slot number and defers to LoadDataFromFile.
    /// </summary>
    public static T LoadData<T>(string keyName, int file) => LoadDataFromFile<T>(keyName, file);
    public static T LoadData<T>(string keyName) => LoadDataFromFile<T>(keyName, StaticInstance<GameManager>.Instance.SaveFileSelected);
    public static T LoadOptionData<T>(string keyName) => LoadDataFromFile<T>(keyName, -2);

    /// <summary>
    /// A stored false or 0 looks the same as a missing key here, so callers check KeyExist first to
    /// tell them apart.
    /// </summary>
    private static T LoadDataFromFile<T>(string keyName, int file)
    {
        CheckInitialized();
        var savePath = GetSavePath(file);
        if (ES3.FileExists(savePath))
        {
            if (ES3.KeyExists(keyName, savePath))
            {
                return ES3.Load<T>(keyName, savePath, _es3Settings);
            }
            else
            {
                Debug.LogError($"Key {keyName} doesn't exist in the current save file {savePath}");
                return default;
            }
        }
        else
        {
            Debug.LogError($"File {savePath} doesn't exist");
            return default;
        }
    }

    /// <summary>
    /// A missing file is logged rather than thrown.
    /// </summary>
    public static void DeleteSaveFile(int SaveFile)
    {
        CheckInitialized();
        var savePath = GetSavePath(SaveFile);
        if (ES3.FileExists(savePath))
        {
            ES3.DeleteFile(savePath);
        }
        else
        {
            Debug.LogError($"The file {savePath} doesn't exists");
        }
    }

    private static void DeleteSaveKey(string key, int SaveFile)
    {
        var savePath = GetSavePath(SaveFile);
        ES3.DeleteKey(key, savePath, _es3Settings);
    }

    /// <summary>
    /// Only -2 and -3 are special; any other number, including -1, is formatted literally. It
    /// returns null when no GameManager instance exists, but the options and controls paths do not
    /// depend on it.
    /// </summary>
    private static string GetSavePath(int SaveFileNum)
    {
        if (SaveFileNum == -2) return "saveOptions" + EXTENSION;
        if (SaveFileNum == -3) return "saveControls" + EXTENSION;
        if (StaticInstance<GameManager>.Instance != null)
            return string.Format("{0}{1}{2}", SAVEPATH, SaveFileNum, EXTENSION);
        else return null;
    }

    private static bool CreateFile(string path, int size)
    {
        return false;
    }

    private static byte[] Load(int SaveFileNum)
    {
        CheckInitialized();
        FileExist(SaveFileNum);
        return null;
    }
}
