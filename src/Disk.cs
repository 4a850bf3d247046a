/*
 * Holds one jukebox disc: its tracks, FMOD music events, unlock text and Music value. Awake asks
 * CollectablesManager whether that Music is collected, overwrites the serialized _unlocked flag
 * with the answer, and shows the unlocked or locked sprite to match. The constructors set only the
 * track list; Jukebox builds its combined random disc this way.
 */
using FMODUnity;
using HutongGames.PlayMaker;
using System;
using UnityEngine;
using UnityEngine.Localization;

public class Disk : MonoBehaviour
{
	[SerializeField] private GameObject _unlockSprite;
	[SerializeField] private GameObject _lockedSprite;
	[SerializeField] private bool _unlocked;
	[SerializeField] private Animator _animator;
	[SerializeField] private Track[] _tracks;
	[SerializeField] private Music _music;
	[SerializeField] private LocalizedString _unlockText;

	/// <summary>
	/// Valid for i from 0 to GetTrackLenght() - 1; other values throw, as in GetTrackTitle.
	/// </summary>
	public Track this[int i]
	{
		get { return _tracks[i]; }
	}

	[Title("Music Events")]
	[SerializeField] private EventReference _mainTheme;
	[Title("Music Events")]
	[SerializeField] private EventReference _levelMusic;
	[Title("Music Events")]
	[SerializeField] private EventReference _endCredits;

	public EventReference LevelMusic => _levelMusic;
	public EventReference MainTheme => _mainTheme;
	public EventReference EndCredits => _endCredits;

    public Music GetMusic()
	{
		return _music;
	}

	public LocalizedString GetTrackTitle(int i)
	{
		return _tracks[i].Title;
	}

	/// <summary>
	/// Uses the first track's title as the disc title, so the disc needs at least one track.
	/// </summary>
	public LocalizedString GetDiskTitle()
	{
		return _tracks[0].Title;
	}

	public LocalizedString GetUnlockCondition()
	{
		return _unlockText;
	}

	public bool Unlocked()
	{
		return _unlocked;
	}

	public Disk(bool emptyDisk)
	{
		// When emptyDisk is false, _tracks is left null.
		if (emptyDisk)
		{
			_tracks = Array.Empty<Track>();
        }
	}

	public Disk(Track[] tracks)
	{
		_tracks = tracks;
	}

	private void Awake()
	{
		_unlocked = StaticInstance<CollectablesManager>.Instance.HasMusic(_music);
		_unlockSprite.SetActive(_unlocked);
        _lockedSprite.SetActive(!_unlocked);
	}

	public void StartSpinning()
	{
		_animator.Play("Play");
	}

	public void StopSpinning()
	{
		_animator.Play("Stop");
	}

	public int GetTrackLenght()
	{
		return _tracks.Length;
	}

	public Track[] GetTracks()
	{
		return _tracks;
	}
}
