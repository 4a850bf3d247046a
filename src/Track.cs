/*
 * Serializable music track entry: FMOD event, localized title and author, and unlock data.
 */
using FMODUnity;
using UnityEngine.Localization;

[System.Serializable]
public class Track
{
    public EventReference Song;
    public LocalizedString Title;
    public LocalizedString Author;
    public int Progression;
    public bool Lyrics;
    public Music Unlocked;
}
