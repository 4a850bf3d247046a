/*
 * Clears every PlayerPrefs key and writes the emptied store to disk immediately.
 */
using UnityEngine;

public class PlayerPrefsManager : MonoBehaviour
{
    public void DeleteSaves()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

}
