using System.Linq;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Plays the level music through one FMOD emitter: a track of the disc chosen at the jukebox (its
/// first unlocked track as base or remix music, a random unlocked one for Random) or a single
/// chosen track. Until then the emitter plays the event it was given in the scene.
/// </summary>
public class MusicManager : StaticInstance<MusicManager>
{
    public enum MusicType { BaseMusic, RemixMusic, Random }

    [SerializeField] private StudioEventEmitter _emitter;

    private Track[] _tracks = new Track[0];
    private MusicType _musicType;
    private Music _currentMusic = Music.Base;
    private bool _musicEnabled = true;

    /// <summary>
    /// Null until a disc or a track is chosen.
    /// </summary>
    public Track CurrentTrack { get; private set; }

    public Music GetCurrentMusic()
    {
        return _currentMusic;
    }

    /// <summary>
    /// The Random disc is built with new from the tracks of the unlocked discs, so only the disc's
    /// tracks are read, and its music comes from the type.
    /// </summary>
    public void ChangeDisk(Disk disk, MusicType musicType)
    {
        _tracks = disk.GetTracks();
        _musicType = musicType;
        _currentMusic = musicType == MusicType.Random ? Music.Random : disk.GetMusic();
        Play(PickTrack());
    }

    public void ChangeSingleTrack(Track track)
    {
        Play(track);
    }

    /// <summary>
    /// Starts the current track again; Random music picks a new one.
    /// </summary>
    public void PlayMusic()
    {
        Play(_musicType == MusicType.Random ? PickTrack() : CurrentTrack);
    }

    public void StopMusic()
    {
        _emitter.Stop();
    }

    /// <summary>
    /// While disabled, nothing starts the music.
    /// </summary>
    public void EnableMusic(bool value)
    {
        _musicEnabled = value;
        if (value) PlayMusic();
        else StopMusic();
    }

    private Track PickTrack()
    {
        Track[] unlocked = _tracks
            .Where(t => !t.Song.IsNull && StaticInstance<CollectablesManager>.Instance.HasMusic(t.Unlocked))
            .ToArray();
        if (unlocked.Length == 0) return null;
        return _musicType == MusicType.Random ? unlocked[Random.Range(0, unlocked.Length)] : unlocked[0];
    }

    /// <summary>
    /// A null track starts the emitter's current event again.
    /// </summary>
    private void Play(Track track)
    {
        if (track != null)
        {
            CurrentTrack = track;
            _emitter.EventReference = track.Song;
        }
        _emitter.Stop();
        if (_musicEnabled) _emitter.Play();
    }
}
